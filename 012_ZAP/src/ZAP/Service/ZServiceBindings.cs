/*
 * Managed wrappers over native service objects. Event classes read named fields such as "realm",
 * "username", "verified" and "failed" from native response events. Request classes create native
 * service requests from a method and a URI and set flags on them. ZLoginManager wraps the native
 * login-manager instance and looks up a saved username for a URI; Init creates its single instance
 * and Shutdown drops it, so Instance is null outside that window.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.Network;

namespace ZAP.Service
{
	// Service Events
	// Service requests

	public class ZServiceEvent : ZResponseEvent
	{
		static readonly ZString realmField = "realm";

		public ZServiceEvent (IntPtr obj) : base (obj)
		{
		}

		public ZString Realm {
			get {
				// The field is read from the native event on each access, not cached.
				return GetStringField (realmField);
			}
		}
	}

	public class ZLoginEvent : ZServiceEvent
	{
		static readonly ZString usernameField = "username";
		static readonly ZString passwordField = "password";
		static readonly ZString verifiedField = "verified";
		static readonly ZString loginFailure = "failed";

		public ZLoginEvent (IntPtr obj) : base (obj)
		{
		}

		public ZString Username {
			get { return GetStringField (usernameField); }
			set { SetStringField (usernameField, value); }
		}

		/// <summary>
		/// Any non-zero "verified" value counts as true; Failed treats "failed" the same way.
		/// </summary>
		public bool Verified {
			get {
				if (GetIntField (verifiedField) == 0)
					return false;
				else
					return true;
			}
		}

		public bool Failed {
			get {
				if (GetIntField (loginFailure) == 0)
					return false;
				else
					return true;
			}
		}

		public ZString Password {
			// Write-only: the password is stored on the event and can't be read back through this
			// class.
			set { SetStringField (passwordField, value); }
		}
	}

	public class ZMaxDevicesEvent : ZServiceEvent
	{
		/// <summary>
		/// This class and the two after it add no members; they are told apart only by their type.
		/// </summary>
		public ZMaxDevicesEvent (IntPtr obj) : base (obj)
		{
		}
	}

	public class ZPartnerServiceUnavailableEvent : ZServiceEvent
	{
		public ZPartnerServiceUnavailableEvent (IntPtr obj) : base (obj)
		{
		}
	}

	public class ZServiceVersionNotSupportedEvent : ZServiceEvent
	{
		public ZServiceVersionNotSupportedEvent (IntPtr obj) : base (obj)
		{
		}
	}

	/// <summary>
	/// Creates the account capabilities request.
	/// 
	/// </summary>
	/// <example>
	/// uri is like "svc://&lt;provider&gt;/&lt;appName&gt;/GetInfo"
	/// </example>
	public class ZAccountCapabilitiesRequest : ZServiceRequest
	{
		public ZAccountCapabilitiesRequest (ZString provider, ZString appName)
			: base (ZString.Format("svc://{0}/{1}/GetInfo", provider, appName))
		{}
	}

	public class ZServiceRequest : ZHTTPRequest
	{

		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern IntPtr NZServiceRequest_Create (IntPtr method, IntPtr uri);

		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern void NZServiceRequest_SetAllowAuthPrompt (IntPtr request, int allow);

		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern void NZServiceRequest_SetForce(IntPtr request, int force);

		/// <summary>
		/// The one-argument form always uses ZHTTPRequest.GET as the method.
		/// </summary>
		public ZServiceRequest (ZString uri) : base (NZServiceRequest_Create (ZHTTPRequest.GET._obj, uri._obj))
		{
		}

		public ZServiceRequest (ZString method, ZString uri) : base (NZServiceRequest_Create (method._obj, uri._obj))
		{
		}

		public bool AllowAuthPrompt {
			// The native flag takes 1 for true and 0 for false; Force uses the same mapping.
			set { NZServiceRequest_SetAllowAuthPrompt (_obj, (value)?1:0); }
		}

		/// <summary>
		/// Set this to true for when we know an existing HTTP entry is wrong somehow.  For example, the max device list
		/// is wrong, and we want to confirm with the service.
		/// </summary>
		public bool Force {
			set { NZServiceRequest_SetForce (_obj, (value)?1:0); }
		}
	}

	// Service Login Manager

	public class ZLoginManager : ZObject
	{
		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern IntPtr NZLoginManager_Instance ();

		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern ZResultCode NZLoginManager_GetSavedUsername (IntPtr uri, out IntPtr username, out int verified);

		static readonly ZString sLoginManager = "LoginManager";

		public class Component : ZComponent
		{
			static readonly Type[] dependencies = new Type[] {
					typeof(ZRegistry.Component),
					typeof(ZAPManager.Component)
			};

			public override Type[] Dependencies {
				get { return dependencies; }
			}

			public override void Init ()
			{
				ZLoginManager.Init ();
			}

			public override void Shutdown ()
			{
				ZLoginManager.Shutdown ();
			}
		}

		static ZLoginManager instance;

		/// <summary>
		/// Private, so only Init creates the wrapper.
		/// </summary>
		private ZLoginManager () : base(NZLoginManager_Instance())
		{
		}

		public static ZLoginManager Instance {
			get { return instance; }
		}

		public ZString Name {
			get { return sLoginManager; }
		}

		public static void Init ()
		{
			instance = new ZLoginManager ();
		}

		public static void Shutdown ()
		{
			instance = null;
		}

		public ZResultCode GetSavedUsername (ZString uri, out ZString username, out bool verified)
		{
			IntPtr p = IntPtr.Zero;
			int v;
			// A null uri is passed as a zero pointer.
			ZResultCode rc = NZLoginManager_GetSavedUsername ((uri==null)?IntPtr.Zero:uri._obj, out p, out v);
			// Failures are returned rather than thrown, with username set to null and verified to
			// false.
			if (rc != ZResultCode.OK)
			{
				username = null;
				verified = false;
				return rc;
			}
			// The native pointer is inflated into a managed object and then cast; a result that is
			// not a ZString throws InvalidCastException.
			username = (ZString) ZObject.Inflate (p);
			verified = (v != 0);
			return ZResultCode.OK;
		}
	}
}
