using ZAP.Core;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Event raised to review the welcome screen.
	/// </summary>
	public class ReviewWelcomeEvent : ZEvent
	{
		/// <summary>
		/// Carries no data; its type alone signals the request.
		/// </summary>
		public ReviewWelcomeEvent()
		{
		}
	}
}
