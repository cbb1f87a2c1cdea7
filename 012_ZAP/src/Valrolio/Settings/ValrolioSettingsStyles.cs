/*
 * Collects the images, rectangles and text styles shared by the settings menus as static readonly
 * fields, grouped by menu. Each image is built from an asset path when the class initializes, and
 * several entries reuse an earlier field instead of naming a file. The layout and style fields at
 * the end derive from one another and from ValrolioStyles.PageInstructions. C# evaluates these
 * initializers top to bottom, so every source field must stay above the fields that read it. A
 * nested Component ties the class into the ZComponent lifecycle.
 */
namespace Valrolio.Settings
{
    using System;
    using System.Collections.Generic;

    using ZAP.Gizmos;
    using ZAP.Core;
    using ZAP.Graphics;
    using Valrolio.Gizmos;

    public class ValrolioSettingsStyles
    {
        #region DEBUG MENU GRAPHIC     
        /// <summary>
        /// DebugListIcon, DeviceIcon and ListIcon are read later by LanguageIcon,
        /// SoftwareVersionIcon, DemoModeIcon and PreferredNetworksIcon, so they must stay declared
        /// ahead of those fields.
        /// </summary>
        public static readonly ZImage DebugIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Debug/DebugIcon.png");
        public static readonly ZImage DebugListIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Debug/DebugList.png");
        public static readonly ZImage DeviceIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/Device.png");
        public static readonly ZImage ListIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/List.png");
        #endregion

        #region SPEAKER MENU GRAPHICS
        public static readonly ZImage AudioIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Audio.png");
        public static readonly ZImage EqBassIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Equalizer/Bass.png");
        public static readonly ZImage EqClassicalIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Equalizer/Classical.png");
        public static readonly ZImage EqJazzIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Equalizer/Jazz.png");
        public static readonly ZImage EqNormalIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Equalizer/Normal.png");
        public static readonly ZImage EqPopIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Equalizer/Pop.png");
        public static readonly ZImage EqRockIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Equalizer/Rock.png");
        public static readonly ZImage EqTrebleIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/Equalizer/Treble.png");
        public static readonly ZImage SoundEffectsIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Audio/SoundEffects.png");
        /// <summary>
        /// Takes AudioIcon's value instead of loading a file, which relies on AudioIcon being
        /// initialized above it.
        /// </summary>
        public static readonly ZImage SpeakerIcon = AudioIcon;
        #endregion

        #region DISPLAY MENU GRAPHICS
        public static readonly ZImage DisplayIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Display/Display.png");
        public static readonly ZImage BacklightTimerIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Display/BacklightTimer.png");
        public static readonly ZImage BrightnessIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Display/Brightness.png");
        /// <summary>
        /// Reuses the debug list image from the first region. Placed above DebugListIcon, it would
        /// read a field not yet set.
        /// </summary>
        public static readonly ZImage LanguageIcon = DebugListIcon;
        #endregion

        #region FRIENDS MENU GRAPHICS
        public static readonly ZImage FriendsIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Friends/Friends.png");
        public static readonly ZImage YMsgAutoSignInIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Friends/AutoSignIn.png");
        public static readonly ZImage YMsgVisibilityIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Friends/Visibility.png");
        #endregion

        #region INFO MENU GRAPHICS
        public static readonly ZImage InfoIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/Info.png");
        public static readonly ZImage DeviceFeatures = InfoIcon;
        public static readonly ZImage MemoryIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/Memory.png");
        public static readonly ZImage MicroSdIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/MicroSd.png");
        /// <summary>
        /// Shares DeviceIcon's image, as DemoModeIcon does further down.
        /// </summary>
        public static readonly ZImage SoftwareVersionIcon = DeviceIcon;
        public static readonly ZImage OblavanServiceIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/OblavanIcon.png");
        #endregion

        #region LEGAL MENU GRAPHICS
        public static readonly ZImage CopyrightsIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/Copyright.png");
        public static readonly ZImage SelleTorIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/Legal/SelleTorIcon.png");
        public static readonly ZImage YahooIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/Legal/YahooIcon.png");
        public static readonly ZImage OblavanIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Info/Legal/OblavanIcon.png");
        #endregion

        #region INFO MENUS GRAPHICS
        public static readonly ZImage DemoModeIcon = DeviceIcon;
        #endregion

        #region MUSIC MIXES GRAPHICS
        public static readonly ZImage MusicMixesIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/MusicMixes/MusicMixes.png");
        public static readonly ZImage AutoDeleteIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/MusicMixes/AutoDeleteOn.png");
        /// <summary>
        /// Borrows MemoryIcon from the info group rather than having its own asset.
        /// </summary>
        public static readonly ZImage MixesRecommendationsIcon = MemoryIcon;
        public static readonly ZImage RepeatIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/MusicMixes/RepeatOn.png");        
        public static readonly ZImage ShuffleIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/MusicMixes/ShuffleOn.png");
        #endregion

        #region WIFI MENU GRAPHICS
        public static readonly ZImage WifiIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Wifi/WifiOn.png");
        public static readonly ZImage WifiLockedIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Wifi/WifiLocked.png");
        /// <summary>
        /// WifiOffersIcon and WifiStatusIcon both take WifiIcon's value.
        /// </summary>
        public static readonly ZImage WifiOffersIcon = WifiIcon;
        public static readonly ZImage WifiStatusIcon = WifiIcon;
        public static readonly ZImage FlightModeIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/Wifi/FlightMode.png");
        public static readonly ZImage PreferredNetworksIcon = ListIcon;
        #endregion

        #region RESET & ERASE MENU GRAPHICS
        public static readonly ZImage ResetEraseIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/ResetErase/Reset.png");
        public static readonly ZImage ResetSettingsIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/ResetErase/ResetSettings.png");
        public static readonly ZImage EraseMediaIcon = new ZImage("asset:/Valrolio.Gizmos/Settings/ResetErase/Erase.png");
        /// <summary>
        /// Shares EraseMediaIcon's image instead of loading its own.
        /// </summary>
        public static readonly ZImage FactoryResetIcon = EraseMediaIcon;
        #endregion

        #region OTHER GRAPHICS AND COMMON SETTINGS
        /// <summary>
        /// ShortItemListBounds below uses this line height twice, in its second argument and as its
        /// last one, so a change here shifts both.
        /// </summary>
        public static readonly int ShortItemListLineHeight = 28;
        /// <summary>
        /// With the current height, the second argument works out to 320 - 28 - 22 = 270. Each unit
        /// added to ShortItemListLineHeight lowers that value by one.
        /// </summary>
        public static readonly ZRectangle ShortItemListBounds = ZRectangle.Make(0, 320 - ShortItemListLineHeight - 22, 240, ShortItemListLineHeight);
        public static readonly ZImage ShortItemListSelectionImage = new ZImage("asset:/System/Hilite/Hilite_28.png");
        /// <summary>
        /// The second and last arguments sum to 28 + 264 = 292, and DetailBounds repeats the same
        /// 28 and 264.
        /// </summary>
        public static readonly ZRectangle ListIndentBounds = ZRectangle.Make(0, 28, 240, 264);
        public static readonly ZRectangle ChoiceItemBounds = ZRectangle.Make(10, 0, 220, 36);
        /// <summary>
        /// Starts from ValrolioStyles.PageInstructions with size 13 and left plus center alignment.
        /// NavItemStyle and NavStatusStyle are built from this field, so it must be declared before
        /// them.
        /// </summary>
        public static readonly ZAP.Gizmos.TextStyle ChoiceItemStyle = ValrolioStyles.PageInstructions.SetSize(13).SetAlign(ZAP.Graphics.ZAlign.Left | ZAP.Graphics.ZAlign.Center);
        public static readonly ZRectangle NavItemBounds = ZRectangle.Make(6, 0, 228, 36);
        /// <summary>
        /// The first and third arguments add to 180 + 54 = 234, the same as NavItemBounds' 6 + 228.
        /// </summary>
        public static readonly ZRectangle NavStatusBounds = ZRectangle.Make(180, 0, 54, 36);
        public static readonly ZAP.Gizmos.TextStyle NavItemStyle = ChoiceItemStyle.SetSize(14);
        /// <summary>
        /// Builds on NavItemStyle and changes only the alignment, to center plus right.
        /// </summary>
        public static readonly ZAP.Gizmos.TextStyle NavStatusStyle = NavItemStyle.SetAlign(ZAlign.Center | ZAlign.Right);
        public static readonly ZRectangle DetailBounds = ZRectangle.Make(6, 28, 228, 264);
        /// <summary>
        /// The second and last arguments sum to 180 + 102 = 282, within DetailBounds' 28 + 264 =
        /// 292.
        /// </summary>
        public static readonly ZRectangle DetailLowerBounds = ZRectangle.Make(6, 180, 228, 102);
        public static readonly ZAP.Gizmos.TextStyle DetailStyle = ValrolioStyles.PageInstructions;
        /// <summary>
        /// Uses the same base style as DetailStyle, set to size 11.
        /// </summary>
        public static readonly ZAP.Gizmos.TextStyle DetailLowerStyle = ValrolioStyles.PageInstructions.SetSize(11);
        #endregion

        /// <summary>
        /// Registers the class as a ZComponent that declares no dependencies and does no work when
        /// started or stopped.
        /// </summary>
        public class Component : ZComponent
        {
            /// <summary>
            /// Every Dependencies call returns this one empty array, so no array is allocated per
            /// call.
            /// </summary>
            private static readonly Type[] dependencies = new Type[] { };

            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            /// <summary>
            /// Nothing to set up, because the outer class's static initializers fill the style
            /// fields on their own first access.
            /// </summary>
            public override void Init()
            {
            }

            /// <summary>
            /// Nothing to release, since the static fields keep their values once set.
            /// </summary>
            public override void Shutdown()
            {
            }
        }
    }
}
