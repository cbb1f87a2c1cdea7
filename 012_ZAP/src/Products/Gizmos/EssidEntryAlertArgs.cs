/*
 * Carries alert settings and the typed ESSID for a network name entry alert, shown as a non-modal
 * system alert on layer 2 with priority 1000.
 */
using System;

using ZAP.Core;
using ZAP.Network;
using ZAP.Utils;

namespace Products.Gizmos
{
	public class EssidEntryAlertArgs : ZAlertArgs, IValueEntry
	{
		public EssidEntryAlertArgs(Type presentation)
		{
			Presentation = presentation;
			System = true;
			Modal = false;
			Layer = 2;
			Priority = 1000;
		}

		public ZWiFiAccessPoint AccessPoint;

		public ZString entry;
		public ZString Entry
		{
			get
			{
				return entry;
			}
			set
			{
				entry = value;
			}
		}
	}
}
