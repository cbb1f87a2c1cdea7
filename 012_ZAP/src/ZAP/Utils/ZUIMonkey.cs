/*
 * Drives the system with synthetic UI input: a generator produces ZMonkeyEventRecord instances,
 * either randomly or from a parsed script, and ZUIMonkey's background thread sleeps for each
 * record's Time and then posts it as a native button, wheel or volume-wheel event. The singleton
 * is created by the nested Component's Init and is started or stopped through Live/SetLive.
 * Starting spawns the thread and, when SingleAppName is set, registers for applet status events so
 * the monkey can keep requesting that applet. Records round-trip through tab-separated text lines
 * (ToString and Parse), which is the script file format. The last ten records are kept in a ring
 * buffer for State().
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Collections;

using ZAP.Core;
using ZAP.Network;

namespace ZAP.Utils
{
	/// <summary>
	/// Flat snapshot of one event: the concrete event type plus whichever of the button, wheel and
	/// applet-status fields apply to it, while fields that type doesn't use stay at their defaults.
	/// </summary>
	internal class ZMonkeyEventRecord
	{
		/// <summary>
		/// Keys used in the text form; Parse compares against these, so ToString and Parse must
		/// keep the same spellings.
		/// </summary>
		internal static readonly ZString TimeKey = "Time";
		internal static readonly ZString SourceKey = "Source";
		internal static readonly ZString ButtonKey = "Button";
		internal static readonly ZString StateKey = "State";
		internal static readonly ZString DeltaKey = "Delta";
		internal static readonly ZString NameKey = "Name";
		internal static readonly ZString StatusKey = "Status";

		internal Type EventType;
		internal long Time;
		internal int Source;
		internal ZButton Button;
		internal ZButtonState State;
		internal int Delta;
		internal ZString Name;
		internal ZAppletStatus Status;

		/// <summary>
		/// Cache of type-name lookups shared by all records; only successful lookups are stored, so
		/// a name that fails is searched again on every call.
		/// </summary>
		private static Hashtable typeHash = new Hashtable();

		public ZMonkeyEventRecord()
		{
		}

		/// <summary>
		/// Copies fields by runtime type: UI events give their device ID and then button/state or a
		/// wheel delta, and applet status events give the context name and status. Any other event
		/// records only its type and Time.
		/// </summary>
		public ZMonkeyEventRecord(ZEvent evt) : this()
		{
			EventType = evt.GetType();
			Time = evt.Time;
			ZUIEvent uiEvent = evt as ZUIEvent;
			if (uiEvent != null)
			{
				Source = uiEvent.DeviceID;
				ZButtonEvent evtButton = uiEvent as ZButtonEvent;
				ZWheelEvent evtWheel = uiEvent as ZWheelEvent;
				ZVolumeWheelEvent volWheel = uiEvent as ZVolumeWheelEvent;
				if (evtButton != null)
				{
					Button = evtButton.Button;
					State = evtButton.State;
				}
				else if (evtWheel != null)
				{
					Delta = evtWheel.Delta;
				}
				else if (volWheel != null)
				{
					Delta = volWheel.Delta;
				}
			}
			else
			{
				ZAppletStatusEvent statusEvent = evt as ZAppletStatusEvent;
				if (statusEvent != null)
				{
					Name = statusEvent.Context.Name;
					Status = statusEvent.Status;
				}
			}
		}

		/// <summary>
		/// Produces the type name followed by tab-separated 'Key = value' pairs, e.g. a button
		/// press gives '&lt;type&gt;\t\tTime = 500\tSource = 0\tButton = Select\tState = Pressed'.
		/// </summary>
		public override string ToString()
		{
			string rtString = string.Format("{0}\t", EventType);
			rtString += string.Format("\tTime = {0}", Time);
			if (typeof(ZUIEvent).IsAssignableFrom(EventType))
			{
				rtString += string.Format("\t{0} = {1}", SourceKey, Source);
			}	
			if (typeof(ZButtonEvent).IsAssignableFrom(EventType))
			{
				rtString += string.Format("\t{0} = {1}", ButtonKey, Button);
				rtString += string.Format("\t{0} = {1}", StateKey, State);
			}
			// ZMonkeyGoto records reuse Delta as the jump distance that
			// ScriptEventGenerator.NextEvent applies.
			if (typeof(ZWheelEvent).IsAssignableFrom(EventType) ||
				typeof(ZVolumeWheelEvent).IsAssignableFrom(EventType) ||
				typeof(ZMonkeyGoto).IsAssignableFrom(EventType))
			{
				rtString += string.Format("\t{0} = {1}", DeltaKey, Delta);
			}
			if (typeof(ZAppletStatusEvent).IsAssignableFrom(EventType))
			{
				rtString += string.Format("\t{0} = {1}", NameKey, Name);
				rtString += string.Format("\t{0} = {1}", StatusKey, Status);
			}
			return rtString;
		}

		/// <summary>
		/// Inverse of ToString: the first tab-separated field is resolved as a type name, and each
		/// later field of the form 'Key = value' fills the matching member, with enum names matched
		/// case-insensitively. Fields without ' = ' (the type name and the empty field from the
		/// double tab) are skipped, and the first unknown key stops parsing, leaving later fields
		/// unset.
		/// </summary>
		public static ZMonkeyEventRecord Parse(string str)
		{
			ZMonkeyEventRecord rtRecord = new ZMonkeyEventRecord();
			string[] strs = str.Split("\t".ToCharArray());
			// Null if no loaded assembly has a type by this name.
			rtRecord.EventType = GetTypeInAnyAssembly(strs[0]);
			foreach (string item in strs)
			{
				string[] keyVal = item.Split(" = ", 2);
				if (keyVal.Length == 2)
				{
					ZString key = ZString.Create(keyVal[0].Trim());
					string val = keyVal[1].Trim();
					if (key == ButtonKey)
					{
						rtRecord.Button = (ZButton)Enum.Parse(typeof(ZButton), val, true);
					}
					else if (key == DeltaKey)
					{
						rtRecord.Delta = int.Parse(val);
					}
					else if (key == SourceKey)
					{
						rtRecord.Source = short.Parse(val);
					}
					else if (key == StateKey)
					{	
						rtRecord.State = (ZButtonState)Enum.Parse(typeof(ZButtonState), val, true);
					}
					else if (key == TimeKey)
					{
						rtRecord.Time = int.Parse(val);
					}
					else if (key == NameKey)
					{
						rtRecord.Name = (ZString)val;
					}
					else if (key == StatusKey)
					{
						rtRecord.Status = (ZAppletStatus)Enum.Parse(typeof(ZAppletStatus), val, true);
					}
					else
					{
						break;
					}
				}
			}
			return rtRecord;
		}

		/// <summary>
		/// Only the three UI event types are injected, matched by exact type; status and goto
		/// records post nothing.
		/// </summary>
		public void PostNativeEvent()
		{
			if (EventType == typeof(ZButtonEvent))
			{
				ZEventQueue.PostButtonEvent(Source, (int)Button, (int)State);
			}
			else if (EventType == typeof(ZWheelEvent))
			{
				ZEventQueue.PostWheelEvent(Source, Delta);
			}
			else if (EventType == typeof(ZVolumeWheelEvent))
			{
				ZEventQueue.PostVolumeWheelEvent(Source, Delta);
			}
		}

		/// <summary>
		///  Bypass the strong name stuff in support of test assemblies
		///  that are not share signed, but are rqd to have derivative 
		///  event types 
		/// </summary>
		public static Type GetTypeInAnyAssembly(string name)
		{
			// Lookup order: the cache, then the name qualified with a fixed assembly name, then a
			// case-insensitive search of every assembly loaded in the current domain, taking the
			// first match.
			Type t = (Type)typeHash[name];
			if (t == null)
			{
				// Get type a la not signed
				string typeName = string.Format("{0}, Mivono.ZAP", name);
				t = Type.GetType(typeName, false, true);
				if (t == null)
				{
					// Get type by searching assemblies 
					Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
					foreach (Assembly assembly in assemblies)
					{
						t = assembly.GetType(name, false, true);
						if (t != null)
						{
							break;
						}
					}
				}
				if (t != null)
				{
					typeHash.Add(name, t);
				}
			}
			return t;
		}
	}

	/// <summary>
	/// The ZUIMonkey is in charge of generating UI events on random or scripted interval and
	/// sending those events to the system.  When calling the live property with a true status
	/// the monkey will start generating events for the system.  The most recent events that
	/// were generated are kept so that the monkey's activity can be viewed via the state.
	/// </summary>
	public class ZUIMonkey : IZEventHandler
	{
		/// <summary>
		/// Capacity of the lastEvents ring buffer.
		/// </summary>
		private const int maxEvents = 10;
		/// <summary>
		/// Set only by Init, which the nested Component calls; Instance is null before then.
		/// </summary>
		private static ZUIMonkey instance;
		private bool alive;
		private ZMonkeyEventRecord[] lastEvents;
		/// <summary>
		/// Total records taken from the generator; it indexes the ring buffer modulo maxEvents and
		/// is never reset.
		/// </summary>
		private int eventCounter;
		/// <summary>
		/// A generator assigned here before Live is set is kept; otherwise a RandomEventGenerator
		/// is created on the first start.
		/// </summary>
		internal IEventGenerator generator;
		/// <summary>
		/// These three contexts, together with singleAppName, are the ones whose Running status
		/// does not trigger a request in HandleEvent.
		/// </summary>
		private ZString zwitcherName = "Zwitcher";
		private ZString mediaconductorName = "Valrolio.MediaConductor";
		private ZString nowplayingName = "Valrolio.NowPlaying";
		private bool verboseLogging;
		private ZString singleAppName;
		/// <summary>
		/// ThreadProc scales each record's delay by timeMultiply/timeDivide; both are 1 here and no
		/// shown code changes them.
		/// </summary>
		private int timeMultiply = 1;
		private int timeDivide = 1;
		public long ZDebugUpdateInterval = 1000;

		public bool VerboseLogging
		{
			get
			{
				return verboseLogging;
			}
			set
			{
				verboseLogging = value;
			}
		}

		public ZString SingleAppName
		{
			get
			{
				return singleAppName;
			}
			set
			{
				singleAppName = value;
			}
		}

		public static ZUIMonkey Instance
		{
			get
			{
				return instance; 
			}
		}

        public bool Live
        {
            get 
			{ 
				return instance.alive;
			}
            set 
			{
				SetLive(value);
			}
        }

		/// <summary>
		/// Forwards to the generator, which exists only after the first start or an explicit
		/// assignment.
		/// </summary>
		public int EventCount
		{
			get
			{
				return generator.EventCount;
			}
		}

		public long ElapsedTime
		{
			get
			{
				return generator.ElapsedTime;
			}
		}

		public ZString Name
		{
			get
			{
				return GetType().ToString();
			}
		}

		internal ZUIMonkey()
		{
			lastEvents = new ZMonkeyEventRecord [maxEvents];
			eventCounter = 0;
		}

		static void Init()
		{
			instance = new ZUIMonkey();
		}

		/// <summary>
		/// exposed as a component such that the system will get init'ed and shutdown
		/// when the system starts and stops.
		/// </summary>
		public class Component : ZComponent
		{
			public Component()
			{
			}
			static readonly Type[] dependencies = new Type[] { typeof(ZAPManager.Component) };
			public override Type[] Dependencies
			{
				get 
				{ 
					return dependencies;
				}
			}
			public override void Init()
			{
				ZUIMonkey.Init();
			}
			public override void Shutdown()
			{
			}
		}
    
		/// <summary>
		/// On start it ensures a generator, subscribes to applet status events if SingleAppName is
		/// set, logs the state and starts a named thread running ThreadProc. On stop it clears the
		/// flag so ThreadProc's loop exits after its current step, unsubscribes and calls
		/// generator.Stop(). A call with the current value does nothing.
		/// </summary>
		public void SetLive(bool alive)
		{
			if (alive == this.alive)
				return;
			
			this.alive = alive;

			if (alive)
			{
				if (generator == null)
				{
					generator = new RandomEventGenerator();
				}
				if (singleAppName != null)
				{
					ZAPManager.Instance.RootContext.RegisterEventHandler(this, typeof(ZAppletStatusEvent));
				}
				string message = string.Format("Starting UI Monkey, state: {0}", Instance.State());
				ZLog.Log(ZLog.ID.GenericDebug, message);
				Thread monkeyThread = new Thread(new ThreadStart(ThreadProc));
				monkeyThread.Name = "ZUIMonkey";
				monkeyThread.Start();
			}
			else
			{
				if (singleAppName != null)
				{
					try
					{
						ZAPManager.Instance.RootContext.UnregisterEventHandler(this,
																			   typeof(ZAppletStatusEvent));
					}
					catch (Exception)
					{
						// This is common if we're shutting down the system
					}
				}
				// For ScriptEventGenerator this moves the cursor past the end, so its next
				// NextEvent returns null.
				generator.Stop();
			}
		}

		/// <summary>
		/// Queue thresholds for ThreadProc: above 15 pending events it pauses, and it resumes once
		/// the queue has drained to 5 or fewer.
		/// </summary>
		static int maxQueueLength = 15;
		static int okQueueLength = 5;

		/// <summary>
		/// Each pass either throttles or handles one record: it updates the ring buffer and console
		/// counters, sleeps for the scaled Time, then posts the record. A null record means the
		/// generator is exhausted, and the monkey is stopped from this thread.
		/// </summary>
		void ThreadProc()
		{
			while (alive) 
			{
				// this batch of code has the job of 
				// watching the queue and cutting back its
				// event rate as the queue grows beyond 
				// expected limits ( to avoid queue overlow )
				int queueLength = ZAPManager.Instance.RootContext.QueueLength;
				// OkayToSleep is false for scripts and while the random generator holds pressed
				// buttons, so in those cases events keep flowing even when the queue is long.
				if (queueLength > maxQueueLength &&
					generator.OkayToSleep)
				{
					while (queueLength > okQueueLength && alive)
					{
						Thread.Sleep(1000);
						queueLength = ZAPManager.Instance.RootContext.QueueLength;
					}
				}
				else
				{
					ZMonkeyEventRecord record = generator.NextEvent();
					// generator.NextEvent() may return null instead of the next event, in which
					// case we should shut down.
					if (record != null)
					{
						// Example: the 13th record sees eventCounter 12, so it goes to slot 12 %
						// 10 = 2 and overwrites the 3rd.
						lastEvents[eventCounter++ % maxEvents] = record;
						if ((eventCounter%maxEvents) == 0)
						{
							Console.WriteLine("Monkey Count  : {0}", eventCounter);
						}
						if ((eventCounter % 100)==0)
						{
							ZMemory.MemoryInfo memstats = ZMemory.GetMemoryStats();							
							Console.WriteLine("{0} Monkey memory : managed = {1}KB, committed = {2}KB",DateTime.Now.ToString(),memstats.ManagedTotal,memstats.Committed_AS);
						}

						long time = record.Time;
						// With both factors at 1 the delay is Time unchanged; multiply 3 and
						// divide 2 would turn 500 ms into 750 ms.
						time = (time * timeMultiply) / timeDivide;
						Thread.Sleep((int)time);
						record.PostNativeEvent();
					}
					else
					{
						SetLive(false);
					}
				}
			}
		}

		/// <summary>
		/// Once the buffer is full it is printed oldest first: with eventCounter 23 the loop reads
		/// slots 3..9 and then 0..2.
		/// </summary>
		public string State()
		{
			string rtString;
			if (Live)
			{
				rtString = "Monkey is running." + Environment.NewLine;
			}
			else
			{
				rtString = "Monkey is stopped." + Environment.NewLine;
			}
			if (generator != null)
			{
				rtString += "generator: " + generator + Environment.NewLine;
			}

			if (eventCounter < maxEvents)
			{
				rtString += "last " + eventCounter + " events:\n" + Environment.NewLine;
				for (int i = 0; i < eventCounter; i++)
				{
					ZMonkeyEventRecord evt = lastEvents[i];
					rtString += evt + Environment.NewLine;
				}
			}
			else
			{
				rtString += "last " + maxEvents + " events:\n" + Environment.NewLine;
				for (int i = 0; i < maxEvents; i++)
				{
					ZMonkeyEventRecord evt = lastEvents[(i + eventCounter) % maxEvents];
					rtString += evt + Environment.NewLine;
                }
			}
			return rtString;
		}

		/// <summary>
		/// Handles a status event only in single-app mode. When that applet is suspended, or when
		/// any other applet outside the three excluded contexts starts running, it waits a second
		/// and posts a ZAppletRequestEvent for singleAppName. Returns true only when it posted.
		/// </summary>
		public bool HandleEvent(ZEvent evt)
		{
			if (singleAppName != null)
			{
				ZAppletStatusEvent asEvent = evt as ZAppletStatusEvent;
				if (asEvent != null)
				{
					if (asEvent.Status == ZAppletStatus.Suspended
						&& asEvent.Context.Name == singleAppName)
					{
						Thread.Sleep(1000);
						ZAPManager.Instance.RootContext.PostEvent(new ZAppletRequestEvent(singleAppName));
						return true;
					}
					else if (asEvent.Status == ZAppletStatus.Running
						&& asEvent.Context.Name != singleAppName
						&& asEvent.Context.Name != zwitcherName
						&& asEvent.Context.Name != mediaconductorName
						&& asEvent.Context.Name != nowplayingName)
					{
						Thread.Sleep(1000);
						ZAPManager.Instance.RootContext.PostEvent(new ZAppletRequestEvent(singleAppName));
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Produces random button presses and releases and wheel turns on device 0. It tracks held
	/// buttons so that each release matches an earlier press and no button/source pair is pressed
	/// twice. Each record's Time is the delay before posting, drawn from [minSleep, maxSleep).
	/// </summary>
	internal class RandomEventGenerator : IEventGenerator
	{
		private int buttonsDown;
		private int seedValue;
		private Random random;
		/// <summary>
		/// Static delay range shared by all instances. The static constructor lowers it on Win32NT,
		/// and every constructor overwrites it, so the newest generator's range applies to all.
		/// </summary>
		private static int minSleep = 500;
		private static int maxSleep = 1000;
		private int eventCount;
		private long startTime;

		/// <summary>
		/// Every 4000th event, if no button is held, NextEvent pauses for between MinRest and
		/// MinRest+MaxRest seconds.
		/// </summary>
		public static int RestInterval = 4 * 1000;
		public static int MinRest = 5;
		public static int MaxRest = 60;

		private static ZButton[] buttonValues;

		static RandomEventGenerator() 
		{
			buttonValues = (ZButton[])Enum.GetValues(typeof(ZButton));
			OperatingSystem osVersion = Environment.OSVersion;
			if (osVersion.Platform == PlatformID.Win32NT)
			{
				minSleep = 200;
				maxSleep = 500;
			}
		}

		public RandomEventGenerator() : this((int)DateTime.Now.Ticks)
		{
		}

		public RandomEventGenerator(int seed)
			: this(seed, minSleep, maxSleep)
		{
		}

		public bool OkayToSleep
		{
			get{return HeldButtons.Count == 0;}
		}

		public int SeedValue
		{
			set
			{
				random = new Random(value);
				seedValue = value;
			}
			get
			{
				return seedValue;
			}
		}

		public int EventCount
		{
			get
			{
				return eventCount;
			}
		}
		public long ElapsedTime
		{
			get
			{
				return ZTime.Now - startTime;
			}
		}

		private struct ButtonRecord
		{
			public ZButton button;
			public short source;
		}

		ArrayList HeldButtons = new ArrayList();

		public RandomEventGenerator(int seed, int min, int max)
		{
			seedValue = seed;
			minSleep = min;
			maxSleep = max;
			random = new Random(seed);
			buttonsDown = 0;
			startTime = ZTime.Now;
		}

		public ZMonkeyEventRecord NextEvent()
		{
			ZMonkeyEventRecord rtEvent = new ZMonkeyEventRecord();
			// Provisional value; it is replaced at the end by the random delay that ThreadProc
			// sleeps before posting.
			rtEvent.Time = ZTime.Now;
			eventCount++;
			if ((eventCount % RestInterval) == 0 && HeldButtons.Count == 0)
			{
				int silencePercentage = random.Next(0,100);
				// Skews rests toward the short end quadratically: percentage p gives 5 +
				// 60*p*p/10000 seconds, e.g. p=50 gives 5+15 = 20 s and p=99 gives 5+58 = 63 s.
				int silenceLength = MinRest + ((MaxRest * (silencePercentage * silencePercentage)) / 10000);
				Thread.Sleep(silenceLength * 1000);
			}
			// Next(99) yields 0..98, where 0–49 makes a button event and 50–98 a wheel event. When
			// buttons are held, 0–44 releases one and 45–49 presses another.
			int type = random.Next(99);
			if (type < 50)
			{
				rtEvent.EventType = typeof(ZButtonEvent);
				if (buttonsDown > 0 && type < 45)
				{
					int index = random.Next(HeldButtons.Count);
					ButtonRecord record = (ButtonRecord)HeldButtons[index];
					rtEvent.Source = record.source;
					rtEvent.Button = record.button;
					rtEvent.State = ZButtonState.Released;
					HeldButtons.RemoveAt(index);
					buttonsDown--;
				}
				else
				{
					ButtonRecord record;
					// Redraws until the pair isn't already held; Contains compares the boxed
					// structs field by field.
					do
					{
						record.button = RandomButton();
						record.source = RandomSource();
					} while (HeldButtons.Contains(record));
						
					rtEvent.Button = record.button;
					rtEvent.Source = record.source;
					rtEvent.State = ZButtonState.Pressed;
					HeldButtons.Add(record);
					buttonsDown++;
				}
			}
			else
			{
				rtEvent.EventType = typeof(ZWheelEvent);
				rtEvent.Source = RandomSource();
				rtEvent.Delta = RandomWheelDelta();
			}
			
			// we want a reasonably random but still slow button pace
			// because we can have a contention issue on button press / button release
			// and during button "down" the machine is getting work done
			rtEvent.Time = random.Next(minSleep, maxSleep);

			return rtEvent;
		}

		private short RandomSource()
		{
			// Just pick device 0 for now
			return 0;
		}

		/// <summary>
		/// 20% of picks are Select; otherwise it draws any enum value except the three power
		/// buttons, redrawing until one qualifies.
		/// </summary>
		private ZButton RandomButton()
		{
			if (random.Next(0,100) < 20)
			{
				return ZButton.Select;
			}
			int index = random.Next(buttonValues.Length);
			while (buttonValues[index] == ZButton.Power ||
				   buttonValues[index] == ZButton.PowerOn ||
				   buttonValues[index] == ZButton.PowerOff) // these buttons don't affect the UI
			{
				index = random.Next(buttonValues.Length);
			}
			return buttonValues[index];
		}

		/// <summary>
		/// Next(-6,6) gives -6..5, and zero is redrawn, so results are -6..-1 or 1..5.
		/// </summary>
		private int RandomWheelDelta()
		{
			int rtVal = 0;
			while (rtVal == 0)
			{
				rtVal = random.Next(-6,6);
			}
			return rtVal;
		}

		/// <summary>
		/// Ignores the call when min is negative or greater than max.
		/// </summary>
		public static void SetDelayMinMax(int min, int max)
		{
			if (min <= max && min >= 0)
			{
				minSleep = min;
				maxSleep = max;
			}
		}
		public override string ToString ()
		{
			string buf = string.Format("RandomEventGenerator Seed == {0} EventCount == {1} MinSleep = {2} MaxSleep = {3}",
				seedValue, eventCount, minSleep, maxSleep);
			return buf;
		}

		/// <summary>
		/// Nothing to stop here; ThreadProc's loop ends on the alive flag.
		/// </summary>
		public void Stop()
		{
		}
	}

	/// <summary>
	/// Plays back a set of events that have been recorded to a file.  This class has two modes of 
	/// of operation.  If you call LoadScript that location is set at construction and is used
	/// anytime you call Reset.  If you construct it with null location and call LoadScript
	/// the reset will return to the un-initialized script.
	/// </summary>
	internal class ScriptEventGenerator : IEventGenerator, IZEventHandler
	{
		private ZString uri;
		private ArrayList recordedEvents;
		private int currentEvent;
		private long startTime;
		/// <summary>
		/// Set by HandleEvent on the event-dispatch side and awaited by WaitForStatusEvent on the
		/// monkey thread.
		/// </summary>
		private AutoResetEvent eventSync = new AutoResetEvent(false);
		private ZMonkeyEventRecord awaitedEvent;
		private bool singleApp;

		public ScriptEventGenerator(ZString location)
		{
			uri = location;
			recordedEvents = new ArrayList();
			if (location != null)
			{
				LoadScript(location);
			}
			startTime = ZTime.Now;
		}

		/// <summary>
		/// Always false, so ThreadProc never throttles a script.
		/// </summary>
		public bool OkayToSleep
		{
			get
			{
				return false;
			}
		}

		public bool SingleApp
		{
			get 
			{ 
				return singleApp; 
			}
			set 
			{ 
				singleApp = value; 
			}
		}

		public ZString Name
		{
			get
			{
				return GetType().ToString();
			}
		}

		public int EventCount
		{
			get
			{
				return currentEvent;
			}
		}

		public long ElapsedTime
		{
			get
			{
				return ZTime.Now - startTime;
			}
		}

		internal void ClearEvents()
		{
			recordedEvents.Clear();
		}

		/// <summary>
		/// Replaces the existing records with one record per non-blank line; lines starting with
		/// '#' are comments.
		/// </summary>
		internal void LoadScript(ZString location)
		{
			ZStreamStream ostream = new ZStreamStream(ZUri.Open(location, FileAccess.Read));
			StreamReader reader =  new StreamReader(ostream);
			recordedEvents.Clear();
			string str;
			while ((str = reader.ReadLine()) != null) 
			{
				str = str.Trim();
				if (str.Length > 0 && !str.StartsWith("#"))
				{
					ZMonkeyEventRecord rec = ZMonkeyEventRecord.Parse(str);
					recordedEvents.Add(rec);
				}
			}
			reader.Close();
		}

		/// <summary>
		/// Writes each record's ToString form, so a saved script loads back through Parse.
		/// </summary>
		public void SaveScript(ZString location)
		{
			ZStreamStream ostream = new ZStreamStream(ZUri.Open(location, FileAccess.Write));
			StreamWriter writer =  new StreamWriter(ostream);
			foreach (ZMonkeyEventRecord rec in recordedEvents)
			{
				writer.WriteLine("{0}", rec);
			}
			writer.Close();
		}

		public void Reset()
		{
			currentEvent = 0;
		}

		/// <summary>
		/// Returns the next UI record and advances past it, consuming goto and status records on
		/// the way, and returns null once the cursor is past the end. A goto Delta is relative to
		/// its own index: Delta -3 at index 7 jumps to index 4.
		/// </summary>
		public ZMonkeyEventRecord NextEvent()
		{
			if (currentEvent < recordedEvents.Count)
			{
				ZMonkeyEventRecord rec = (ZMonkeyEventRecord)recordedEvents[currentEvent];
				while (!typeof(ZUIEvent).IsAssignableFrom(rec.EventType) && rec != null)
				{
					if (rec.EventType == typeof(ZMonkeyGoto))
					{
						currentEvent += rec.Delta;
					}
					else
					{
						WaitForStatusEvent(rec);
						currentEvent++;
					}
					if (!(currentEvent < recordedEvents.Count))
						return null;
					rec = (ZMonkeyEventRecord)recordedEvents[currentEvent];
				}
				currentEvent++;
				return rec;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// On timeout it stops the monkey through the singleton rather than throwing. The handler
		/// is registered only for the duration of the wait and only for the record's type.
		/// </summary>
		public void WaitForStatusEvent(ZMonkeyEventRecord rec)
		{
			awaitedEvent = rec;
			long startTime = ZTime.Now;
			ZAPManager.Instance.RootContext.RegisterEventHandler(this, rec.EventType);
			bool signaled = eventSync.WaitOne((int)rec.Time, true);
			if (!signaled)
			{
				ZUIMonkey.Instance.Live = false;
			}
			ZAPManager.Instance.RootContext.UnregisterEventHandler(this, rec.EventType);
		}

		/// <summary>
		/// Moves the cursor past the end so NextEvent returns null; Reset moves it back to 0.
		/// </summary>
		public void Stop()
		{
			currentEvent = recordedEvents.Count + 1;
		}

		public bool HandleEvent(ZEvent evt)
		{
			ZAppletStatusEvent asEvent = evt as ZAppletStatusEvent;
			if (asEvent != null)
			{
				// Matches on context name and status only; the event type was already filtered by
				// the registration in WaitForStatusEvent.
				if (asEvent.Context.Name == awaitedEvent.Name &&
					asEvent.Status == awaitedEvent.Status)
				{
					eventSync.Set();
					return true;
				}
			}
			return false;
		}

		public override string ToString ()
		{
			string buf = string.Format("ScriptEventGenerator ScriptURI == {0}\n",
				uri);
			int i = 0;
			foreach (ZMonkeyEventRecord record in recordedEvents)
			{
				buf += string.Format("{0}: {1}\n", i++, record);
			}
			return buf;
		}
	}
}
