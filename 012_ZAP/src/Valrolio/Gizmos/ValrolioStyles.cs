/*
 * Holds the shared layout rectangles, images, colors, text styles, a sound, layer numbers, an
 * overlay transition and image caches as static readonly fields, built by the type initializer in
 * declaration order. Other gizmos read them directly: FullScreen sizes alerts and drawers, the
 * scroll fields style ValrolioScrollbarGizmo, and OverlayLayer and OverlayTransition place and
 * animate the overlay alerts. The nested Component is the startup hook. Its Init calls the private
 * Init, whose read of AlmostBlack makes sure every initializer here has run before the default
 * text style is installed. Shutdown releases nothing.
 */
using System;
using ZAP.AssetManager;
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.ImageCache;
using ZAP.Sounds;
using ZAP.Utils;

using Products.Gizmos;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Styles is a class that contains constants and defaults for various gizmos.
	/// </summary>
	public partial class ValrolioStyles
	{
		//
		// Constants
		//
		public static readonly ZRectangle FullScreen      = new ZRectangle(0, 0,  240, 320);
		/// <summary>
		/// The header starts at x 14 and is 226 wide, so its right edge meets the 240-wide screen
		/// edge; it is 15 tall.
		/// </summary>
		public static readonly ZRectangle HeaderBounds    = new ZRectangle(14, 0, 226, 15);
		/// <summary>
		/// The list begins at y 16, just below the header's bottom, and 3 plus 237 again reaches
		/// the right edge at 240.
		/// </summary>
		public static readonly ZRectangle ListBounds      = new ZRectangle(3, 16, 237, 260);
		/// <summary>
		/// A height of 7 * 23 = 161 is seven rows of ListItemHeight. ValrolioScrollbarGizmo takes
		/// these bounds in its constructor and paints its 4-wide background against the right edge
		/// of this 8-wide strip.
		/// </summary>
		public static readonly ZRectangle ScrollBounds    = new ZRectangle(7, 28, 8, 7*23);
		/// <summary>
		/// This matches the 23-pixel LineHeight that MessageAlert sets on its option list.
		/// </summary>
		public static readonly int ListItemHeight         = 23;

		//
		// Needed to load images in a style context
		//
		public static readonly ZImage ListHilite          = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio , FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		/// <summary>
		/// ScrollBackground and ScrollCar become the Background and Car of ValrolioScrollbarGizmo.
		/// Like every image here, each is loaded once as a raw image during type initialization and
		/// is shared by all readers.
		/// </summary>
		public static readonly ZImage ScrollBackground    = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		
		public static readonly ZImage ScrollCar           = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio , FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		/// <summary>
		/// Each field is cast to ZImage straight from LoadResource, so the cast must succeed while
		/// the type initializes.
		/// </summary>
		public static readonly ZImage TitleBar            = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio , FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		
		public static readonly ZImage StaticBackground    = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage LockIcon            = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);

		public static readonly ZImage CheckedIcon         = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio , FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage UncheckedIcon       = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio , FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);

		public static readonly ZImage TopPanel            = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage BottomPanel         = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);

		/// <summary>
		/// The battery, signal, volume and progress images below follow the same one-time load
		/// pattern.
		/// </summary>
		public static readonly ZImage BatteryCharging     = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage BatteryEmpty        = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage BatteryFull         = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage BatteryLow          = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage BatteryNotCharging  = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage SignalFull          = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio , FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage SignalEmpty         = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio , FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);

		public static readonly ZImage VolumeMax           = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage VolumeMin           = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);

		public static readonly ZImage ProgressFull        = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);
		public static readonly ZImage ProgressEmpty       = (ZImage) AssetCatalog.LoadResource(BuildSharedDirPath(FileStructure.pathForSkinsValrolio, FileStructure.ImageFileExtension, false), null, ZResource.ResourceType.IMAGE_RAW);

		//
		// Text style colors
		//
		private static readonly uint TitleColor    = 0xFFFB931C;
		/// <summary>
		/// Each color has 0xFF in its top byte, and the text styles below pass these values as
		/// their color argument.
		/// </summary>
		public static readonly uint DarkBlue       = 0xFF262F8F;
		public static readonly uint Gray           = 0xFF444240;
		public static readonly uint White          = 0xFFFFFFFF;
		public static readonly uint AlmostBlack    = 0xFF000000;
		public static readonly uint HintColor      = 0xFFE0E0E0;
		/// <summary>
		/// HintColor and MatchColor hold the same value, so the hint and match styles differ only
		/// in size, font and alignment.
		/// </summary>
		public static readonly uint MatchColor     = 0xFFE0E0E0;

		//
		// Text styles
		//
		public static readonly TextStyle Title               = new TextStyle(18, TitleColor, Font.BOLD_SYSTEM_FONT);
		public static readonly TextStyle ListItemTitle       = new TextStyle(18, AlmostBlack, Font.BOLD_SYSTEM_FONT);
		/// <summary>
		/// This is identical to ListItemTitle except that it adds centered alignment.
		/// </summary>
		public static readonly TextStyle ListItemTitleCentered      = new TextStyle(18, AlmostBlack, Font.BOLD_SYSTEM_FONT, ZAlign.Center);
		public static readonly TextStyle ListItemStatus      = new TextStyle(12, AlmostBlack);
		public static readonly TextStyle PageInstructions    = new TextStyle(14, Gray);
		public static readonly TextStyle HelpStyle           = new TextStyle(16, Gray);
		public static readonly TextStyle TermStyle           = new TextStyle(16, DarkBlue);
		public static readonly TextStyle MatchStyle          = new TextStyle(16, MatchColor);
		/// <summary>
		/// It has the same size and color as MatchStyle but passes the plain font and right
		/// alignment.
		/// </summary>
		public static readonly TextStyle MatchStyleEllipse   = new TextStyle(16, MatchColor, Font.PLAIN, ZAlign.Right);
		/// <summary>
		/// HintLeftStyle aligns right and centered, and HintRightStyle aligns left and centered.
		/// Both use size 12, HintColor and the plain font.
		/// </summary>
		public static readonly TextStyle HintLeftStyle       = new TextStyle(12, HintColor, Font.PLAIN, ZAlign.Right | ZAlign.Center);
		public static readonly TextStyle HintRightStyle      = new TextStyle(12, HintColor, Font.PLAIN, ZAlign.Left | ZAlign.Center);

		//
		// Sound loading
		//
		public static readonly ZSound   BonkSound           = new ZSound(FileStructure.pathForSkinsValrolio + FileStructure.DeviceFileSeparator + @"sound_en-US" + FileStructure.DeviceFileSeparator + @"alert_when_speech-done.wav");
		
		//
		// Layer constants (from bottom to top)
		//
		public static readonly int MultiScreenAlertLayer    = 4;
		public static readonly int AlertLayer               = 5;
		/// <summary>
		/// MessageSentArgs assigns OverlayLayer, 6, to its Layer, which places that overlay one
		/// above AlertLayer.
		/// </summary>
		public static readonly int OverlayLayer             = 6;
		public static readonly int DemoLayer                = 7;
		/// <summary>
		/// HoldLayer, at 8, is the highest layer listed.
		/// </summary>
		public static readonly int HoldLayer                = 8;

		//
		// Shared static transition
		//
		public static readonly ZTransition OverlayTransition	= new ZTransition(0, 30, ZMotion.EASE_IN | ZMotion.EASE_OUT);

		/// <summary>
		/// Touching this method forces the static fields of the class to initialize.
		/// </summary>
		private static void Init()
		{
			// The style of text gizmos built without one.
			TextStyle.SetDefault(new TextStyle(16, AlmostBlack));
		}

		/// <summary>
		/// The image caches we need cached and initialized at startup. Some are on the cheap end
		/// because they don't contain very many graphics (or many with a large scale like Album Art).
		/// </summary>
		public static readonly ZString sAlbumArt = FileStructure.pathForAlbumArtImage;
		/// <summary>
		/// The thumbnail cache name is a literal, while the other named caches take their paths
		/// from FileStructure.
		/// </summary>
		public static readonly ZString sThumbnails = @"thumbnails";
		public static readonly ZString sLogos = FileStructure.pathForLogoImage;
		public static readonly ZString sPhotos = FileStructure.pathForPhotoImage;
		public static readonly ZString sAvatars = FileStructure.pathForAvatarImage;
		public static readonly ZString sTransient = @"";

		/// <summary>
		/// Each cache is named by its path above; its budget is the product of its three figures, in KB.
		/// </summary>
		public static readonly ZImageCache AlbumArt = new ZImageCache(sAlbumArt, 20 * 116 * 20 * 1024);
		/// <summary>
		/// Worked budgets: AlbumArt gives 20*116*20 = 46,400, times 1024 = 47,513,600. Thumbnails
		/// and Logos each give 9,800 * 1024 = 10,035,200.
		/// </summary>
		public static readonly ZImageCache Thumbnails = new ZImageCache(sThumbnails, 20 * 49 * 10 * 1024);
		public static readonly ZImageCache Logos = new ZImageCache(sLogos, 20 * 49 * 10 * 1024);
		/// <summary>
		/// Photos gives 70,000 * 1024 = 71,680,000. Avatars gives 100,000 * 1024 = 102,400,000, the
		/// largest, and it still fits within int range.
		/// </summary>
		public static readonly ZImageCache Photos = new ZImageCache(sPhotos, 20 * 175 * 20 * 1024);
		public static readonly ZImageCache Avatars = new ZImageCache(sAvatars, 20 * 100 * 50 * 1024);
		/// <summary>
		/// The zero factor makes this size expression evaluate to 0. This is also the only cache
		/// built with the extra true argument.
		/// </summary>
		public static readonly ZImageCache Transient = new ZImageCache(sTransient, 10 * 0 * 1 * 1024, true);

		/// <summary>
		/// Inner class to ZAP.Core.ZComponent, set up to execute the above static constructor and initialize a few things.
		/// </summary>
		public class Component : ZComponent
        {
			/// <summary>
			/// Constructor.
			/// </summary>
            public Component()
            {
            }

            /// <summary>
            /// This single empty array is created once and reports that the component declares no
            /// dependencies.
            /// </summary>
            private static readonly Type[] dependencies = new Type[0];
			
			/// <summary>
			/// Return an array of class dependencies to Valrolio.Gizmos.ValrolioStyles.Component
			/// </summary>
            public override Type[] Dependencies
            {
                get
                {
                    // The same shared empty array is handed back on every call, so reading the
                    // property allocates nothing.
                    return dependencies;
                }
            }
			
			/// <summary>
			/// Initialize by running the above static constructor.
			/// </summary>
            public override void Init()
            {
                // The nested class is allowed to call the private Init. That call forces the type
                // initializer to run, which loads every image and creates every cache above before
                // the default text style is set, so it must run before any text gizmo is built
                // without a style.
                ValrolioStyles.Init();
            }
			
			/// <summary>
			/// Clean up (not in use at this point).
			/// </summary>
            public override void Shutdown()
            {
            }
        }	
	}
}
