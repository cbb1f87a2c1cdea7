/*
 * Handles track, artist and album ratings. Writes are converted from UI to internal values and
 * broadcast as a ZRatingSetRatingsEvent through ZEventDistributor. Each thread that subscribes to
 * OnSetRating gets its own proxy, registered with that thread's current ZContext, which calls that
 * thread's handlers. Reads go synchronously through the single OnGetRatings handler and are
 * converted back to UI values. The internal property/value methods call the native rating store
 * directly and back ZRatingStore.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.MediaUtils;


namespace ZAP.Ratings
{
	public class ZRatingManager : ZObject
	{
		[DllImport("__Internal")]
		private static extern IntPtr NZRatingManager_Instance();
		[DllImport("__Internal")]
		private static extern ZResultCode NZRatingManager_SetRating(IntPtr nzRatingManager, IntPtr property, IntPtr value, int rating, IntPtr data1, IntPtr data2, IntPtr data3);
		[DllImport("__Internal")]
		private static extern ZResultCode NZRatingManager_GetRating(IntPtr nzRatingManager, IntPtr property, IntPtr value, out int rating);
		[DllImport("__Internal")]
		private static extern ZResultCode NZRatingManager_BeginTransaction(IntPtr nzRatingManager);
		[DllImport("__Internal")]
		private static extern ZResultCode NZRatingManager_CommitTransaction(IntPtr nzRatingManager);

		/// <summary>
		/// Marks a rating the event does not set; single-type SetRating calls fill the other two
		/// ratings with it.
		/// </summary>
		public const int kUnsetRatingValue = 0xffff;

		private ZRatingManager(IntPtr obj) : base(obj) { }
		internal ZRatingManager() : this(NZRatingManager_Instance()) { }

		/// <summary>
		/// SetRating and GetRating handle only single flags. All or combined flags fall to their
		/// default branches, so nothing is set and 0 is read.
		/// </summary>
		[Flags]
		public enum RatingType
		{
			Track = 1,
			Artist = 2,
			Album = 4,
			All = 7,
			
			None = 0,
		}

		public static event SetRatingDelegate OnSetRating
		{
			// Handlers are kept on the calling thread's proxy. The first handler on that proxy
			// requests the event from the distributor, and removing the last one on that thread
			// withdraws the request.
			add
			{
				ZRatingManagerProxy proxy = ZRatingManagerProxy.MyProxy;
				if (proxy.setRatingDelegate == null)
				{
					ZEventDistributor.Instance.RequestEvent(typeof(ZRatingSetRatingsEvent));
				}
				proxy.setRatingDelegate += value;
			}
			remove
			{
				ZRatingManagerProxy proxy = ZRatingManagerProxy.MyProxy;
				proxy.setRatingDelegate -= value;
				if (proxy.setRatingDelegate == null)
				{
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZRatingSetRatingsEvent));
				}
			}
		}

		public static event GetRatingsDelegate OnGetRatings
		{
			// Only one reader handler may exist; a second add throws until the first is removed.
			// It goes through Instance, so Init must have run.
			add
			{
				if (ZRatingManager.Instance.getRatingsDelegates != null)
				{
					throw new ZRatingManagerException("handler installed already");
				}
				ZRatingManager.Instance.getRatingsDelegates += value;
			}
			remove
			{
				ZRatingManager.Instance.getRatingsDelegates -= value;
			}
		}


		private GetRatingsDelegate getRatingsDelegates;

		internal sealed class ZRatingManagerProxy : IZEventHandler
		{
			internal ZString name;
			internal SetRatingDelegate setRatingDelegate;

			/// <summary>
			/// The proxy registers with the current thread's context. Storing it in the thread slot
			/// lets later MyProxy calls on this thread reuse it instead of registering again.
			/// </summary>
			internal ZRatingManagerProxy()
			{
				name = ZString.Format("ZRatingManager.ZRatingManagerProxy.{0}", ZContext.Context.Name);
				ZContext.Context.RegisterEventHandler(this, typeof(ZRatingSetRatingsEvent));

				Thread.SetData(proxySlot, this);
			}

			static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

			internal static ZRatingManagerProxy MyProxy
			{
				get
				{
					ZRatingManagerProxy proxy = Thread.GetData(proxySlot) as ZRatingManagerProxy;
					if (proxy == null)
					{
						proxy = new ZRatingManagerProxy();
					}
					return proxy;
				}
			}

			public ZString Name
			{
				get { return name; }
			}

			/// <summary>
			/// When the event was built from a media object, its metadata is fetched here for the
			/// handler. Ratings arrive on the internal scale or as kUnsetRatingValue. The method
			/// always returns false.
			/// </summary>
			public bool HandleEvent(ZEvent evt)
			{
				ZRatingSetRatingsEvent ratingEvent = evt as ZRatingSetRatingsEvent;
				if (ratingEvent != null)
				{
					// make sure we have some handler...
					if (setRatingDelegate != null)
					{
						ZMetaData md = ratingEvent.MetaData;
						if (md == null && ratingEvent.MediaObject != null)
						{
							md = ratingEvent.MediaObject.MetaData;
						}
						setRatingDelegate(md, ratingEvent.MediaObject, ratingEvent.TrackRating, ratingEvent.ArtistRating, ratingEvent.AlbumRating);
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// The value is a star count converted by the int UiToInternal. For example, SetRating(md,
		/// Track, 3) sends track 7 and 65535 for artist and album.
		/// </summary>
		public void SetRating(ZMetaData metaData, RatingType type, int value)
		{
			int tr = kUnsetRatingValue;
			int ar = kUnsetRatingValue;
			int al = kUnsetRatingValue;
			int iv = ZRatingConverter.UiToInternal(value);
			switch (type)
			{
				case RatingType.Track:
					tr = iv;
					break;
				case RatingType.Artist:
					ar = iv;
					break;
				case RatingType.Album:
					al = iv;
					break;
				default:
					break;
			}
			ZEventDistributor.Instance.DistributeEvent(new ZRatingSetRatingsEvent(metaData, tr, ar, al));
		}
		
		public void SetRating(ZMediaObject mediaObject, RatingType type, int value)
		{
			int tr = kUnsetRatingValue;
			int ar = kUnsetRatingValue;
			int al = kUnsetRatingValue;
			int iv = ZRatingConverter.UiToInternal(value);
			switch (type)
			{
				case RatingType.Track:
					tr = iv;
					break;
				case RatingType.Artist:
					ar = iv;
					break;
				case RatingType.Album:
					al = iv;
					break;
				default:
					break;
			}
			ZEventDistributor.Instance.DistributeEvent(new ZRatingSetRatingsEvent(mediaObject, tr, ar, al));
		}

		/// <summary>
		/// All three values are converted, so a value outside -1..4 becomes 0, unrated, not the
		/// unset marker.
		/// </summary>
		public void SetRatings(ZMetaData metaData, int trackRating, int artistRating, int albumRating)
		{
			int tr = ZRatingConverter.UiToInternal(trackRating);
			int ar = ZRatingConverter.UiToInternal(artistRating);
			int al = ZRatingConverter.UiToInternal(albumRating);
			ZEventDistributor.Instance.DistributeEvent(new ZRatingSetRatingsEvent(metaData, tr, ar, al));
		}
		
		public int GetRating(ZMetaData metaData, RatingType type)
		{
			if (getRatingsDelegates == null)
			{
				throw new ZRatingManagerException("missing rating handler");
			}
			int tr, ar, al;
			GetRatings(metaData, out tr, out ar, out al);
			switch (type)
			{
				case RatingType.Track:
					return tr;
				case RatingType.Artist:
					return ar;
				case RatingType.Album:
					return al;
				default:
					return 0;
			}
		}

		public void GetRatings(ZMetaData metaData, out int trackRating, out int artistRating, out int albumRating)
		{
			if (getRatingsDelegates == null)
			{
				throw new ZRatingManagerException("missing rating handler");
			}
			int tr, ar, al;
			// The handler must return internal values. For example, 7 becomes 3 stars, and an
			// unset 65535 becomes 0.
			getRatingsDelegates(metaData, out tr, out ar, out al);
			trackRating = ZRatingConverter.InternalToUI(tr);
			artistRating = ZRatingConverter.InternalToUI(ar);
			albumRating = ZRatingConverter.InternalToUI(al);
		}

		internal void SetRating(ZString property, ZString value, int rating, ZString data1, ZString data2, ZString data3)
		{
			// Null extra data goes to native code as a zero pointer. Property and value are
			// dereferenced, so they must not be null.
			IntPtr d1 = data1 == null ? IntPtr.Zero : data1._obj;
			IntPtr d2 = data2 == null ? IntPtr.Zero : data2._obj;
			IntPtr d3 = data3 == null ? IntPtr.Zero : data3._obj;

			ZResultCode setResult = NZRatingManager_SetRating(_obj, property._obj, value._obj, rating, d1, d2, d3);
			if (setResult != ZResultCode.OK)
			{
				throw new ZRatingManagerException(setResult, "Error storing rating");
			}
		}

		internal int GetRating(ZString property, ZString value)
		{
			int result;
			ZResultCode getResult = NZRatingManager_GetRating(_obj, property._obj, value._obj, out result);
			if (getResult != ZResultCode.OK)
			{
				throw new ZRatingManagerException(getResult, "Error retrieving rating");
			}
			return result;
		}

		/// <summary>
		/// Begin and Commit discard the native result code, so a failed transaction call raises no
		/// exception.
		/// </summary>
		internal void Begin()
		{
			NZRatingManager_BeginTransaction(_obj);
		}

		internal void Commit()
		{
			NZRatingManager_CommitTransaction(_obj);
		}

		public static void Init()
		{
			// Repeated calls keep the first instance, and the component's Shutdown leaves it in
			// place.
			if (Instance == null)
			{
				Instance = new ZRatingManager();
			}
		}

		public static ZRatingManager Instance;

		public class Component : ZComponent
		{
			public Component()
			{
			}

			static readonly Type[] depends = { };
			public override Type[] Dependencies
			{
				get { return depends; }
			}

			public override void Init()
			{
				ZRatingManager.Init ();
			}
			
			public override void Shutdown()
			{
			}
		}
	}

	/// <summary>
	/// Each constructor sets exactly one of MetaData or MediaObject and leaves the other null.
	/// Ratings are internal values or kUnsetRatingValue.
	/// </summary>
	class ZRatingSetRatingsEvent : ZEvent
	{
		public ZRatingSetRatingsEvent(ZMetaData metaData, int trackRating, int artistRating, int albumRating)
		{
			this.MetaData = metaData;
			this.MediaObject = null;
			this.TrackRating = trackRating;
			this.ArtistRating = artistRating;
			this.AlbumRating = albumRating;
		}
		
		public ZRatingSetRatingsEvent(ZMediaObject mediaObject, int trackRating, int artistRating, int albumRating)
		{
			this.MediaObject = mediaObject;
			this.MetaData = null;
			this.TrackRating = trackRating;
			this.ArtistRating = artistRating;
			this.AlbumRating = albumRating;
		}
		
		public readonly ZMetaData MetaData;
		public readonly ZMediaObject MediaObject;
		
		public readonly int TrackRating;
		public readonly int ArtistRating;
		public readonly int AlbumRating;
	}
}
