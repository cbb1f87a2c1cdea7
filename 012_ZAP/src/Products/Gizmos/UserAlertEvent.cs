/*
 * An event carrying a title and a message for a user alert, both empty unless supplied.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Utils;

namespace Products.Gizmos
{
	public class UserAlertEvent : ZEvent
	{
		public UserAlertEvent()
		{
		}

		public UserAlertEvent(ZString title, ZString message)
		{
			Title = title;
			Message = message;
		}

		public ZString Title = ZStrings.Empty;
		public ZString Message = ZStrings.Empty;
	}
}
