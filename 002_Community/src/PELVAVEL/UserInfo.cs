/*
 * Shows the current user's name, title, artist and avatar as a header block. The constructor lays
 * out a 43×43 background and avatar at the left, with three text lines to the right of them.
 * HandleModelUpdate copies these fields from a UserInfoItem model. The model is supplied by the
 * pages' PageUserInfo subclasses, which create it in Apparate.
 */
#region Using Directives


using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

using ZAP.Community;

using Valrolio.Gizmos;
using Valrolio.Toolbox;

#endregion

namespace Community.PELVAVEL
{
	internal class UserInfo : DataItemGizmo
	{
		/// <summary>
		/// Constructs a <see cref="UserInfo"/> instance.
		/// </summary>
		internal UserInfo()
		{
			#region Children

			ImageGizmo background = new ImageGizmo();
			userNameText = new TextGizmo();
			titleText = new TextGizmo();
			artistText = new TextGizmo();
			avatarImage = new ImageCacheGizmo();

			#endregion

			#region Layout

			background.Bounds = new ZRectangle( 0, 0, 43, 43 );
			background.AssetName = "browse/miscbg.png";
			// The text column starts at x 40, 3 pixels inside the 43-wide avatar. Name is at y
			// 0–24, title at y 24–38 and artist at y 32–46.
			userNameText.Bounds = new ZRectangle( 40, 0, 158, 24 );
			userNameText.Size = 16;
			userNameText.Align = ZAlign.Left | ZAlign.Bottom;
			titleText.Bounds = new ZRectangle( 40, 24, 158, 14 );
			titleText.Size = 12;
			titleText.Align = ZAlign.Left | ZAlign.Center | ZAlign.Bottom;
			artistText.Bounds = new ZRectangle( 40, 32, 158, 14 );
			artistText.Size = 12;
			artistText.Align = ZAlign.Left | ZAlign.Center | ZAlign.Bottom;

			avatarImage.Bounds = new ZRectangle( 0, 0, 43, 43 );
			avatarImage.Align = ZAlign.Top;
			// music.png is the avatar's asset until a URL is set in HandleModelUpdate.
			avatarImage.AssetName = "music.png";
			avatarImage.Cache = ValrolioStyles.Avatars;

			#endregion

			background.AttachTo( this );
			userNameText.AttachTo( this );
			titleText.AttachTo( this );
			artistText.AttachTo( this );
			// The avatar is attached after the background, which shares its 43×43 rectangle.
			avatarImage.AttachTo( this );
		}

		#region Fields

		private readonly TextGizmo userNameText;
		private readonly TextGizmo titleText;
		private readonly TextGizmo artistText;
		private readonly ImageCacheGizmo avatarImage;

		#endregion

		#region Handlers


		public override void HandleModelUpdate()
		{
			// The model must be a UserInfoItem; any other type throws InvalidCastException, and a
			// null model makes the next line throw.
			UserInfoItem item = (UserInfoItem)model;
			userNameText.Text = item.UserName;
			titleText.Text = item.Title;
			artistText.Text = item.Artist;
			avatarImage.URL = item.ImageURL;
		}

		#endregion
	}
}
