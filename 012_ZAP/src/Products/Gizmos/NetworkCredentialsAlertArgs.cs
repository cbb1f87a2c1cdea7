/*
 * Alert settings for a network credentials prompt, shown as a non-modal system alert on layer 3
 * with priority 1000, with a list of authentication objects.
 */
using System;
using System.Collections;

using ZAP.Utils;

namespace Products.Gizmos
{
	public class NetworkCredentialsAlertArgs : ZAlertArgs
	{
		public NetworkCredentialsAlertArgs(Type presentation)
		{
			Presentation = presentation;
			System = true;
			Modal = false;
			Layer = 3;
			Priority = 1000;
		}

		public ArrayList AuthObjectList;
	}
}
