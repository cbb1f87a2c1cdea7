/*
 * A full-screen photo slideshow built on a paged data list. Each focus change crossfades from the
 * old slide to the new one. A ZTimer then advances the list every delay seconds unless the user
 * has paused. Photos not yet in the shared image cache show a spinner and hold the timer until
 * HandleImageCache reports success, or skip on a quiet failure. Repeat, shuffle and delay are read
 * from and written to ZRegistry, and shuffle wraps the model in a proxy that this page disposes
 * when it is replaced or the page leaves. Apparate and Disapparate attach and detach the focus,
 * cache and timer handlers.
 */
using System ;
using System.Drawing ;

using ZAP.Core ;
using ZAP.Utils ;
using ZAP.Graphics ;
using ZAP.ImageCache ;
using ZAP.Gizmos ;
using ZAP.MediaUtils ;

using Valrolio.Gizmos ;
using Valrolio.MediaConductor ;
using Valrolio.Toolbox ;

using MediaBrowser.PELVAVEL ;

namespace MediaBrowser
{
	public class MediaBrowserPhotoSlideShowPageGizmo : MediaBrowserPageGizmo, IDrawerProvider
	{
		protected ImageGizmo PlayStatus ;
		protected AnimatingImageGizmo LoadingGizmo;
		protected TextGizmo PhotoTitle ;
		protected TextGizmo Author ;
		protected TextGizmo Date ;
		protected TextGizmo Index ;

		/// <summary>
		/// Seconds between slides; every timer reset multiplies it by 1000, so the default 3
		/// becomes 3000 ms.
		/// </summary>
		private int delay = 3 ;
		private bool repeat = false ;
		private bool shuffle = false ;
		private bool paused = false ;
		private bool showInfo = true ;
		/// <summary>
		/// True while the focused photo is still being fetched; it keeps the outgoing slide on
		/// screen (see previousSlide) and the timer stopped.
		/// </summary>
		private bool loading = false ;
		private BaseDataListGizmo.FocusDelegate focusDelegate ; 

		private ZImageCache imageCache ;
		private ZImageCache.ImageCacheDelegate imageCacheDelegate ;

		private PhotoCacheGizmo currentPhoto ;

		private ZTimer slideshowTimer ;
		ZTimer.TimerFiredDelegate slideshowTimerFiredDelegate ;

		/// <summary>
		/// Outgoing slide held back while the new photo loads; Loading(false) fades it out and
		/// clears it.
		/// </summary>
		private ZView previousSlide ;

		/// <summary>
		/// Applied in Activate and Resume; the user's own level is restored in Deactivate and
		/// Suspend.
		/// </summary>
		private const uint backlightLevel = 90 ;

		public MediaBrowserPhotoSlideShowPageGizmo() : base()
		{
			this.focusDelegate = new BaseDataListGizmo.FocusDelegate( this.HandleListFocusChanged ) ; 

			imageCacheDelegate = new ZImageCache.ImageCacheDelegate( this.HandleImageCache ) ;
			// Events from this shared cache are matched against the current photo's image in
			// HandleImageCache.
			imageCache = ZImageCache.GetByName( "photos" ) ;
			
			slideshowTimer = new ZTimer() ;
			slideshowTimerFiredDelegate = new ZTimer.TimerFiredDelegate( this.HandleSlideShowTimerFired ) ;

			this.SelfTransitioning = true ;

			// Defaults apply when the keys are absent; ChangeDelay, Shuffle and Repeat write the
			// keys back.
			repeat = ZRegistry.Instance.GetBoolean( "MediaBrowser.Slideshow.Repeat", false ) ;
			shuffle = ZRegistry.Instance.GetBoolean( "MediaBrowser.Slideshow.Shuffle", false ) ;
			delay = ZRegistry.Instance.GetInt( "MediaBrowser.Slideshow.Delay", 3 ) ;
		}
		
		private static readonly ZString sPlayIcon = new ZString("PlayIcon.png");
		private static readonly ZString sPauseIcon = new ZString("PauseIcon.png");

		public override void Apparate()
		{
			this.List.UISounds = false ;
			this.List.OnFocus += this.focusDelegate ;
			imageCache.OnImageCacheEvent += this.imageCacheDelegate ;
			slideshowTimer.OnTimerExpire += this.slideshowTimerFiredDelegate ;

			// 10 * 60 * 1000 = 600000 ms dim timeout for as long as the page is apparated;
			// Disapparate returns to the user's timeout.
			PowerManagement.Instance.BacklightDimTimeoutAppSelected = 10 * 60 * 1000 ; // 10 minutes

			// Reapplying the saved pause state also sets the play or pause icon and, when not
			// paused, starts the timer at delay * 1000.
			this.SetPauseState( paused ) ;

			// pause media playback
			if( PowerManagement.Instance.VideoPlaying() )
			{
				ValrolioMediaConductor.ValrolioInstance.Pause();
			}

			base.Apparate() ;
		}
		
		public override void Disapparate()
		{
			this.List.OnFocus -= this.focusDelegate ;
			imageCache.OnImageCacheEvent -= this.imageCacheDelegate ;
			slideshowTimer.Dispose() ;

			Valrolio.Toolbox.PowerManagement.Instance.UseUserBacklightDimTimeout() ;

			// Only a shuffle proxy is disposed here, since SetModel created it; a plain model
			// given by the caller is left alone.
			ZDataListShuffleProxy shuffled = this.Model as ZDataListShuffleProxy ;

			if( shuffled != null )
			{
				shuffled.Dispose() ;
			}

			base.Disapparate() ;
		}
		
		public override void Activate()
		{
			MediaBrowserApp.Instance.zapletGizmo.Visible = false ;
			MediaBrowserApp.Instance.drawerTabsGizmo.KeepTabsHidden = true ;
			PowerManagement.Instance.BacklightLevel = backlightLevel ;

			base.Activate();
		}
		
		public override void Deactivate()
		{
			MediaBrowserApp.Instance.zapletGizmo.Visible = true ;
			MediaBrowserApp.Instance.drawerTabsGizmo.KeepTabsHidden = false ;
			PowerManagement.Instance.UseUserBacklightLevel() ;
			base.Deactivate();
		}
		
		public override void Activate(bool deeper)
		{
			if( deeper )
			{
				// Going deeper, the page is placed at the parent's TX in a 240 by 320 rectangle
				// and faded in over 333 ms.
				ZRectangle startBounds = new ZRectangle( this.Parent.TX, 0, 240, 320 ) ;
				this.Bounds = startBounds ;
				this.SetTransparency( 255 ) ;
				this.SetVisible( true, new ZAnimation( 333, ZMotion.EASE_OUT ) ) ;
			}

			base.Activate(deeper);
		}
		
		public override void Deactivate(bool deeper)
		{
			// Hidden only when this page itself is being left, not when a deeper page covers it.
			if( !deeper )
			{
				this.SetVisible( false ) ;
			}

			base.Deactivate(deeper);
		}

		public override void Suspend()
		{
			// A paused slideshow has no running timer, so there is nothing to cancel; Resume
			// likewise restarts only when not paused, with a full delay.
			if( !paused )
			{
				slideshowTimer.Cancel() ;
			}

			PowerManagement.Instance.UseUserBacklightLevel() ;

			base.Suspend() ;
		}

		public override void Resume()
		{
			if( !paused )
			{
				slideshowTimer.Reset( delay * 1000 ) ;
			}

			PowerManagement.Instance.BacklightLevel = backlightLevel ;
			base.Resume() ;
		}

		public override void SetModel( IZDataList dataList, int index )
		{
			// The old proxy is captured first and disposed only after the base has switched to the
			// new model.
			ZDataListShuffleProxy shuffled = this.Model as ZDataListShuffleProxy ;

			if( shuffle )
			{
				// With shuffle on, the chosen index goes to the proxy and the page starts at
				// position 0 of that proxy.
				base.SetModel( new ZDataListShuffleProxy( dataList, index ), 0 ) ;
			}
			else
			{
				base.SetModel( dataList, index ) ;
			}

			if( shuffled != null )
			{
				shuffled.Dispose() ;
			}
		}
		
		public override bool HandleUIEvent( ZUIEvent evt )
		{
			// it's possible for this page to be deactivated (hidden) meaning that we shouldn't handle scroll wheel events
			if( !this.Activated )
			{
				return false ;
			}

			ZButtonEvent buttonEvent = evt as ZButtonEvent ;

			if( buttonEvent != null )
			{
				switch( buttonEvent.Button )
				{
					// Button presses are swallowed on both press and release, but only the release
					// acts; the press asks for its release. Without this, one click would count twice.
					case ZButton.Right:
						if( buttonEvent.State == ZButtonState.Pressed )
						{
							this.RequestButtonDetails( buttonEvent, 0, 0 ) ;
						}
						if( buttonEvent.State == ZButtonState.Released )
						{
							this.MoveToNextPhoto() ;
						}
						return true ;
					case ZButton.Left:
						if( buttonEvent.State == ZButtonState.Pressed )
						{
							this.RequestButtonDetails( buttonEvent, 0, 0 ) ;
						}
						if( buttonEvent.State == ZButtonState.Released )
						{
							this.MoveToPreviousPhoto() ;
						}
						return true ;
					case ZButton.Select:
						if( buttonEvent.State == ZButtonState.Pressed )
						{
							this.RequestButtonDetails( buttonEvent, 0, 0 ) ;
						}
						if( buttonEvent.State == ZButtonState.Released )
						{
							this.TogglePlayPause() ;
						}
						return true ;
					case ZButton.Options:
						// handle the event, but don't do anything
						return true ;
				}
			}

			ZWheelEvent wheelEvent = evt as ZWheelEvent ;

			// Any nonzero wheel movement leaves the slideshow by popping this page off the stack.
			if( wheelEvent != null && wheelEvent.Delta != 0 )
			{
				PageCollectionGizmo stack = this.PageStack ;

				if( stack != null )
				{
					stack.Pop() ;
				}

				return true ;
			}
			
			return base.HandleUIEvent( evt );
		}

		public void HandleListFocusChanged( BaseDataListGizmo list, DataItemGizmo oldItem, DataItemGizmo newItem )
		{
			ZAnimation animation = new ZAnimation( 333, ZMotion.EASE_OUT ) ;

			if( newItem != null )
			{
				PhotoSlide photoSlide = newItem as PhotoSlide ;

				if( photoSlide != null )
				{
					this.currentPhoto = photoSlide.Photo ;

					// An unloaded or invalid photo shows the spinner and stops the timer;
					// HandleImageCache restarts it when the cache reports success.
					if( currentPhoto.Loaded == false || currentPhoto.Valid == false )
					{
						Loading( true ) ;
                        slideshowTimer.Cancel();
					}
					else
					{
						Loading( false ) ;
						this.UpdateStatusText() ;
                        
                        if (paused == false)
						    slideshowTimer.Reset( delay * 1000 ) ;
					}
				}

				// This kind of slide has no load step here, so status text and timer are updated
				// at once.
				PhotoObjSlide photoObjSlide = newItem as PhotoObjSlide ;

				if( photoObjSlide  != null )
				{
					this.UpdateStatusText() ;
					
					if (paused == false)
						this.slideshowTimer.Reset( delay * 1000 ) ;
				}

				newItem.SetVisible( true ) ; // in case it is not already visible
				// Forcing transparency to 0 first makes every new slide fade in from fully clear
				// over 333 ms, even if it was partly visible.
				newItem.SetTransparency( 0 ) ;
                newItem.SetTransparency(255, animation);
            }

			if( oldItem != null )
			{
				// Example: pressing Right onto an uncached photo leaves the old slide visible in
				// previousSlide until the cache succeeds, instead of fading to an empty screen.
				if( loading == false )
				{
					oldItem.SetTransparency( 0, animation ) ;
					oldItem.SetVisible( false, animation ) ;
				}
				else
				{
					previousSlide = oldItem ;
				}
			}
		}

		protected override void HandleUpdate( IZDataList list, ZDataListUpdate update, int pos, int nitems )
		{
			// Position is shown 1-based: with Index 4 and Count 20 the values passed are 5 and 20.
			Index.Text = ZI18N.FormatPosition( MediaBrowserStrings.XofY, new ZString[] { new ZString( this.List.Index + 1 ), new ZString( this.Model.Count ) } ) ;
		}

		private void HandleImageCache( ZImageCacheEvent ice )
		{
			if( this.List != null )
			{
				ZPhoto photo = this.List.Current as ZPhoto ;

				// Only a cache event for the current photo's image acts; events for read-ahead or
				// earlier photos are ignored.
				if( photo != null && ( ice.RemoteURI == photo.Image ) )
				{
					if( ice.ResultCode == ZResultCode.Success )
					{
						if( currentPhoto != null )
						{
							// Load is called after the cache success so the slide picks up the
							// now-available image.
							currentPhoto.Load() ;
						}

						Loading( false ) ;
						this.UpdateStatusText() ;

						if (paused == false)
							slideshowTimer.Reset( delay * 1000 ) ;
					}
					else if( ice.ResultCode == ZResultCode.FailedNoDialog )
					{
						// A quiet failure skips to the next photo, or leaves the page at the end
						// without repeat; any other result code changes nothing here.
						this.MoveToNextPhoto() ;
					}
				}
			}
		}

		private void Loading( bool val )
		{
			loading = val ;

			// The play or pause icon is hidden while loading or while photo info is turned off.
			this.PlayStatus.Visible = loading == false && showInfo ;
			this.LoadingGizmo.Visible = loading ;

			if( loading )
			{
				this.LoadingGizmo.Start() ;
			}
			else
			{
				this.LoadingGizmo.Stop() ;
			}

			// Finishes the crossfade that HandleListFocusChanged deferred while loading.
			if( previousSlide != null && loading == false )
			{
				ZAnimation animation = new ZAnimation( 333, ZMotion.EASE_OUT ) ;
				previousSlide.SetTransparency( 0, animation ) ;
				previousSlide.SetVisible( false, animation ) ;
				previousSlide = null ;
			}
		}
		
		private void UpdateStatusText()
		{
			// this will be true if this a photo a user added
			ZPhoto photo = this.List.Current as ZPhoto ;

			if( photo  != null )
			{
				PhotoTitle.Text = photo.Title ;
				// DateTime.MinValue marks a missing date, which is shown as empty text.
				Date.Text = ( photo.Posted == DateTime.MinValue ) ? ZStrings.Empty : ZI18N.FormatDateTime( "%n/%d/%y %i:%M%p", photo.Posted ) ;
			}

			// this one will for a published photo
			ZMediaObject media = this.List.Current as ZMediaObject ;
					
			if( media != null )
			{
				this.PhotoTitle.Text = media.MetaData.Title ;
				Date.Text = ( media.MetaData.Posted == DateTime.MinValue ) ? ZStrings.Empty : ZI18N.FormatDateTime( "%n/%d/%y %i:%M%p", media.MetaData.Posted ) ;
			}

			this.Index.Text = ZI18N.FormatPosition( MediaBrowserStrings.XofY, new ZString[] { new ZString( this.List.Index + 1 ), new ZString( this.Model.Count ) } ) ;
		}

		private void TogglePlayPause()
		{
			this.SetPauseState( !paused ) ;
			
			// Unpausing moves on at once instead of showing the current photo for another full
			// delay.
			if( paused == false )
			{
				this.MoveToNextPhoto() ;
			}
		}

		private void SetPauseState( bool pause )
		{
			paused = pause ;

			if( paused )
			{
				PlayStatus.AssetName = sPauseIcon ;
				slideshowTimer.Cancel() ;
			}
			else
			{
				PlayStatus.AssetName = sPlayIcon ;
				slideshowTimer.Reset( delay * 1000 ) ;
			}
		}

		private void MoveToPreviousPhoto()
		{
			// With no list, or at the first photo and repeat off, Left leaves the slideshow.
			if( this.List == null || ( this.List.Index == 0 && repeat == false ) )
			{
				PageCollectionGizmo stack = this.PageStack ;

				if( stack != null )
				{
					stack.Pop() ;
				}
			}
			// move to the previous photo
			else if( this.List.Index > 0 )
			{
				( this.List as ReadAheadDataListGizmo ).Up( 1 ) ;
			}
			// we've hit the start of the list so wrap around to the end because slideshow repeat is on
			else if( repeat == true )
			{
				// Wraps from the first photo to the last, e.g. index 0 of 12 goes to 11.
				this.List.Index = this.Model.Count - 1;
			}
		}

		private void MoveToNextPhoto()
		{
			// && binds tighter than ||, so this reads: no list, or at the last photo with repeat
			// off.
			if( this.List == null ||
				this.List.Index == this.Model.Count - 1 && repeat == false )
			{
				PageCollectionGizmo stack = this.PageStack ;

				if( stack != null )
				{
					stack.Pop() ;
				}
			}
			// move to the next photo
			else if( this.List.Index < this.Model.Count - 1 )
			{
				( this.List as ReadAheadDataListGizmo ).Down( 1 ) ;
			}
			// we've hit the end of the list so wrap around to the beginning because slideshow repeat is on
			else if( repeat == true )
			{
				this.List.Index = 0;
			}
		}

		private void HandleSlideShowTimerFired( ZTimer timer, long time )
		{
			// Ignores firings from any other timer that reaches this handler.
			if( timer == slideshowTimer )
			{
				this.MoveToNextPhoto() ;
			}
		}

		public DrawerAlertArgs GetDrawerAlertArgs( int i )
		{
			ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs( i ) ;
			
			// Only tab 0 on a photo or media item gets options; other tabs return args with
			// nothing added.
			if( this.ShouldShowDrawerTab( i ) )
			{
				// pause playback while showing the ui
				this.slideshowTimer.Cancel() ;

				// suspend readahead so that the slideshow won't move around while we're in this dialog
				( this.List as ReadAheadDataListGizmo ).ReadAhead = false ;

				// Both labels call ShowPhotoInfo, which toggles; the title's visibility picks the
				// wording.
				if( this.PhotoTitle.Visible == false )
				{
					args.FirstDrawerOption.AddOption( new DrawerOption( MediaBrowserStrings.ShowPhotoInfo, new DrawerOption.ActionDelegate( this.ShowPhotoInfo ), null ) ) ;
				}
				else
				{
					args.FirstDrawerOption.AddOption( new DrawerOption( MediaBrowserStrings.HidePhotoInfo, new DrawerOption.ActionDelegate( this.ShowPhotoInfo ), null ) ) ;
				}

				// add slideshow delay controls
				ZString title = MediaBrowserStrings.ShowEachPhoto + ZI18N.FormatPosition( MediaBrowserStrings.Secs, new ZString( this.delay ) ) ;
				// Choices of 3, 5 and 10 seconds pass their value as the option's data to
				// ChangeDelay.
				DrawerOption delayOption = new DrawerOption( title, MediaBrowserStrings.Options ) ;

				delayOption.AddOption( new DrawerOption( ZI18N.FormatPosition( MediaBrowserStrings.Secs, new ZString( 3 ) ), new DrawerOption.ActionDelegate( this.ChangeDelay ), 3 ) ) ;
				delayOption.AddOption( new DrawerOption( ZI18N.FormatPosition( MediaBrowserStrings.Secs, new ZString( 5 ) ), new DrawerOption.ActionDelegate( this.ChangeDelay ), 5 ) ) ;
				delayOption.AddOption( new DrawerOption( ZI18N.FormatPosition( MediaBrowserStrings.Secs, new ZString( 10 ) ), new DrawerOption.ActionDelegate( this.ChangeDelay ), 10 ) ) ;

				DrawerOption slideShowOptions = new DrawerOption( MediaBrowserStrings.ChangeSlideshowOptions, MediaBrowserStrings.Options ) ;
				slideShowOptions.AddOption( delayOption ) ;

				if( shuffle )
				{
					slideShowOptions.AddOption( new DrawerOption( MediaBrowserStrings.ShuffleOn, new DrawerOption.ActionDelegate( Shuffle ), null ) ) ;
				}
				else
				{
					slideShowOptions.AddOption( new DrawerOption( MediaBrowserStrings.ShuffleOff, new DrawerOption.ActionDelegate( Shuffle ), null ) ) ;
				}

				if( repeat )
				{
					slideShowOptions.AddOption( new DrawerOption( MediaBrowserStrings.RepeatOn, new DrawerOption.ActionDelegate( Repeat ), null ) ) ;
				}
				else
				{
					slideShowOptions.AddOption( new DrawerOption( MediaBrowserStrings.RepeatOff, new DrawerOption.ActionDelegate( Repeat ), null ) ) ;
				}
				args.FirstDrawerOption.AddOption( slideShowOptions ) ;
				// end add slideshow

				args.FirstDrawerOption.AddOption( new DrawerOption( MediaBrowserStrings.GoBackToPhotoList, new DrawerOption.ActionDelegate( this.GoBackToPhotoList ), null ) ) ;

				// The response restarts the timer and read-ahead that were stopped above.
				args.OnResponse += new ZAlertArgs.ResponseDelegate( HandleDrawerResponse ) ;
			}
			
			return args ;
		}

		public bool ShouldShowDrawerTab( int i )
		{
			if( i == 0 && this.List != null )
			{
				ZPhoto photo = this.List.Current as ZPhoto ;
				ZMediaObject media = this.List.Current as ZMediaObject ;

				if( photo  != null || media != null )
				{
					return true ;
				}
			}

			return false ;
		}

		private void HandleDrawerResponse( ZAlertArgs args, ZAlertResult result )
		{ 
			// it's possible for the drawer to pop up and then for the app
			// to close this page before they respond to the drawer, have to check
			// if we're active or not

			if( this.Apparated )
			{
				// Read-ahead is turned back on whether or not the slideshow is paused.
				if (paused == false)
					slideshowTimer.Reset( delay * 1000 ) ;

				( this.List as ReadAheadDataListGizmo ).ReadAhead = true ;
			}
		}

		private void ShowPhotoInfo( object data )
		{
			// One flag drives all five overlays, so they always show or hide together.
			showInfo = !showInfo ;

			this.PhotoTitle.Visible = showInfo ;
			this.PlayStatus.Visible = showInfo ;
			this.Author.Visible = showInfo ;
			this.Date.Visible = showInfo ;
			this.Index.Visible = showInfo ;
		}

		private void GoBackToPhotoList( object data )
		{
			PageCollectionGizmo stack = this.PageStack ;

			if( stack != null )
			{
				stack.Pop() ;
			}
		}

		private void ChangeDelay( object data )
		{
			// data arrives as a boxed int from the delay options; the running timer is not reset
			// here, so the new value applies at the next Reset.
			delay = (int)data ;
			ZRegistry.Instance.SetInt( "MediaBrowser.Slideshow.Delay", delay ) ;
		}

		private void Shuffle( object data )
		{
			shuffle = !shuffle ;

			ZRegistry.Instance.SetBoolean( "MediaBrowser.Slideshow.Shuffle", shuffle ) ;

			// Turning shuffle off swaps back to the list the proxy wraps; the proxy itself is not
			// disposed here.
			if( shuffle == false )
			{
				ZDataListShuffleProxy shuffled = this.Model as ZDataListShuffleProxy ;

				if( shuffled != null )
				{
					this.Model = shuffled.Model ;
				}
			}
			else
			{
				this.Model = this.Model ;
			}
		}

		private void Repeat( object data )
		{
			repeat = !repeat ;
			ZRegistry.Instance.SetBoolean( "MediaBrowser.Slideshow.Repeat", repeat ) ;
		}
	}
}
