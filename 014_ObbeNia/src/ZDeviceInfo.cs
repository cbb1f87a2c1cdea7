using System;
using System.Text;
using System.Web;
using System.Collections;
using OBLAVAN.Matterhorn.Build.VersionInfo;

namespace ObbeNia
{
	/// <summary>
	/// Provides device info to the ZDMS.
	/// </summary>
	/// <remarks>
	/// 	<para>The device info is encoded in the URL for requests to the ZDMS.  The device info is required to process polling requests.</para>
	/// </remarks>
	public class ZDeviceInfo
	{
		/// <summary>
		/// Format version, sent as parameter v in every request. It is set by the default
		/// constructor, so it is always present.
		/// </summary>
		private const string kVersionValue					= "2";
		
		// note that most query string attribute names were drastically shortened to reduce packet size
		private static readonly string kQueryStringParamNameVersion				= "v";
		private static readonly string kQueryStringParamNameDeviceId			= "d";
		private static readonly string kQueryStringParamNameKernelVersion		= "k";
		private static readonly string kQueryStringParamNameFileSystemVersion	= "f";
		private static readonly string kQueryStringParamNameZapVersion			= "z";
		private static readonly string kQueryStringParamNameBasebandVersion		= "b";		
		private static readonly string kQueryStringParamNameMatterhornVersion	= "m";
		
		/// <summary>
		/// The bulletin number travels as an HTTP header, not in the query string.
		/// </summary>
		private static readonly string kHeaderNameBulletin						= "X-EVRETIX-Bulletin";
		
		private string _serviceURL;
		private Hashtable _queryStringParamValuesKeyedByName=new Hashtable();
		private Hashtable _headersKeyedByName=new Hashtable();

		/// <remarks>Construction.</remarks>
		public ZDeviceInfo()
		{
			SetQueryStringParamValue(kQueryStringParamNameVersion,kVersionValue);
		}

		/// <remarks>Construction.</remarks>
		/// <remarks>This constructor calls the default constructor first.</remarks>
		/// <param name="info">The information to seed with.</param>
		public ZDeviceInfo(ZSystemInfo info) : this()
		{
			Init(info);
		}

		/// <value>Gets/sets the device id.</value>
		public string DeviceId
		{
			set	{ SetQueryStringParamValue(kQueryStringParamNameDeviceId,value); }
			get	{ return LookUpQueryStringParamValueByName(kQueryStringParamNameDeviceId); }
		}
		
		/// <value>Gets/sets the device's kernel version.</value>
		public string KernelVersion
		{
			set	{ SetQueryStringParamValue(kQueryStringParamNameKernelVersion,value); }
			get	{ return LookUpQueryStringParamValueByName(kQueryStringParamNameKernelVersion); }
		}
		
		/// <value>Gets/sets the device's file system version.</value>
		public string FileSystemVersion
		{
			set { SetQueryStringParamValue(kQueryStringParamNameFileSystemVersion,value); }
			get { return LookUpQueryStringParamValueByName(kQueryStringParamNameFileSystemVersion); }
		}
		
		/// <value>Gets/sets the device's ZAP version.</value>
		public string ZapVersion
		{
			set	{ SetQueryStringParamValue(kQueryStringParamNameZapVersion,value); }
			get	{ return LookUpQueryStringParamValueByName(kQueryStringParamNameZapVersion); }
		}
		
		/// <value>Gets/sets the device's baseband version.</value>
		public string BasebandVersion
		{
			set	{ SetQueryStringParamValue(kQueryStringParamNameBasebandVersion,value); }
			get	{ return LookUpQueryStringParamValueByName(kQueryStringParamNameBasebandVersion); }
		}

		/// <value>Gets/sets the device's Matterhorn version.</value>
		public System.Version MatterhornVersion
		{
			// Stored as a Version object, not a string. So LookUpQueryStringParamValueByName would
			// return null for this key, but Merge still sends it through ToString.
			set	{ _queryStringParamValuesKeyedByName[kQueryStringParamNameMatterhornVersion]=value; }
			get	{ return _queryStringParamValuesKeyedByName[kQueryStringParamNameMatterhornVersion] as System.Version; }
		}

		/// <value>Gets/sets the device's bulletin number.</value>
		public string BulletinNumber
		{
			set	{ SetHeaderValue(kHeaderNameBulletin,value); }
			get	{ return LookUpHeaderValueByName(kHeaderNameBulletin); }
		}
		
		/// <value>Gets the HTTP header key-values as a hashtable.</value>
		public System.Collections.Hashtable HeadersKeyedByName
        {
        	get { return _headersKeyedByName; }
        }
        
		/// <value>Gets/sets the service URL.</value>
		public string ServiceURL
		{
			set { _serviceURL=value; }
			get { return _serviceURL; }
		}

		/// <summary>
		/// Formats the contained information into a string suitable for placing into the query string.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// URL-encoding keeps the = and , separators inside the single _zinfo parameter.
			// Example: v=2,d=7 becomes v%3d2%2cd%3d7.
			string merged=Merge();
			merged=HttpUtility.UrlEncode(merged);
			return merged;
		}

		/// <summary>
		/// Dumps this instance to the console.
		/// </summary>
		public void Dump()
		{
			System.Console.WriteLine("ZDeviceInfo::Dump",this);
			System.Console.WriteLine("\tMerged=[{0}]",Merge());
			
			System.Console.WriteLine("\tHeaders - start");
			foreach(string key in _headersKeyedByName.Keys)
			{
				string val=_headersKeyedByName[key] as string;
				System.Console.WriteLine("\t\tHeader: name=[{0}] value=[{1}]",key,val);
			}
			System.Console.WriteLine("\tHeaders - end");
			
			System.Console.WriteLine("ZDeviceInfo::Dump - done",this);
		}
		
		/// <remarks>
		/// <para>Generates a string suitable for the device info URI query string parameter.</para>
		/// </remarks>
		private string Merge()
		{
			// Parameters with equal values are sent once, with their names run together before one
			// =. Example: v=2, b=2 and d=7 give vb=2,d=7. The order of entries and of names within
			// an entry follows Hashtable enumeration and is not fixed.
			Hashtable servicesKeyedByValue=new Hashtable();
			
			foreach(string key in _queryStringParamValuesKeyedByName.Keys)
			{
				object obj=_queryStringParamValuesKeyedByName[key];
				// Parameters set to null are left out entirely.
				if (obj==null) continue;
				
				string value=obj.ToString();
				if (value==null) continue;
					
				ArrayList services=servicesKeyedByValue[value] as ArrayList;
				if (services==null)
				{
					services=new ArrayList();
					servicesKeyedByValue[value]=services;
				}
				services.Add(key);
			}
			
			StringBuilder sb=new StringBuilder();
			
			int i=0;
			// The count is taken before the loop so that commas go only between entries and never
			// after the last one.
			int total=servicesKeyedByValue.Keys.Count;
			
			foreach(string value in servicesKeyedByValue.Keys)
			{
				if (value==null) continue;
				
				ArrayList services=servicesKeyedByValue[value] as ArrayList;
				if (services == null) continue;
				
				foreach(string service in services) sb.Append(service);
				sb.Append("=");
				sb.Append(value);
				if (i != total -1) sb.Append(",");
				i++;
			}

			return sb.ToString();
		}
		
		private string LookUpQueryStringParamValueByName(string name)
		{
			return _queryStringParamValuesKeyedByName[name] as string;
		}
		
		private void SetQueryStringParamValue(string name,string val)
		{
			_queryStringParamValuesKeyedByName[name]=val;
		}
		
		/// <summary>
		/// Only non-null fields are copied, so properties that are absent in info stay unset and
		/// are not sent.
		/// </summary>
		private void Init(ZSystemInfo info)
		{
			if (info == null) throw new ArgumentNullException("info","Info is null.");
			if (info.Content == null) throw new ArgumentNullException("info.Content","Info.Content is null.");

			if (info.Content.DeviceID != null) DeviceId = info.Content.DeviceID;
			if (info.Content.FirmwareVersion != null) KernelVersion = info.Content.FirmwareVersion;
			if (info.Content.FileSystemVersion != null) FileSystemVersion = info.Content.FileSystemVersion;
			if (info.Content.ZAPVersion != null) ZapVersion = info.Content.ZAPVersion;
			// A baseband version of "0" is treated as absent and not sent.
			if (info.Content.BasebandFirmwareVersion != null && !info.Content.BasebandFirmwareVersion.Equals("0")) BasebandVersion=info.Content.BasebandFirmwareVersion;
			if (info.Content.BulletinNumber != null) this.BulletinNumber=info.Content.BulletinNumber;
			if (info.Content.ServiceURL != null) this.ServiceURL=info.Content.ServiceURL;
			
            // The Matterhorn version always comes from the build, never from info.
            MatterhornVersion=BuildVersion.Version;
		}
		
		private string LookUpHeaderValueByName(string headerName)
		{
			return _headersKeyedByName[headerName] as string;
		}
		
		private void SetHeaderValue(string headerName,string headerValue)
		{
			_headersKeyedByName[headerName]=headerValue;
		}
	}
}
