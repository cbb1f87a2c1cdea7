using System;
using System.Text;

namespace ZAP.Core
{
	/// <summary>
	/// Performance logging framework.
	/// </summary>
	public class ZPerfLog : ZObject
	{
		private static ZPerfLog instance;

		private ZLog log;

		public ZPerfLog()
		{
			// The static logging methods always write through the most recently constructed
			// instance, so one must exist before Log is called.
			instance = this;

			log = ZLog.Create("Performance", false);
			log.Clear();

			// Try to restore perf's we may have logged before
			// ZLog was available in the early stages of the player
			try {
				ZUri uri = new ZUri("file:///tmp/initial_Performance_log");
				if (uri.Exists()) {
					byte[] bytes = uri.Load();
					// Entries are one per line; Trim drops the trailing newline so no empty final
					// entry is posted.
					string[] lines = Encoding.ASCII.GetString(bytes).Trim().Split('\n');
					foreach (string line in lines) {
						log.Post(ZLog.ID.Performance, line);
					}
				}
			} catch {
				// Must not throw while initializing perf
			}

		}

		/// <summary>
		/// Formats milliseconds as seconds with three decimals, e.g. 12045 gives "12.045".
		/// </summary>
		static void Log_Time(long time_msec, string message)
		{
			instance.log.Post(
				ZLog.ID.Performance,
				String.Format("{0}.{1} {2}", time_msec / 1000, (time_msec % 1000).ToString().PadLeft(3, '0'), message));
		}

		public static void Log(string message)
		{
			Log_Time(ZTime.Now, message);
		}

		public static void Log(ZString message)
		{
			Log(message.ToString());
		}

		~ZPerfLog()
		{
		}

	}

}
