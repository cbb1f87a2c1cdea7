using System ;
using System.Drawing ;

using ZAP.Core ;
using ZAP.Utils ;
using ZAP.MediaUtils ;
using ZAP.Graphics ;
using ZAP.Gizmos ;
using ZAP.MediaConductor ;

using Valrolio.MediaConductor ;
using Valrolio.Toolbox ;

using MediaBrowser.PELVAVEL ;

using Valrolio.Gizmos ;

namespace MediaBrowser
{
	/// <summary>
	/// Video list page. Select plays the focused video either alone or as a repeating playlist,
	/// depending on a registry setting, and the drawer offers deletion.
	/// </summary>
	public class MediaBrowserVideosPageGizmo : MediaBrowserPageGizmo, IDrawerProvider
	{
		public MediaBrowserVideosPageGizmo() : base()
		{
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
					case ZButton.Select:
						// Select with an empty list is still consumed, so the base handler never
						// sees it. The press asks for its release, which plays.
						if( buttonEvent.State == ZButtonState.Pressed )
						{
							this.RequestButtonDetails( buttonEvent, 0, 0 ) ;
						}
						if( buttonEvent.State == ZButtonState.Released && ( this.List.Current != null ) )
						{
							this.HandleSelect( this.List, this.List.Current ) ;
						}

						return true ;
				}
			}

			return base.HandleUIEvent( evt );
		}

		protected override void HandleSelect( BaseDataListGizmo list, IZDataItem item )
		{
			bool playlist = ZRegistry.Instance.GetBoolean( "MediaBrowser.Videos.Playlist", false ) ;
			
			if( !playlist )
			{
				ZMediaObject media = item as ZMediaObject ;

				if( media != null )
				{
					ValrolioMediaConductorOptions options = new ValrolioMediaConductorOptions( ValrolioMediaConductorOptions.VideoSkin ) ;
					options.AllowShuffling = false ;
					options.AllowRepeating = false ;

					ValrolioMediaConductor.ValrolioInstance.PlayMedia( media, 0, options ) ;
				}
			}
			else
			{
				// The iterator starts at the focused index, so playback begins with the selected
				// video and continues through the list.
				ZMediaListIterator mlit = ZMediaList.IteratorFor( this.List.Model, this.List.Index ) ;

				if( mlit != null )
				{
					ValrolioMediaConductorOptions options = new ValrolioMediaConductorOptions( ValrolioMediaConductorOptions.VideoSkin ) ;
					options.AllowShuffling = true ;
					options.AllowRepeating = true ;
					
					// turn on repeat
					ZMediaConductorModel.Instance.RepeatMedia = true ;
					ValrolioMediaConductor.ValrolioInstance.PlayMedia( mlit, options ) ;
				}
			}
		}

		public static ZString GetMovieSizeInMb( ZMediaObject obj )
		{
			// this should turn the size in bytes
			// into a string rep of the size in megs
			// e.g. 68551875 bytes would be 65.37 megs or '65.37 MB'
			return ZI18N.FormatZFixed( "%.2f", new ZFixed( (int)( obj.Size / 1024 ), 1024 ) ) ;
		}

		public static ZString GetMovieDuration( ZMediaObject obj )
		{
			// duration is in milliseconds, convert it to seconds
			long secs = obj.Duration / 1000 ;

			// 125 s formats as 2 min 5 s, 120 s as 2 min, and 59 s as seconds only. Sub-second
			// remainders are truncated.
			if( secs >= 60 )
			{
				if( secs % 60 > 0 )
				{
					return ZI18N.FormatPosition( MediaBrowserStrings.MinsAndSecs, new ZString( (int)( secs / 60 ) ), new ZString( (int)( secs % 60 ) ) ) ;
				}
				else
				{
					return ZI18N.FormatPosition( MediaBrowserStrings.Mins, new ZString( (int)( secs / 60 ) ) ) ;
				}
			}
			else
			{
				return ZI18N.FormatPosition( MediaBrowserStrings.Secs, new ZString( (int)secs ) ) ;
			}
		}
		
		public DrawerAlertArgs GetDrawerAlertArgs( int i )
		{
			ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs( i ) ;

			if( ShouldShowDrawerTab( i ) )
			{
				// add the remove video option
				args.FirstDrawerOption.AddOption( new DrawerOption( MediaBrowserStrings.RemoveVideo, new DrawerOption.ActionDelegate( RemoveVideo ), this.List.Current ) ) ;

				args.OnResponse += new ZAlertArgs.ResponseDelegate( HandleDrawerResponse ) ;
			}
			
			return args ;
		}

		public bool ShouldShowDrawerTab( int i )
		{
			if( i == 0 && this.List.Current != null )
			{
				return true ;
			}

			return false ;
		}

		private void HandleDrawerResponse( ZAlertArgs args, ZAlertResult result )
		{ 
		}

		private void RemoveVideo( object data  )
		{
			ZMediaObject media = data as ZMediaObject ;

			if( media != null )
			{
				media.Delete() ;
			}
		}
	}
}
