/*
 * Alert arguments that hold an access point and an editable ZString entry, set up as a non-modal
 * system alert on layer 3 with priority 1000.
 */
namespace Products.Gizmos
{
	using System;
	using ZAP;
	using ZAP.Core;
	using ZAP.Network;
	using ZAP.Utils;

	public class NetworkKeyAlertArgs : ZAlertArgs, IValueEntry
	{
		public ZWiFiAccessPoint AccessPoint;
		public ZString          entry;
		
		public NetworkKeyAlertArgs (System.Type presentation)
		{
			this.Presentation = presentation;
			this.System = true;
			this.Modal = false;
			this.Layer = 3;
			this.Priority = 1000;
		}

		public ZString Entry
		{
			get { return entry; }
			set { entry = value; }
		}

		public virtual ZString Instructions
		{
			// The base gives empty instructions; subclasses may override.
			get { return ZStrings.Empty; }	
		}
	}
}
