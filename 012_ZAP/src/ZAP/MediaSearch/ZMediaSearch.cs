/*
 * Search queries against a named provider, plus an abstract helper that turns a search result into
 * a play or download request. ZMediaSearch passes the provider's native handle and the query
 * strings to native entry points. It wraps any non-zero result in a ZDataListProxy and returns
 * null for zero. ZMediaSearchDownloader records the requested follow-up action and item, then runs
 * a track-name search. Once the result list is Ready, it hands the list's first ZMediaObject to
 * that action. Subclasses supply ScheduleRequest, PlayTrack and HandleError.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using ZAP.Core;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.MediaLibrary;
using ZAP.MixMaster;

namespace ZAP.MediaSearch {
    public class ZMediaSearch {
		
		public class Component : ZComponent {
			public Component() : base() {}
			
			/// <summary>
			/// An empty dependency list with empty Init and Shutdown: the component sets up and
			/// tears down nothing.
			/// </summary>
			private static readonly Type[] dependencies = new Type[0];
			public override Type[] Dependencies { get { return Component.dependencies; } }
			
			public override void Init() {
			}
			
			public override void Shutdown() {
			}
		}

		public ZMediaSearch(
		                    ZString	provider) {
			Provider = provider;
		}
		
		public readonly ZString Provider;
		
		[DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZMediaSearch_AlbumsByArtist")]
		private static extern IntPtr NZMediaSearch_AlbumsByArtist(IntPtr provider, IntPtr artist, int exact);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZMediaSearch_AlbumTracks")]
		private static extern IntPtr NZMediaSearch_AlbumTracks(IntPtr provider, IntPtr albumid);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZMediaSearch_DownloadableTrackByName")]
		private static extern IntPtr NZMediaSearch_DownloadableTrackByName(
		                                                                   IntPtr provider,
		                                                                   IntPtr trackName,
		                                                                   IntPtr artistName,
		                                                                   IntPtr albumName);
		
		public IZDataList AlbumsByArtist(ZString artist, bool exact) {
			// exact is sent as 1 or 0. A zero pointer means no list, so the caller gets null
			// rather than an empty proxy.
			IntPtr objPtr = NZMediaSearch_AlbumsByArtist(Provider._obj, artist._obj, exact? 1 : 0);
			if (objPtr == IntPtr.Zero) {
				return null;
			}
			
			ZDataListProxy list = new ZDataListProxy(objPtr);
			return (IZDataList) list;
		}
		
		public IZDataList AlbumTracks(ZString albumid) {
			IntPtr objPtr = NZMediaSearch_AlbumTracks(Provider._obj, albumid._obj);
			
			if (objPtr == IntPtr.Zero) {
				return null;
			}
			
			ZDataListProxy list = new ZDataListProxy(objPtr);
			return (IZDataList) list;
		}
		
		public IZDataList DownloadableTrackByName(ZString trackName, ZString artistName, ZString albumName) {
			// trackName is required, since its handle is read directly. artistName and albumName
			// may be null and are then sent as a zero pointer.
			IntPtr objPtr = NZMediaSearch_DownloadableTrackByName(
				Provider._obj,
				trackName._obj,
				artistName == null? IntPtr.Zero : artistName._obj,
				albumName == null? IntPtr.Zero : albumName._obj);
			
			if (objPtr == IntPtr.Zero) {
				return null;
			}
			
			ZDataListProxy list = new ZDataListProxy(objPtr);
			return (IZDataList) list;
		}
	}

	public abstract class ZMediaSearchDownloader {
        protected abstract void PlayTrack(IZDataItem item, ZMediaObject zmo);
        protected abstract void HandleError(IZDataItem item);
        protected abstract void ScheduleRequest(IZDataItem zdi, AfterSearchAction action);

		ZString realm;
		IZDataList list;
		protected delegate void AfterSearchAction(IZDataItem item, ZMediaObject zmo);
		private ZMediaSearch search;
		/// <summary>
		/// Created once in the constructor, so the same delegate instance can be added to and later
		/// removed from a list's state event.
		/// </summary>
		private ZDataStateDelegate MyStateDelegate;
		AfterSearchAction action;
		IZDataItem queryItem;

		public ZMediaSearchDownloader(ZString provider, ZString realm) {
			this.realm = realm;
			search = new ZMediaSearch(provider);
			this.MyStateDelegate = new ZDataStateDelegate(StateHandler);
		}
		
		/// <summary>
		/// Each public request pairs the item with one of the Proceed methods. The subclass's
		/// ScheduleRequest decides when the search runs and with what terms.
		/// </summary>
		public void PlayTrack(IZDataItem zdi) {
			ScheduleRequest(zdi, new AfterSearchAction(ProceedPlayTrack));
		}
		
		public void DownloadTrack(IZDataItem zdi) {
			ScheduleRequest(zdi, new AfterSearchAction(ProceedDownloadTrack));
		}

		public void DownloadAlbum(IZDataItem zdi) {
			ScheduleRequest(zdi, new AfterSearchAction(ProceedDownloadAlbum));
		}

		private void ProceedPlayTrack(IZDataItem item, ZMediaObject zmo) {
			PlayTrack(item, zmo);
		}
		
		private void ProceedDownloadTrack(IZDataItem item, ZMediaObject zmo) {
			if (zmo != null
			    && zmo.MetaData!=null
			    && zmo.MetaData.TrackID != null) {
				// realm comes from the constructor; the last argument is passed as null.
				ZMixMaster.Instance.RequestTrack(zmo.MetaData.TrackID, zmo.MetaData, realm, null);
			}
		}
		
		private void ProceedDownloadAlbum(IZDataItem item, ZMediaObject zmo) {
			if (zmo != null
			    && zmo.MetaData!=null
			    && zmo.MetaData.TrackID != null) {
				ZMixMaster.Instance.RequestAlbum(zmo.MetaData.AlbumID, zmo.MetaData.TrackID, zmo.MetaData, realm, null);
			}
		}

		protected void ScheduleRequest(IZDataItem zdi, AfterSearchAction action, ZString trackName, ZString artistName)
		{
			// action, queryItem and list are single fields, so a request made before the previous
			// one finishes replaces its values.
			this.action = action;
			queryItem = zdi;
			if (trackName != null) {
				// The album name is always sent as null, so the search uses only the track name
				// and the artist.
				list = search.DownloadableTrackByName(trackName, artistName, null);
				IZDataState state = list as IZDataState;
				if (state != null) {
					// The state handler is attached only when the list is Expired and has to be
					// refreshed; a list that is already Ready is handled at once.
					if (state.Status == ZDataStatus.Expired) {
						state.OnStateChange += this.MyStateDelegate;
						state.Refresh();
					} else if (state.Status == ZDataStatus.Ready) {
						// Calling the handler directly sends an already Ready list down the same
						// path as a refreshed one. Other statuses fall through with no action.
						StateHandler(state, ZDataStatus.Ready);
					}
				}
			}
		}
		
		void StateHandler(IZDataState data, ZDataStatus state)  {
			if (state == ZDataStatus.Ready || state == ZDataStatus.Error) {
				// Ready and Error end the request, so the handler detaches itself; any other state
				// leaves it attached for the next change.
				data.OnStateChange -= this.MyStateDelegate;
			}
			if (state == ZDataStatus.Ready) {
				// Only the first result is used, and only if it is a ZMediaObject. An empty list
				// or another item type leads to neither the action nor HandleError.
				if (list.Count > 0 && list[0] is ZMediaObject) {
					ZMediaObject zmo = (ZMediaObject) list[0];
					action(queryItem, zmo);
				}
			} else if (state == ZDataStatus.Error) {
				HandleError(queryItem);
			}
		}
	}
}
