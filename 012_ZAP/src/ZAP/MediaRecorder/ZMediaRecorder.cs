using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.MediaRecorder
{
    public class ZMediaRecorder
    {
        public delegate void StateChangeDelegate(ZMediaRecorderState state);
    }
}
