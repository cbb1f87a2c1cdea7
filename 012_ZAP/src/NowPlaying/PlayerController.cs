using System;
using System.Collections;
using ZAP.Core;

namespace NowPlaying
{
    public class PlayerController
    {
    }
}
