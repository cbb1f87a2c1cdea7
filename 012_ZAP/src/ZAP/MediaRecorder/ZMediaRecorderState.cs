using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.MediaRecorder
{
    public class ZMediaRecorderState
    {
    }
}
