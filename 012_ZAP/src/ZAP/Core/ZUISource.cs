namespace ZAP.Core
{
    /// <summary>
    /// Virtual is 0, for events inserted by software; the hardware sources follow.
    /// </summary>
    public enum ZUISource
    {
	     //this source is for artificial insertion of events into the distributor
	     Virtual = 0,	

	     //this source indicates that the unit is the source of the keys
	     Unit,

	     //this source indicates that the dock is the source of the keys
	     Dock,

	     //this source indicates that the remote is the source of the keys
	     Remote
    }
}
