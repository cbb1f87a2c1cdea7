/*
 * Wraps a native media library handle. It runs SQL queries that return media lists or statements,
 * groups work into Begin/Commit transactions, and deletes media objects either on the caller's
 * thread or on a background worker context. ListSelectFrom packs its SQL and typed arguments into
 * a ZHashtable for the native side. Asynchronous deletes post a MediaListDeleteEvent to the
 * worker, and the worker's handler runs the same transactional delete through the static Instance.
 * The nested Component creates and disposes Instance, so its Init must run before Instance is
 * used.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.MediaLibrary
{
	public sealed class ZMediaLibrary : ZObject
	{
		/// <summary>
		/// Each library object builds and starts its own MediaLibraryWorker context here, so async
		/// deletes can be posted as soon as construction returns.
		/// </summary>
		public ZMediaLibrary(IntPtr obj) : base(obj) 
		{
			worker = new MediaLibraryWorker();
		}

		[DllImport("__Internal")]
		private static extern IntPtr NZMediaLibrary_Instance();
		[DllImport("__Internal")]
		private static extern IntPtr NZMediaLibrary_GetMediaObject(IntPtr nzMediaLibrary, long libraryID, IntPtr implementationName);

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="sql")]
		static readonly ZString sqlField = new ZString("sql");
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="keys")]
		static readonly ZString keysField = new ZString("keys");

		[DllImport("__Internal")]
		private static extern IntPtr NZMediaLibrary_ListSelectFrom(IntPtr helper);
		/// <summary>
		/// Each argument's value is stored in the helper under the key ZString.Create(i). A "keys"
		/// string records one type code per argument, in order: 'n' null, 's' string, 'z' ZString,
		/// 'd' DateTime, 'i' int, 'l' long. For args ("x", 5, null), keys becomes "sin", index 0
		/// holds "x", index 1 holds 5, and index 2 has no field. Any other type, including a boxed
		/// short or double, throws ArgumentException before the native call.
		/// </summary>
		public static ZMediaList ListSelectFrom(ZString sql, params object[] args)
		{
			ZHashtable helper = new ZHashtable(5);
			helper.SetStringField(sqlField, sql);
			if (args != null)
			{
				ArrayList keys = new ArrayList(args.Length);
				for(int i = 0; i < args.Length; i++)
				{
					object obj = args[i];
					if (obj == null)
					{
						keys.Add('n');
					}
					else if (obj is string)
					{
						keys.Add('s');
						helper.SetStringField(ZString.Create(i), ZString.Create((string)obj));
					} 
					else if (obj is ZString)
					{
						keys.Add('z');
						helper.SetStringField(ZString.Create(i), (ZString)obj);
					}
					else if (obj is DateTime) 
					{
						DateTime val = (DateTime)obj;
						// DateTime.MinValue is sent as a null ('n') with no value field.
						if (val == DateTime.MinValue)
						{
							keys.Add('n');
						}
						else
						{
							keys.Add('d');
							// Dates go as text to whole seconds with no time zone, so fractional
							// seconds are dropped.
							ZString zval = new ZString(val.ToString("yyyy-MM-dd HH:mm:ss"));
							helper.SetStringField(ZString.Create(i), zval);
						}
					} 
					else if (obj is int) 
					{
						keys.Add('i');
						helper.SetIntField(ZString.Create(i), (int)obj);
					}
					else if (obj is long)
					{
						keys.Add('l');
						helper.SetLongField(ZString.Create(i), (long)obj);
					}
					else
					{
						throw new ArgumentException(string.Format("ZMediaLibrary.ListSelectFrom(...) invalid argument type {0} at index {1}"
						                                          ,obj.GetType(),i));
					}
					// The keys string is rebuilt after every argument, so after the loop it holds
					// all the codes. A null or empty args array writes no "keys" field.
					helper.SetStringField(keysField, new ZString(new string(((char[])keys.ToArray(typeof(char))))));
				}
			}

			return (ZMediaList)ZObject.Inflate(NZMediaLibrary_ListSelectFrom(helper._obj));
		}

		public ZMediaObject GetMediaObject(long libraryID, ZString implementationName)
		{
			return (ZMediaObject) ZObject.Inflate(NZMediaLibrary_GetMediaObject(_obj, libraryID, implementationName._obj));
		}

		[DllImport("__Internal")]
		private static extern IntPtr NZMediaLibrary_Select(IntPtr nzMediaLibrary, IntPtr sql);
		/// <summary>
		/// A params call with no arguments still passes an empty array to BindArgsNoClear; only an
		/// explicit null skips binding.
		/// </summary>
		public SQLiteStatement Select(ZString sql, params object[] args)
		{
			SQLiteStatement result = (SQLiteStatement) ZObject.Inflate(NZMediaLibrary_Select(_obj, sql._obj));
			if (args != null)
			{
				result.BindArgsNoClear(args);
			}
			return result;
		}

		public SQLiteStatement Prepare(ZString sql, params object[] args)
		{
			SQLiteStatement result = (SQLiteStatement) ZObject.Inflate(NZMediaLibrary_Prepare(_obj, sql._obj));
			if (args != null)
			{
				result.BindArgsNoClear(args);
			}
			return result;
		}


		[DllImport("__Internal")]
		private static extern ZResultCode NZMediaLibrary_Begin(IntPtr nzMediaLibrary);

		public void Begin()
		{
			ZResultCode result = NZMediaLibrary_Begin(_obj);
			if (result != ZResultCode.OK)
			{
				throw CreateException(result);
			}
		}



		[DllImport("__Internal")]
		private static extern ZResultCode NZMediaLibrary_Commit(IntPtr nzMediaLibrary);

		public void Commit()
		{
			ZResultCode result = NZMediaLibrary_Commit(_obj);
			if (result != ZResultCode.OK)
			{
				throw CreateException(result);
			}
		}

		[DllImport("__Internal")]
		private static extern IntPtr NZMediaLibrary_Prepare(IntPtr nzMediaLibrary, IntPtr sql);

		[DllImport("__Internal")]
		private static extern IntPtr NZMediaLibrary_ErrorMessage(IntPtr nzMediaLibrary);

		public enum ChangeType
		{
			Updated = 0,
			Deleted = -1,
			Added = 1
		}

		public delegate void LibraryChangeDelegate(ChangeType changeType, ZMediaObject mediaObject, ZString field);
		public static LibraryChangeDelegate OnLibraryChange;

		public static ZMediaLibrary Instance;
		/// <summary>
		/// All objects are deleted inside one Begin/Commit pair, and list items that are not
		/// ZMediaObject are skipped. Commit sits in finally, so it runs even when Begin or a Delete
		/// throws, and that exception propagates after the commit attempt.
		/// </summary>
		internal void DeleteMediaListInternal(ZMediaList mediaList)
		{
			ZMediaListIterator iterator = mediaList.NewIterator();
			try
			{
				Begin();
				while (iterator.MoveNext())
				{
					ZMediaObject mediaObject = iterator.Current as ZMediaObject;
					if (mediaObject != null)
					{
						mediaObject.Delete();
					}
				}
			}
			finally
			{
				Commit();
			}
		}
		
		sealed class MediaListDeleteEvent : ZEvent
		{
			public readonly ZMediaList MediaList;
			public MediaListDeleteEvent(ZMediaList mediaList)
			{
				this.MediaList = mediaList;
			}
		}

		
		private sealed class MediaLibraryWorker : ZFacelessApplet, IZEventHandler
		{
			ZString IZEventHandler.Name
			{
				get { return Name; }
			}

			/// <summary>
			/// The worker runs in its own ZContext under the root context at below-normal thread
			/// priority. Start then registers it for delete events.
			/// </summary>
			internal MediaLibraryWorker()
			{
				ZContext ctx = new ZContext(ZAPManager.Instance.RootContext, new ZString ("MediaManagerWorker")
				                            , this, System.Threading.ThreadPriority.BelowNormal, null);
				ctx.Start();
			}
			
			internal void DeleteMediaList(ZMediaList mediaList)
			{
				// Posting queues the delete on the worker's context, so this returns before any
				// object is deleted.
				Context.PostEvent(new MediaListDeleteEvent(mediaList));
			}
			
			public override void Start(params object[] args)
			{
				ZContext.Context.RegisterEventHandler(this, typeof(MediaListDeleteEvent));
				
				ZEventDistributor.Instance.RequestEvent(typeof(MediaListDeleteEvent));
			}
			
			/// <summary>
			/// The delete goes through ZMediaLibrary.Instance, not through the library that created
			/// this worker, so Instance must still be set when the event is handled. Every event
			/// yields true.
			/// </summary>
			public bool HandleEvent(ZEvent evt)
			{
				MediaListDeleteEvent mle = evt as MediaListDeleteEvent;
				if (mle != null)
				{
					ZMediaLibrary.Instance.DeleteMediaListInternal(mle.MediaList);
				}
				return true;
			}
		}
		private MediaLibraryWorker worker;

		public void DeleteMediaObjectAsync(ZMediaObject mediaObject)
		{
			// A single object is wrapped in a new one-item list so it takes the same transactional
			// path as a list delete.
			ZMediaList ml = new ZMediaList();
			ml.Add(mediaObject);
			DeleteMediaListAsync(ml);
		}

		public void DeleteMediaListSync(ZMediaList mediaList)
		{
			DeleteMediaListInternal(mediaList);
		}

		public void DeleteMediaListAsync(ZMediaList mediaList)
		{
			worker.DeleteMediaList(mediaList);
		}
		
		[DllImport("__Internal")]
		private static extern ZResultCode NZMediaLibrary_DeleteMediaList(IntPtr nzMediaLibrary, IntPtr list);
		
		private ZMediaLibraryException CreateException(ZResultCode resultCode)
		{
			// A zero message pointer yields a null message.
			IntPtr msgPtr = NZMediaLibrary_ErrorMessage(_obj);
			string msg;
			if (msgPtr != IntPtr.Zero)
			{
				msg = Marshal.PtrToStringAuto(msgPtr);
			}
			else
			{
				msg = null;
			}
			return new ZMediaLibraryException(resultCode, msg);
		}
		
		
		public class Component : ZComponent
		{
			public Component()
			{
			}
			
			static readonly Type[] dependencies = {};
			public override Type[] Dependencies
			{
				get { return dependencies; }
			}
			
			public override void Init()
			{
				ZMediaLibrary.Init ();
			}
			
			public override void Shutdown()
			{
				ZMediaLibrary.Shutdown ();			
			}
		}
		
		private static void Init()
		{
			// Init wraps the native singleton handle. Shutdown disposes it and clears Instance.
			Instance = new ZMediaLibrary(NZMediaLibrary_Instance());
		}

		private static void Shutdown()
		{
			Instance.Dispose ();
			Instance = null;
		}
		
	}
}
