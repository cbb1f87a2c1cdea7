/*
 * Maps an XML document with root "xml" and a "systeminfo" child onto plain string fields through
 * XmlSerializer attributes, adds read-only bool views of three flag fields, and can print the
 * fields to the console. It also builds a user agent value: ZUserAgentString holds a language that
 * defaults to "en-us", three subclasses each format their own token, and ZUserAgent joins the
 * tokens in the order they were added, separated by single spaces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


namespace ObbeNia {
	[XmlRoot("xml")]
	public sealed class ZSystemInfo {
		
		/// <summary>
		/// Stays null when the element is absent after deserialization, in which case Dump prints
		/// nothing.
		/// </summary>
		[XmlElement("systeminfo")]
		public Data Content;

		public void Dump()
		{
			if(this.Content != null ) {
				this.Content.Dump();
			}
		}

		public class Data {
			[XmlElement("version")]
			public string Version;
			
			[XmlElement("baseband_firmware_version")]
			public string BasebandFirmwareVersion;
			
			[XmlElement("firmware_version")]
			public string FirmwareVersion;
			
			[XmlElement("DalrilinID")]
			public string DalrilinID;
			
			[XmlElement("DeviceID")]
			public string DeviceID;
			
			[XmlElement("ZAP_version")]
			public string ZAPVersion;
			
			[XmlElement("filesystem_version")]
			public string FileSystemVersion;
			
			[XmlElement("bootloader_version")]
			public string BootLoaderVersion;
			
			[XmlElement("usbconnected_var")]
			public string USBConnected;
			
			[XmlElement("updatePending")]
			public string UpdatePending;
			
			[XmlElement("updateInProgress")]
			public string UpdateInProgress;
			
			[XmlElement("hwBNum")]
			public string BulletinNumber;
			
			[XmlElement("serviceURL")]
			public string ServiceURL;
			
			[XmlElement("BulletinPending")]
			public string BulletinPending;

			[XmlIgnore]
			public bool UpdatePendingBool {
				get { return ValueToBool(this.UpdatePending); }
			}

			[XmlIgnore]
			public bool BulletinPendingBool {
				get { return ValueToBool(this.BulletinPending); }
			}

			[XmlIgnore]
			public bool UpdateInProgressBool {
				get { return ValueToBool(this.UpdateInProgress); }
			}

			/// <summary>
			/// Returns true only when the text parses as the integer 1. Null, non-numeric text
			/// ("true") and overflowing text all give false, since the parse exceptions are
			/// swallowed. Surrounding whitespace parses, so " 1" gives true, while "2" gives false.
			/// </summary>
			private bool ValueToBool(string valString)
			{
				int val = 0;
				if( valString != null ) {
					try {
						val = int.Parse(valString);
					}
					catch {
						val = 0;
					}
				}

				return (val == 1);
			}

			public void Dump()
			{
				// Data does not override ToString, so this prints the nested type name.
				// UpdateInProgress, BulletinNumber and ServiceURL are not printed.
				Console.WriteLine("[{0}]::Dump -- start", this);
				Console.WriteLine("version=[{0}]", this.Version);
				Console.WriteLine("baseband_firmware_version=[{0}]", this.BasebandFirmwareVersion);
				Console.WriteLine("firmware_version=[{0}]", this.FirmwareVersion);
				Console.WriteLine("DalrilinID=[{0}]", this.DalrilinID);
				Console.WriteLine("DeviceID=[{0}]", this.DeviceID);
				Console.WriteLine("ZAP_version=[{0}]", this.ZAPVersion);
				Console.WriteLine("filesystem_version=[{0}]", this.FileSystemVersion);
				Console.WriteLine("bootloader_version=[{0}]", this.BootLoaderVersion);
				Console.WriteLine("usbconnected_var=[{0}]", this.USBConnected);
				Console.WriteLine("updatePending=[{0}]", this.UpdatePending);
				Console.WriteLine("bulletinPending=[{0}]", this.BulletinPending);
				Console.WriteLine("[{0}]::Dump -- end", this);
			}
		}
	}

	/**
	Agent string 
	*/
	public abstract class ZUserAgentString {
		const string kDefaultLanguageString = "en-us";
		
		protected string _language;
		public ZUserAgentString() {
			this._language = kDefaultLanguageString;
		}

		/// <summary>
		/// Chaining to this() sets the default first, so a null or empty language leaves "en-us" in
		/// place.
		/// </summary>
		public ZUserAgentString(string language) : this() {
			if( ! String.IsNullOrEmpty(language) ) {
				this._language = language;
			}
		}

		/// <summary>
		/// Each subclass must override this, or ZUserAgent.ToString throws when it reaches that
		/// entry.
		/// </summary>
		public override string ToString() {
			throw new InvalidOperationException("Must be overridden");
		}
	}

	public sealed class ZAppUserAgentString : ZUserAgentString {
		private string _appName;
		private Version _appVersion;
		private string _appBrand;

		public ZAppUserAgentString(string appName, Version appVersion, string appBrand) : this(appName, appVersion, appBrand, null) { }
		
		public ZAppUserAgentString(string appName, Version appVersion, string appBrand, string language) : base(language) {
			this._appName = appName;
			this._appVersion = appVersion;
			this._appBrand = appBrand;
		}

		public override string ToString() {
			// For example, "Viewer", version 1.2.3, brand "X" and no language give
			// "OBLAVAN-Viewer/1.2.3 (X; en-us)". A null version throws here.
			return string.Format("OBLAVAN-{0}/{1} ({2}; {3})", this._appName, this._appVersion.ToString(), this._appBrand, this._language);
		}
	}

	public sealed class ZDeviceOSUserAgentString : ZUserAgentString {
		private string _deviceId;
		private Version _version;
		private string _deviceType;

		public ZDeviceOSUserAgentString(string deviceId, Version version, string language) : base(language) {
			this._deviceId = deviceId;
			this._version = version;
			// The device type is the first four characters of the id. A null id or an id shorter
			// than four characters throws during construction.
			this._deviceType = this._deviceId.Substring(0, 4);
		}

		public ZDeviceOSUserAgentString(string deviceId, Version version) : this(deviceId, version, null) { }

		public override string ToString() {
			// For example, id "ABCD1234" and version 2.0 give "OBLAVAN-ABCD/2.0 (ABCD1234;
			// en-us)".
			return string.Format("OBLAVAN-{0}/{1} ({2}; {3})", this._deviceType, this._version.ToString(), this._deviceId, this._language);
		}
	}

	public sealed class ZDeviceZAPUserAgentString : ZUserAgentString {
		private Version _version;

		public ZDeviceZAPUserAgentString(Version version) : base() {
			this._version = version;
		}

		public override string ToString() {
			// The language set by the base constructor is not part of this token, so version 1.5
			// gives just "ZAP/1.5".
			return string.Format("ZAP/{0}", this._version.ToString());
		}
	}

	/**
	Request user agent
	 */
	public sealed class ZUserAgent {
		/// <summary>
		/// Keeps tokens in insertion order and allows duplicates.
		/// </summary>
		List<ZUserAgentString> _userAgentStrings = new List<ZUserAgentString>();

		public ZUserAgent() { }

		/// <summary>
		/// A null array throws when the foreach starts.
		/// </summary>
		public ZUserAgent(ZUserAgentString[] userAgentStringsArray) : this() {
			foreach(ZUserAgentString userAgentString  in userAgentStringsArray) {
				this._userAgentStrings.Add(userAgentString);
			}
		}

		public void Add(ZUserAgentString agentString) {
			this._userAgentStrings.Add(agentString);
		}

		public override string ToString() {
			StringBuilder userAgentStringBuilder = new StringBuilder();
			for(int i = 0; i < this._userAgentStrings.Count; i++) {
				ZUserAgentString current = this._userAgentStrings[i];
				userAgentStringBuilder.Append(current.ToString());
				// The separator goes only between tokens, so there is no trailing space and an
				// empty list yields "". For example, an app token followed by a ZAP token gives
				// "OBLAVAN-Viewer/1.2.3 (X; en-us) ZAP/1.5".
				if(i != (this._userAgentStrings.Count - 1)) {
					userAgentStringBuilder.Append(" ");
				}
			}

			return userAgentStringBuilder.ToString();
		}
	}
}
