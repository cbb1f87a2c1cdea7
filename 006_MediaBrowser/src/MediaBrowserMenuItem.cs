/*
 * Two menu item types: MediaBrowserMenuItem holds an entry's display strings, image, next page
 * type and options, plus an overridable content path. MediaBrowserMenuDataItem turns that path
 * into a live data list: setting ContentPath resolves it through ZData and installs the result as
 * Model. The Model setter moves the list-update and state-change handlers to the new list. Both
 * events only call DataChanged. Dispose detaches the handlers from whatever list is current.
 */
using System;
using ZAP.Core ;
using ZAP.Graphics ;
using ZAP.ImageCache ;

namespace MediaBrowser
{
	public class MediaBrowserMenuItem : ZDataItem
	{
		public ZString Name ;
		public ZString Description ;
		public ZString PluralDescription ;
		public ZString Image ;

		protected ZString contentPath ;

		public Type NextPage ;

		public ZDataListArray optionsArray ;

		public MediaBrowserMenuItem() : base()
		{
		}
	
		public virtual ZString ContentPath
		{
			set
			{
				contentPath = value ;
			}
			get
			{
				return contentPath ;
			}
		}
	}

	public class MediaBrowserMenuDataItem : MediaBrowserMenuItem
	{
		private IZDataState state ;

		private ZDataStateDelegate stateDelegate ;
		private ZDataListDelegate updateDelegate ;

		public MediaBrowserMenuDataItem() : base()
		{
		}
	
		/// <summary>
		/// Only the setter is overridden, so reading the path still uses the base getter, while
		/// every assignment triggers a fresh Resolve.
		/// </summary>
		public override ZString ContentPath
		{
			set
			{
				base.ContentPath = value ;
				this.Reload() ;
			}
		}

		public override IZDataList Model
		{
			set
			{
				// Detach before base.Model changes, because UnregisterDelegates finds the list
				// through Model; after the assignment it would detach from the new list and leave
				// the old one calling back.
				UnregisterDelegates() ;

				base.Model = value ;

				if( Model != null )
				{
					updateDelegate = new ZDataListDelegate( this.HandleUpdate ) ;
					Model.OnListUpdate += updateDelegate ;

					// state stays null unless the resolved list also implements IZDataState, so
					// plain lists raise only update notifications.
					state = Model as IZDataState ;
					
					if( state != null )
					{
						stateDelegate = new ZDataStateDelegate( this.HandleState ) ;
						state.OnStateChange += stateDelegate ;
					}
				}
			}
		}

		public int Count
		{
			get
			{
				if( Model != null )
				{
					return Model.Count ;
				}

				return 0 ;
			}
		}

		public void Reload()
		{ 	
			// Assigning through the Model setter moves the event handlers to the newly resolved
			// list.
			Model = ZData.Resolve( contentPath ) ;
		}

		public override void Dispose()
		{
			UnregisterDelegates() ;
			base.Dispose () ;
		}
		
		private void UnregisterDelegates()
		{
			if( Model != null )
			{
				Model.OnListUpdate -= updateDelegate ;

				if( state != null )
				{	
					state.OnStateChange -= stateDelegate ;
					state = null ;
				}
			}
		}
		
		private void HandleUpdate( IZDataList list, ZDataListUpdate update, int pos, int nitems )
		{
			DataChanged() ;
		}

		private void HandleState( IZDataState data, ZDataStatus status )
		{
			DataChanged() ;
		}
	}
	
}
