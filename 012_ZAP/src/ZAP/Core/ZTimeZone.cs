/*
 * Loads the selectable time zones from the timezones.xml asset once its component has been
 * initialised after ZAPManager's. Init builds a singleton whose constructor fills the static
 * timeZones array, with one entry per TimezoneInfo node under a top-level TimezoneDefs node. ZTime
 * searches that array to match native zone strings. The singleton itself holds no zone data; each
 * entry keeps its name attributes and the tzValue string handed to the native clock.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ZAP.Core {
	public class ZTimeZone {
		public class Component : ZComponent {
			private static readonly Type[] dependencies = new Type[]{typeof(ZAPManager.Component)};
			public override Type[] Dependencies { get { return dependencies; } }
			public override void Init() { ZTimeZone.Init();}
			public override void Shutdown() { ZTimeZone.Shutdown(); }
		}

		private static ZTimeZone instance;
		public static ZTimeZone Instance { get { return instance; } }

		private static readonly ZString timezoneDefsNode = new ZString("TimezoneDefs");
		private static readonly ZString timezoneInfoNode = new ZString("TimezoneInfo");
		private static readonly ZString zoneNameAttribute = new ZString("ZoneName");
		private static readonly ZString friendlyNameAttribute = new ZString("FriendlyName");
		private static readonly ZString tzValueAttribute = new ZString("TZValue");
		private static readonly ZString abbreviationAttribute = new ZString("Abbreviation");

		private static readonly ZString sTimezonesXML = new ZString("asset:/System/timezones.xml");

		private ZString abbreviation = null;
		public ZString Abbreviation { get { return abbreviation; } }

		private ZString shortName = null;
		public ZString ShortName { get { return shortName; } }

		private ZString longName = null;
		public ZString LongName { get { return longName; } }

		internal ZString tzValue = null;

		internal static ZTimeZone[] timeZones = null;

		private static void LoadData() {
			ArrayList zTimeZones = new ArrayList ();
			ZXML xml = new ZXML();
			ZStream stream = ZUri.Open(sTimezonesXML);
			xml.Parse(stream);

			// Top-level siblings are walked as well, so zones from several TimezoneDefs nodes are
			// joined in file order.
			for (ZXMLNode root = xml.Root; root != null; root = root.Next) 
			{
				if (root.Name == timezoneDefsNode) 
				{
					for (ZXMLNode node = root.Child; node != null; node = node.Next) 
					{
											if (node.Name == timezoneInfoNode) 
						{
							zTimeZones.Add (new ZTimeZone(node));
						}
					}
				}
			}
			timeZones = (ZTimeZone[])zTimeZones.ToArray (typeof(ZTimeZone));

		}

		internal ZTimeZone(ZXMLNode infoNode)
		{
			this.abbreviation = infoNode.GetAttributeValue(abbreviationAttribute);
			this.tzValue = infoNode.GetAttributeValue(tzValueAttribute);
			this.shortName = infoNode.GetAttributeValue(zoneNameAttribute);
			this.longName = infoNode.GetAttributeValue(friendlyNameAttribute);
		}

		private ZTimeZone() {
			LoadData();
		}
		public static void Init() {
			instance = new ZTimeZone();
		}
		/// <summary>
		/// Only the singleton is dropped; timeZones keeps the last loaded list until the next Init
		/// replaces it.
		/// </summary>
		public static void Shutdown() {
			instance = null;
		}

		/// <summary>
		/// Returns the shared static array itself, not a copy.
		/// </summary>
		public ZTimeZone[] TimeZones() 
		{
			return timeZones;
		}
	}
}
