/*
 * Internal producer of ZMonkeyEventRecord items through NextEvent, with counters, a sleep check
 * and Stop.
 */
namespace ZAP.Utils
{
	internal interface IEventGenerator
	{
		int EventCount { get; }
		long ElapsedTime { get; }
		bool OkayToSleep { get; }
		ZMonkeyEventRecord NextEvent();
		string ToString();
		void Stop();
	}
}
