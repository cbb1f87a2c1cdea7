/*
 * Obsolete adapter that casts each event to ZUIEvent, passes it to a view's HandleUIEvent, and
 * always reports it handled.
 */
using System;
using ZAP.Core;

namespace ZAP.Graphics
{
	[Obsolete]
	class ZViewButtonHandler : IZEventHandler
	{
		ZView view;

		public ZViewButtonHandler(ZView view)
		{
			this.view = view;
		}

		public ZString Name
		{
			get { return null; }
		}

		public bool HandleEvent(ZEvent evt)
		{
			view.HandleUIEvent((ZUIEvent)evt);
			return true;
		}
	}
}
