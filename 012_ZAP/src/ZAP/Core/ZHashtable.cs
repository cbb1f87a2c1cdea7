using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Core
{
    public class ZHashtable : ZObject, IEnumerable
    {
        public IEnumerator GetEnumerator() { return null; }
    }
}
