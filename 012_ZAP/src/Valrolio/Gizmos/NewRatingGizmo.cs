using System;
using ZAP.Core;
using ZAP.Ratings;
using ZAP.Network;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using Products.Gizmos;
using Products.NowPlaying;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Rating control for the playing item: a slider of stars plus a cancel image that stands for
	/// "no rating" (-1).
	/// </summary>
	public class NewRatingGizmo : NowPlayingGizmo
	{
		private SliderGizmo slider;
		private ImageGizmo cancel;
		private ZString cancelSelectedName;
		private ZString cancelUnselectedName;
		private bool editable = false;
		private int number;
		private ZMetaData metaData = null;
		private ZRatingManager.RatingType ratingType = ZRatingManager.RatingType.Artist;
		private SetRatingDelegate ratingsDelegate;
		
		public NewRatingGizmo()
		{
			slider = new SliderGizmo();
			slider.AttachTo(this);
			cancel = new ImageGizmo();
			cancel.Visible = false;
			cancel.AttachTo(this);
			// Only metadata changes trigger SyncToState/UpdateToState for this gizmo.
			PlayerStateChangedFlags = ZMediaPlayerState.ChangedFlags.MediaMetaData;
			// Kept in a field so the same delegate instance can be removed in Disapparate.
			this.ratingsDelegate = new SetRatingDelegate( HandleSetRating );
		}
		private ZMetaData MetaData
		{
			get
			{
				return (this.metaData);
			}
			set
			{
				// Setting metadata immediately reloads the rating, which in turn sets Number and
				// visibility.
				this.metaData = value;

				// extract slider rating from client
				GetRating();
			}
		}
		public ZRatingManager.RatingType RatingType
		{
			get
			{
				return ratingType;
			}
			set
			{
				this.ratingType = value;

				// extract slider rating from client
				GetRating();
			}
		}
		public ZString TickName
		{
			set
			{
				slider.TickName = value;
			}
		}
		public ZImage TickImage
		{
			set
			{
				slider.TickImage = value;
			}
		}
		public ZString BelowName
		{
			set
			{
				slider.BelowName = value;
			}
		}
		public ZImage BelowImage
		{
			set
			{
				slider.BelowImage = value;
			}
		}
		public ZString AboveName
		{
			set
			{
				slider.AboveName = value;
			}
		}
		public ZImage AboveImage
		{
			set
			{
				slider.AboveImage = value;
			}
		}
		/// <summary>
		/// An empty name is stored as null, and layout is redone so the cancel image updates.
		/// </summary>
		public ZString CancelSelectedName
		{
			get
			{
				return (cancelSelectedName);
			}

			set
			{
				// don't allow an empty string, convert to null
				if (value.Equals(ZStrings.Empty))
				{
					value = null;
				}

				cancelSelectedName = value;
				Layout();
			}
		}
		public ZString CancelUnselectedName
		{
			get
			{
				return (cancelUnselectedName);
			}
			set
			{
				// don't allow an empty string, convert to null
				if (value.Equals(ZStrings.Empty))
				{
					value = null;
				}

				cancelUnselectedName = value;
				Layout();
			}
		}
		public long Number
		{
			get
			{
				return number;
			}
			set
			{
				SetNumber(value, ZAnimation.NONE);
			}
		}
		public long NumberMin
		{
			get
			{
				return slider.NumberMin;
			}
			set
			{
				slider.NumberMin = value;
			}
		}
		public long NumberMax
		{
			get
			{
				return slider.NumberMax;
			}
			set
			{
				slider.NumberMax = value;
			}
		}
		
		public override void SyncToState()
		{
			UpdateRating();
		}
		public override void UpdateToState()
		{
			UpdateRating();
		}
		/// <summary>
		/// Hides the gizmo when there is no current metadata; otherwise reloads the rating and lays
		/// out.
		/// </summary>
		private void UpdateRating()
		{
			ZMetaData data;
			// take over the current metadata, or hide when there is none
			if (GetMetaData( out data ) )
			{
				MetaData = data;
				Layout();
			}
			else
			{
				Visible = false;
			}
		}

		public override void Apparate()
		{
		    base.Apparate();

			// Subscription lasts only while apparated; Disapparate removes it so a hidden gizmo
			// does not react.
			ZRatingManager.OnSetRating += this.ratingsDelegate;
		}
		public override void Disapparate()
		{
			base.Disapparate();

			ZRatingManager.OnSetRating -= this.ratingsDelegate;
		}

		public override void Layout()
		{
			Layout(ZAnimation.NONE);
		}
		public virtual void Layout(ZAnimation anim)
		{
			// do nothing if not shown
			if (!Visible || !(Apparated))
			{
				return;
			}

			// reset cancel images in case it changed
			cancel.AssetName = (number != -1) ? cancelUnselectedName : cancelSelectedName;

			// draw correct combination of slider and cancel
			if (editable)
			{
				// draw slider across NumberMax identical chunks
				int sliderWidth = (int) ((long) this.Width * NumberMax / (NumberMax + 1));
				slider.Bounds = new ZRectangle(this.Width - sliderWidth, 0, sliderWidth, this.Height);
				
				// cancel takes the remaining space to the left of the slider
				cancel.Bounds = new ZRectangle(0, 0, this.Width - sliderWidth, this.Height);
				slider.Visible = true;
				cancel.Visible = true;
			}
			else
			{
				// slider takes up whole width of gizmo
				slider.Bounds = new ZRectangle(0, 0, Width, Height);

				// cancel takes place of first star in slider
				cancel.Bounds = new ZRectangle(0, 0, Width / (int)NumberMax, Height);

				// decide over some rating
				if (number != -1)
				{
					slider.Visible = true;
					cancel.Visible = false;
				}
				else
				{
					slider.Visible = false;
					cancel.Visible = true;
				}
			}
		}

		// handle the change event
		public void HandleSetRating( ZMetaData metaData, ZMediaObject mediaObject, int trackRating, int artistRating, int albumRating )
		{
			// figure out if the item's metadata matches this overlay's metadata
			if ( metaData == null || ( MetaData == null ) )
			{
				return;
			}
			if ( ( metaData.Title == null ) || ( MetaData.Title == null ) )
			{
				return;
			}
			if ( !metaData.Title.Equals( MetaData.Title ) )
			{
				return;
			}
			if ( ( metaData.Artist == null ) || ( MetaData.Artist == null ) )
			{
				return;
			}
			if ( !metaData.Artist.Equals( MetaData.Artist ) )
			{
				return;
			}

			// what value should be set?
			int newRating = SelectRating( trackRating, artistRating, albumRating );

			// reject no-change notifications
			if ( newRating == ZRatingManager.kUnsetRatingValue )
			{
				return;
			}

			Number = ZRatingConverter.InternalToUI( newRating );
		}
		/// <summary>
		/// Picks the rating for the configured type; any other type yields ZRatingManager.kUnsetRatingValue.
		/// </summary>
		private int SelectRating( int trackRating, int artistRating, int albumRating)
		{
			int value = ZRatingManager.kUnsetRatingValue;
			switch (this.ratingType )
			{
				case ZRatingManager.RatingType.Track:
					value = trackRating;
					break;

				case ZRatingManager.RatingType.Artist:
					value = artistRating;
					break;

				case ZRatingManager.RatingType.Album:
					value = albumRating;
					break;

				default:
					break;
			}
			return ( value );
		}

		// ask the rating manager what the rating is
		private void GetRating()
		{
			bool getSucceeded = false;

			// try to get track rating
			if (this.metaData != null)
			{
				if (this.metaData.Title != null)
				{
					// A ZRatingManagerException is swallowed and the rating falls back to 0.
					try
					{
						Number =  ZRatingManager.Instance.GetRating(this.metaData, this.ratingType);
						getSucceeded = true;
					}
					catch (ZRatingManagerException)
					{
					}

					if (getSucceeded == false)
					{
						Number =0;
					}
				}
			}
		}

		/// <summary>
		/// Number is narrowed to int; values outside int range wrap.
		/// </summary>
		public void SetNumber(long value, ZAnimation anim)
		{
			this.number = (int)value;
			slider.SetNumber(value, anim);
			// hide the gizmo only when the rating is 0
			this.Visible = !(number == 0);
			Layout();
		}
        /// <summary>
        /// Cycles 0 → -1 (only when cancel is shown left of the slider) → NumberMin+1 → … →
        /// NumberMax → 0, and returns the new value.
        /// </summary>
        public long AdvanceNumber()
		{
			// no rating to very first rating
			if((this.Number == 0) && (cancel.Visible) && (cancel.Left < slider.Left))
			{
				// go to very first rating now
				this.Number = -1;
			}
			// from very first rating up to lowest settable rating
			else if (this.Number <= slider.NumberMin)
			{
				this.Number = (int)slider.NumberMin + 1;
			}
			// from lowest rating to next higher rating
			else if (this.Number < slider.NumberMax)
			{
				this.Number += 1;
			}
			// from max rating (5 star) to 0
			else
			{
				// back to 0
				this.Number = 0;
			}
			return(number);
		}
	}
}
