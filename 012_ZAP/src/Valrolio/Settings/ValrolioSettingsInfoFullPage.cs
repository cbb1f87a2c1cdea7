using Valrolio.Gizmos;
using Products.Settings;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
namespace Valrolio.Settings
{
	/// <summary>Full-screen page showing setting info for each key-value pair.</summary>
	public class ValrolioSettingsInfoFullPage : ValrolioSettingsPageGizmo
	{
		/// <summary>Data.Settings.Switcher layer.</summary>
		public readonly SettingsSwitchingGizmo_0 theSwitcher;
		
		/// <summary>Constructor</summary>
		public ValrolioSettingsInfoFullPage()
		{
			// The switcher's constructor builds both bodies at once, so its DefaultGizmo already
			// holds a list and a detail text when the next lines read them.
			this.theSwitcher = new SettingsSwitchingGizmo_0();
			base.Title2 = this.PageTitle;
			base.Switcher = this.theSwitcher;
			// Reads the base Switcher property set just above, so this assignment must come after
			// it or DefaultGizmo would be read through null. Only the default body's list is
			// handed to the page, because the alt body has none.
			base.List = this.Switcher.DefaultGizmo.List;
			// The page starts with the list layout's lower detail text. SelectAlt or SelectDefault
			// on the switcher can later repoint Page.Detail to the other body's text.
			base.Detail = this.Switcher.DefaultGizmo.Detail;
			// Attached last, after every base reference is wired, so the page's children are
			// complete by the time the switcher joins it.
			this.theSwitcher.AttachTo(this);
		}
		
		/// <summary>Switches between the list layout and the detail layout.</summary>
		public sealed class SettingsSwitchingGizmo_0 : SettingsSwitchingGizmo
		{
			/// <summary>Data.Settings.Vertical layer.</summary>
			public readonly SettingsBodyGizmo_1 theDefaultGizmo;
			
			/// <summary>Data.Settings.Detail layer.</summary>
			public readonly SettingsBodyGizmo_2 theAltGizmo;
			
			/// <summary>Constructor</summary>
			public SettingsSwitchingGizmo_0()
			{
				// Two bodies: the default (index 0 in SelectDefault) shows a list with a short
				// detail text under it, and the alt (index 1 in SelectAlt) shows only a centred
				// detail text.
				this.theDefaultGizmo = new SettingsBodyGizmo_1();
				this.theAltGizmo = new SettingsBodyGizmo_2();
				this.Bounds = ValrolioStyles.FullScreen;
				// These base fields are what SelectDefault and SelectAlt read, so they must be set
				// before either is called.
				base.DefaultGizmo = this.theDefaultGizmo;
				base.AltGizmo = this.theAltGizmo;
				this.theDefaultGizmo.AttachTo(this);
				this.theAltGizmo.AttachTo(this);
			}
		}
		
		/// <summary>Vertical list layout body.</summary>
		public sealed class SettingsBodyGizmo_1 : SettingsBodyGizmo
		{
			/// <summary>Data.List.DataListGizmo layer.</summary>
			public readonly DataListGizmo theList;
			
			/// <summary>Data.Settings.Detail layer.</summary>
			public readonly TextGizmo theDetail;
			
			/// <summary>Constructor</summary>
			public SettingsBodyGizmo_1()
			{
				// The list builds its rows through OnCreateItem, and the handler is registered
				// before the list is attached so that every row goes through CreateItemHandler_0.
				this.theList = new DataListGizmo();
				this.theList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(this.CreateItemHandler_0);
				this.theDetail = new TextGizmo();
				this.Bounds = ValrolioStyles.FullScreen;
				base.List = this.theList;
				base.Detail = this.theDetail;
				// The list sits in an indented area, leaving room for the detail text placed below
				// it with DetailLowerBounds.
				this.theList.Bounds = ValrolioSettingsStyles.ListIndentBounds;
				this.theList.LineHeight = 20;
				// Set to null so the list is given no image for its selected row.
				this.theList.SelectionImage = null;
				this.theDetail.Bounds = ValrolioSettingsStyles.DetailLowerBounds;
				this.theDetail.Style = ValrolioSettingsStyles.DetailLowerStyle;
				this.theList.AttachTo(this);
				this.theDetail.AttachTo(this);
			}
			/// <summary>
			/// Picks a row gizmo by the item's runtime type. The tests run in order and the first
			/// match wins, so if these types share a base class the order decides which row is
			/// used. For example, a SettingsInfoType2 item gets DataItemGizmo_5, a 12-point label
			/// with a right-aligned value, and a SettingsInfoType1 item gets the DataItemGizmo_6
			/// divider. Any other item falls through to DataItemGizmo_7, which casts its model to
			/// SettingsInfo.
			/// </summary>
			private DataItemGizmo CreateItemHandler_0(IZDataItem item)
			{
				if (item is SettingsInfoType4) {
					return new DataItemGizmo_3();
				}
				if (item is SettingsInfoType3) {
					return new DataItemGizmo_4();
				}
				if (item is SettingsInfoType2) {
					return new DataItemGizmo_5();
				}
				if (item is SettingsInfoType1) {
					return new DataItemGizmo_6();
				}
				return new DataItemGizmo_7();
			}
		}
		
		/// <summary>Detail layout body.</summary>
		public sealed class SettingsBodyGizmo_2 : SettingsBodyGizmo
		{
			
			/// <summary>
			/// Data.Settings.Detail
			/// </summary>
			public readonly TextGizmo theDetail;
			
			/// <summary>Constructor</summary>
			public SettingsBodyGizmo_2()
			{
				// This body has no list, so its inherited List stays null. The page takes its List
				// only from the default body.
				this.theDetail = new TextGizmo();
				this.Bounds = ValrolioStyles.FullScreen;
				base.Detail = this.theDetail;
				this.theDetail.Bounds = ValrolioSettingsStyles.DetailBounds;
				// The detail text is centred and wrapped to fill the larger DetailBounds, while
				// the list body uses the lower style for its detail.
				this.theDetail.Style = ValrolioSettingsStyles.DetailStyle.SetAlign(ZAlign.Center | ZAlign.Wrap);
				this.theDetail.AttachTo(this);
			}
		}
		
		/// <summary>
		/// Data.Item.*
		/// </summary>
		public sealed class DataItemGizmo_3 : DataItemGizmo
		{
			/// <summary>
			/// Label and value text of the largest row style. Both are created once here and
			/// refilled on each model update.
			/// </summary>
			private readonly TextGizmo _g10;
			private readonly TextGizmo _g11;
			public DataItemGizmo_3()
			{
				this._g10 = new TextGizmo();
				this._g11 = new TextGizmo();
				// Taking ZRectangle arguments as x, y, width, height, the label covers 0–400 and
				// the value covers 385–740, so the two overlap by 15 pixels. The value is
				// right-aligned and ends at 740.
				this._g10.Bounds = _z12;
				this._g11.Bounds = _z13;
				this._g10.AttachTo(this);
				this._g11.AttachTo(this);
			}
			/// <summary>
			/// The cast assumes the list only hands this gizmo SettingsInfoType4 items, which
			/// CreateItemHandler_0 ensures when it creates the row. Style is set again on every
			/// update along with the text, at size 15.
			/// </summary>
			public override void HandleModelUpdate()
			{
				SettingsInfoType4 theItem = (SettingsInfoType4)this.model;
				this._g10.Text = theItem.Label;
				this._g10.Style = ValrolioStyles.PageInstructions.SetSize(15);
				this._g11.Text = theItem.Value;
				this._g11.Style = ValrolioStyles.PageInstructions.SetSize(15).SetAlign(ZAlign.Right);
			}
		}
		/// <summary>
		/// Rectangles shared by all row classes as static readonly instances. _z12 is the common
		/// label area. _z13 and _z16 are the same value area, with _z16 one pixel lower. _z20 is
		/// the small divider block. _z23 and _z24 are the label and value areas of the fallback
		/// row, with the label starting 18 pixels in.
		/// </summary>
		private static readonly ZRectangle _z12 = new ZRectangle(0, 0, 400, 29);
		private static readonly ZRectangle _z13 = new ZRectangle(385, 0, 355, 29);
		/// <summary>
		/// Used by the 14- and 12-point rows. The one-pixel drop from _z13 is the only difference
		/// from the 15-point row's value area.
		/// </summary>
		private static readonly ZRectangle _z16 = new ZRectangle(385, 1, 355, 29);
		private static readonly ZRectangle _z20 = new ZRectangle(3, 2, 14, 26);
		private static readonly ZRectangle _z23 = new ZRectangle(18, 0, 330, 29);
		/// <summary>
		/// Starts at 340 and is 400 wide, so it reaches 740 like the other value areas but overlaps
		/// the 18–348 label by 8 pixels.
		/// </summary>
		private static readonly ZRectangle _z24 = new ZRectangle(340, 0, 400, 29);
		
		/// <summary>
		/// Data.Item.*
		/// </summary>
		public sealed class DataItemGizmo_4 : DataItemGizmo
		{
			/// <summary>
			/// Same layout as DataItemGizmo_3 except that the value uses _z16 and the text is 14
			/// point.
			/// </summary>
			private readonly TextGizmo _g14;
			private readonly TextGizmo _g15;
			public DataItemGizmo_4()
			{
				this._g14 = new TextGizmo();
				this._g15 = new TextGizmo();
				this._g14.Bounds = _z12;
				this._g15.Bounds = _z16;
				this._g14.AttachTo(this);
				this._g15.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
				// The cast relies on CreateItemHandler_0 pairing SettingsInfoType3 items with this
				// gizmo.
				SettingsInfoType3 theItem = (SettingsInfoType3)this.model;
				this._g14.Text = theItem.Label;
				this._g14.Style = ValrolioStyles.PageInstructions.SetSize(14);
				this._g15.Text = theItem.Value;
				this._g15.Style = ValrolioStyles.PageInstructions.SetSize(14).SetAlign(ZAlign.Right);
			}
		}
		
		/// <summary>
		/// Data.Item.*
		/// </summary>
		public sealed class DataItemGizmo_5 : DataItemGizmo
		{
			/// <summary>
			/// Same label and value pair again, at 12 point.
			/// </summary>
			private readonly TextGizmo _g17;
			private readonly TextGizmo _g18;
			public DataItemGizmo_5()
			{
				this._g17 = new TextGizmo();
				this._g18 = new TextGizmo();
				this._g17.Bounds = _z12;
				this._g18.Bounds = _z16;
				this._g17.AttachTo(this);
				this._g18.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
				// The cast relies on CreateItemHandler_0 pairing SettingsInfoType2 items with this
				// gizmo.
				SettingsInfoType2 theItem = (SettingsInfoType2)this.model;
				this._g17.Text = theItem.Label;
				this._g17.Style = ValrolioStyles.PageInstructions.SetSize(12);
				this._g18.Text = theItem.Value;
				this._g18.Style = ValrolioStyles.PageInstructions.SetSize(12).SetAlign(ZAlign.Right);
			}
		}
		
		/// <summary>
		/// Data.Item.*
		/// </summary>
		public sealed class DataItemGizmo_6 : DataItemGizmo
		{
			/// <summary>
			/// Divider line item.
			/// </summary>
			public DataItemGizmo_6()
			{
				// A single white block in _z20 and no text. The ColorGizmo is kept only as a
				// child, because nothing in the row changes after construction.
				ColorGizmo g19 = new ColorGizmo();
				g19.Color = ((uint)(ZColors.White));
				g19.Bounds = _z20;
				g19.AttachTo(this);
			}
			/// <summary>
			/// Left empty because the divider shows no data from its item.
			/// </summary>
			public override void HandleModelUpdate()
			{
			}
		}
		
		/// <summary>
		/// Data.Item.*
		/// </summary>
		public sealed class DataItemGizmo_7 : DataItemGizmo
		{
			/// <summary>
			/// Fallback row used for every item type not matched earlier in CreateItemHandler_0.
			/// </summary>
			private readonly TextGizmo _g21;
			private readonly TextGizmo _g22;
			public DataItemGizmo_7()
			{
				this._g21 = new TextGizmo();
				this._g22 = new TextGizmo();
				this._g21.Bounds = _z23;
				this._g22.Bounds = _z24;
				this._g21.AttachTo(this);
				this._g22.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
				// Cast to the base SettingsInfo type, so this row needs only Label and Value from
				// its item.
				SettingsInfo theItem = (SettingsInfo)this.model;
				this._g21.Text = theItem.Label;
				this._g21.Style = ValrolioStyles.PageInstructions.SetSize(10);
				this._g22.Text = theItem.Value;
				// Unlike the other rows, the value keeps the default alignment instead of being
				// right-aligned, and both texts are 10 point.
				this._g22.Style = ValrolioStyles.PageInstructions.SetSize(10);
			}
		}
	}
}
namespace Products.Settings
{
	using ZAP.Core;
	using ZAP.Gizmos;
	using ZAP.Graphics;
	
	/// <summary>
	/// Data.Settings.Switcher layer.
	/// </summary>
	public class SettingsSwitchingGizmo : SwitchingGizmo
	{
		
		/// <summary>
		/// Owning host page.
		/// </summary>
		public ISettingsPage Page;
		
		/// <summary>
		/// Default layout.
		/// </summary>
		public SettingsBodyGizmo DefaultGizmo;
		
		/// <summary>
		/// Alternate layout.
		/// </summary>
		public SettingsBodyGizmo AltGizmo;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public SettingsSwitchingGizmo()
		{
			// The constructor only sets CrossFade. Page, DefaultGizmo and AltGizmo start null and
			// must be assigned before SelectDefault or SelectAlt, which read all three.
			this.CrossFade = false;
		}
		
		/// <summary>
		/// Selects the default.
		/// </summary>
		public void SelectDefault()
		{
			// Repoints the page's detail to the default body's text before setting Selected, so
			// the page and the visible body agree. Index 0 pairs with DefaultGizmo.
			this.Page.Detail = this.DefaultGizmo.Detail;
			this.Selected = 0;
		}
		
		/// <summary>
		/// Selects the alt.
		/// </summary>
		public void SelectAlt()
		{
			// Same as SelectDefault but for the alternate body, index 1.
			this.Page.Detail = this.AltGizmo.Detail;
			this.Selected = 1;
		}
	}
	
	/// <summary>
	/// Data.Settings.Body layer.
	/// </summary>
	public class SettingsBodyGizmo : Gizmo, ISettingsBody, IDataListProvider
	{
		
		/// <summary>
		/// Data.Settings.Detail layer.
		/// </summary>
		private TextGizmo detail;
		
		/// <summary>
		/// Data.Settings.Slider layer.
		/// </summary>
		private SettingsSliderGizmo slider;
		
		/// <summary>
		/// Data.Settings.Slider.Text layer.
		/// </summary>
		private DataItemGizmo sliderText;
		
		/// <summary>
		/// Data.List.DataListGizmo layer.
		/// </summary>
		protected DataListGizmo list;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public SettingsBodyGizmo()
		{
		}
		
		/// <summary>
		/// Data.Settings.Detail layer.
		/// </summary>
		public TextGizmo Detail
		{
			// Plain storage; the getter does no lazy creation, so Detail is null until a subclass
			// constructor sets it, as both bodies in this document do.
			get
			{
				return this.detail;
			}
			set
			{
				this.detail = value;
			}
		}
		
		/// <summary>
		/// Data.Settings.Slider layer.
		/// </summary>
		public SettingsSliderGizmo Slider
		{
			get
			{
				return this.slider;
			}
			set
			{
				this.slider = value;
			}
		}
		
		/// <summary>
		/// Data.Settings.Slider.Text layer.
		/// </summary>
		public DataItemGizmo SliderText
		{
			get
			{
				return this.sliderText;
			}
			set
			{
				this.sliderText = value;
			}
		}
		
		/// <summary>
		/// Data.List.DataListGizmo layer.
		/// </summary>
		public DataListGizmo List
		{
			// Backed by a protected field, so subclasses may set it through either the field or
			// this property. The property is what ValrolioSettingsInfoFullPage reads from the
			// default body.
			get
			{
				return this.list;
			}
			set
			{
				this.list = value;
			}
		}
	}
}
namespace Valrolio.Settings
{

	/// <summary>Legal and copyright info page.</summary>
	public class ValrolioSettingsLegalInfoPage : ValrolioSettingsPageGizmo
	{
		
		/// <summary>
		/// Taking the arguments as x, y, width, height: the logo spans 36–122 across, the company
		/// text starts at 119 beside it, the separator is a 764-by-1 line at y 80, and the platform
		/// text lies below it at y 109.
		/// </summary>
		private static readonly ZRectangle _z04 = new ZRectangle(36, 36, 86, 32);
		private static readonly ZRectangle _z05 = new ZRectangle(119, 36, 546, 32);
		private static readonly ZRectangle _z06 = new ZRectangle(36, 80, 764, 1);
		private static readonly ZRectangle _z07 = new ZRectangle(36, 109, 764, 42);
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ValrolioSettingsLegalInfoPage()
		{
			// All four gizmos are locals. The page keeps no fields for them, so after construction
			// they are reachable only through the page's children.
			ImageGizmo logo = new ImageGizmo();
			TextGizmo companyCopyright = new TextGizmo();
			ColorGizmo separator = new ColorGizmo();
			TextGizmo platformCopyright = new TextGizmo();
			base.Title2 = this.PageTitle;
			logo.Bounds = _z04;
			logo.Image = ValrolioSettingsStyles.SelleTorIcon;
			companyCopyright.Bounds = _z05;
			companyCopyright.Text = ValrolioSettingsStrings.CopyrightSelletor;
			companyCopyright.Align = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
			companyCopyright.Size = 10;
			companyCopyright.Color = 4278203238;
			companyCopyright.TextEffect = TextStyle.Effect.Plain;
			separator.Bounds = _z06;
			// The separator takes the same white used by the divider row of the info page.
			separator.Color = (uint)(ZColors.White);
			platformCopyright.Bounds = _z07;
			platformCopyright.Text = ValrolioSettingsStrings.CopyrightOblavan;
			platformCopyright.Align = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
			platformCopyright.Size = 10;
			platformCopyright.Color = 4278203238;
			platformCopyright.TextEffect = TextStyle.Effect.Plain;
			// Each gizmo is attached only after all its properties are set.
			logo.AttachTo(this);
			companyCopyright.AttachTo(this);
			separator.AttachTo(this);
			platformCopyright.AttachTo(this);
		}
	}
}
namespace Valrolio.Settings
{

	/// <summary>Main settings menu.</summary>
	public class ValrolioSettingsModel : DataListGizmo
	{
		
		/// <summary>Constructor</summary>
		public ValrolioSettingsModel()
		{
			// Builds a tree of six root categories: audio, display, info, music mixes, reset/erase
			// and debug. Each root carries a Label, an Icon and a Model list of children. Each
			// leaf names a NodeType and a PageType, and most also have an Icon and Detail text.
			// Debug entries may instead carry an AppName or a nested Model. base.Model is set only
			// once the whole tree is built.
			ZDataListArray rootNodes = new ZDataListArray();
			SettingsNode audioNode = new SettingsNode();
			audioNode.Label = ValrolioSettingsStrings.AudioLabel;
			audioNode.Icon = ValrolioSettingsStyles.AudioIcon;
			ZDataListArray audioNodes = new ZDataListArray();
			SettingsNode equalizerNode = new SettingsNode();
			// The equalizer leaf, unlike its siblings, sets no Icon or Detail and uses the
			// full-page choice layout.
			equalizerNode.NodeType = typeof(ValrolioSetEqualizer);
			equalizerNode.Label = ValrolioSettingsStrings.EqualizerLabel;
			equalizerNode.PageType = typeof(ValrolioSettingsChoiceFullPage);
			audioNodes.Add(equalizerNode);
			SettingsNode soundEffectsNode = new SettingsNode();
			soundEffectsNode.NodeType = typeof(ValrolioSetSoundEffects);
			soundEffectsNode.Label = ValrolioSettingsStrings.SoundEffectsLabel;
			// Sound effects and brightness are the only leaves given the slider page.
			soundEffectsNode.PageType = typeof(ValrolioSettingsSliderPage);
			soundEffectsNode.Icon = ValrolioSettingsStyles.SoundEffectsIcon;
			soundEffectsNode.Detail = ValrolioSettingsStrings.SoundEffectsDetail;
			audioNodes.Add(soundEffectsNode);
			SettingsNode speakerNode = new SettingsNode();
			speakerNode.NodeType = typeof(ValrolioSetSpeaker);
			speakerNode.Label = ValrolioSettingsStrings.SpeakerLabel;
			speakerNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			speakerNode.Icon = ValrolioSettingsStyles.SpeakerIcon;
			speakerNode.Detail = ValrolioSettingsStrings.SpeakerDetail;
			audioNodes.Add(speakerNode);
			// The child list is attached to its parent after it is filled; the same pattern is
			// used for every category.
			audioNode.Model = audioNodes;
			rootNodes.Add(audioNode);
			SettingsNode displayNode = new SettingsNode();
			displayNode.Label = ValrolioSettingsStrings.DisplayLabel;
			displayNode.Icon = ValrolioSettingsStyles.DisplayIcon;
			ZDataListArray displayNodes = new ZDataListArray();
			SettingsNode backlightTimerNode = new SettingsNode();
			backlightTimerNode.NodeType = typeof(ValrolioSetBacklightTimer);
			backlightTimerNode.Label = ValrolioSettingsStrings.BacklightTimerLabel;
			backlightTimerNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			backlightTimerNode.Icon = ValrolioSettingsStyles.BacklightTimerIcon;
			backlightTimerNode.Detail = ValrolioSettingsStrings.BacklightTimerDetail;
			displayNodes.Add(backlightTimerNode);
			SettingsNode brightnessNode = new SettingsNode();
			brightnessNode.NodeType = typeof(ValrolioSetBrightness);
			brightnessNode.Label = ValrolioSettingsStrings.BrightnessLabel;
			brightnessNode.PageType = typeof(ValrolioSettingsSliderPage);
			brightnessNode.Icon = ValrolioSettingsStyles.BrightnessIcon;
			brightnessNode.Detail = ValrolioSettingsStrings.BrightnessDetail;
			displayNodes.Add(brightnessNode);
			displayNode.Model = displayNodes;
			rootNodes.Add(displayNode);
			SettingsNode infoNode = new SettingsNode();
			infoNode.Label = ValrolioSettingsStrings.InfoLabel;
			infoNode.Icon = ValrolioSettingsStyles.InfoIcon;
			ZDataListArray infoNodes = new ZDataListArray();
			SettingsNode deviceFeaturesNode = new SettingsNode();
			deviceFeaturesNode.NodeType = typeof(ValrolioSetDeviceFeatures);
			deviceFeaturesNode.Label = ValrolioSettingsStrings.DeviceFeaturesLabel;
			deviceFeaturesNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			deviceFeaturesNode.Icon = ValrolioSettingsStyles.DeviceFeatures;
			deviceFeaturesNode.Detail = ValrolioSettingsStrings.DeviceFeaturesDetail;
			deviceFeaturesNode.StaticStatus = ValrolioSettingsStrings.DeviceFeaturesStatus;
			infoNodes.Add(deviceFeaturesNode);
			SettingsNode memoryNode = new SettingsNode();
			memoryNode.NodeType = typeof(ValrolioSetMemory);
			memoryNode.Label = ValrolioSettingsStrings.MemoryLabel;
			// Memory, microSD and software version all open ValrolioSettingsInfoFullPage, the
			// list-and-detail page defined at the top of this document.
			memoryNode.PageType = typeof(ValrolioSettingsInfoFullPage);
			memoryNode.Icon = ValrolioSettingsStyles.MemoryIcon;
			infoNodes.Add(memoryNode);
			SettingsNode microSdNode = new SettingsNode();
			microSdNode.NodeType = typeof(ValrolioSetMicroSd);
			microSdNode.Label = ValrolioSettingsStrings.MicroSdLabel;
			// The microSD leaf is the only node here with NeedsStatusSync set.
			microSdNode.NeedsStatusSync = true;
			microSdNode.PageType = typeof(ValrolioSettingsInfoFullPage);
			microSdNode.Icon = ValrolioSettingsStyles.MicroSdIcon;
			infoNodes.Add(microSdNode);
			SettingsNode softwareVersionNode = new SettingsNode();
			softwareVersionNode.NodeType = typeof(ValrolioSetSoftwareVersion);
			softwareVersionNode.Label = ValrolioSettingsStrings.SoftwareVersionsLabel;
			softwareVersionNode.PageType = typeof(ValrolioSettingsInfoFullPage);
			softwareVersionNode.Icon = ValrolioSettingsStyles.SoftwareVersionIcon;
			softwareVersionNode.StaticStatus = ValrolioSettingsStrings.SoftwareVersionsStatus;
			infoNodes.Add(softwareVersionNode);
			SettingsNode copyrightsNode = new SettingsNode();
			copyrightsNode.NodeType = typeof(SettingsNodeWithStaticStatus);
			copyrightsNode.Label = ValrolioSettingsStrings.CopyrightsLabel;
			copyrightsNode.PageType = typeof(ValrolioSettingsLegalInfoPage);
			copyrightsNode.Icon = ValrolioSettingsStyles.CopyrightsIcon;
			copyrightsNode.StaticStatus = ValrolioSettingsStrings.CopyrightsStatus;
			infoNodes.Add(copyrightsNode);
			infoNode.Model = infoNodes;
			rootNodes.Add(infoNode);
			SettingsNode musicMixesNode = new SettingsNode();
			musicMixesNode.Label = ValrolioSettingsStrings.MusicMixesLabel;
			musicMixesNode.Icon = ValrolioSettingsStyles.MusicMixesIcon;
			// Music mixes is the only root node given its own PageTitle.
			musicMixesNode.PageTitle = ValrolioSettingsStrings.MusicMixesTitle;
			ZDataListArray musicMixesNodes = new ZDataListArray();
			SettingsNode repeatNode = new SettingsNode();
			repeatNode.NodeType = typeof(ValrolioSetRepeat);
			repeatNode.Label = ValrolioSettingsStrings.RepeatLabel;
			repeatNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			repeatNode.Icon = ValrolioSettingsStyles.RepeatIcon;
			repeatNode.Detail = ValrolioSettingsStrings.RepeatDetail;
			musicMixesNodes.Add(repeatNode);
			SettingsNode shuffleNode = new SettingsNode();
			shuffleNode.NodeType = typeof(ValrolioSetShuffle);
			shuffleNode.Label = ValrolioSettingsStrings.ShuffleLabel;
			shuffleNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			shuffleNode.Icon = ValrolioSettingsStyles.ShuffleIcon;
			shuffleNode.Detail = ValrolioSettingsStrings.ShuffleDetail;
			musicMixesNodes.Add(shuffleNode);
			musicMixesNode.Model = musicMixesNodes;
			rootNodes.Add(musicMixesNode);
			SettingsNode resetEraseNode = new SettingsNode();
			resetEraseNode.Label = ValrolioSettingsStrings.ResetEraseLabel;
			resetEraseNode.Icon = ValrolioSettingsStyles.ResetEraseIcon;
			ZDataListArray resetEraseNodes = new ZDataListArray();
			SettingsNode resetSettingsNode = new SettingsNode();
			resetSettingsNode.NodeType = typeof(ValrolioSetResetSettings);
			resetSettingsNode.Label = ValrolioSettingsStrings.ResetSettingsLabel;
			resetSettingsNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			resetSettingsNode.Icon = ValrolioSettingsStyles.ResetSettingsIcon;
			resetSettingsNode.Detail = ValrolioSettingsStrings.ResetSettingsDetail;
			resetEraseNodes.Add(resetSettingsNode);
			SettingsNode eraseMediaNode = new SettingsNode();
			eraseMediaNode.NodeType = typeof(ValrolioSetEraseMedia);
			eraseMediaNode.Label = ValrolioSettingsStrings.EraseMediaLabel;
			eraseMediaNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			eraseMediaNode.Icon = ValrolioSettingsStyles.EraseMediaIcon;
			eraseMediaNode.Detail = ValrolioSettingsStrings.EraseMediaDetail;
			resetEraseNodes.Add(eraseMediaNode);
			SettingsNode factoryResetNode = new SettingsNode();
			factoryResetNode.NodeType = typeof(ValrolioSetFactoryReset);
			factoryResetNode.Label = ValrolioSettingsStrings.FactoryResetLabel;
			factoryResetNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			factoryResetNode.Icon = ValrolioSettingsStyles.FactoryResetIcon;
			factoryResetNode.Detail = ValrolioSettingsStrings.FactoryResetDetail;
			resetEraseNodes.Add(factoryResetNode);
			resetEraseNode.Model = resetEraseNodes;
			rootNodes.Add(resetEraseNode);
			SettingsNode debugNode = new SettingsNode();
			// Unlike the other roots, the debug category also sets a NodeType, SetDebugMenu. Its
			// label and its children's strings are the literal ZStrings declared at the end of
			// this class, not entries from ValrolioSettingsStrings.
			debugNode.NodeType = typeof(SetDebugMenu);
			debugNode.Label = DebugLabel;
			debugNode.Icon = ValrolioSettingsStyles.DebugIcon;
			ZDataListArray debugNodes = new ZDataListArray();
			// Debug children are ValrolioSettingsNodeDebug. The mirror node carries an AltNode
			// that opens ValrolioSettingsTextPage with the launching text, selected through
			// UseAltNodeIfSimulator.
			ValrolioSettingsNodeDebug mirrorNode = new ValrolioSettingsNodeDebug();
			mirrorNode.NodeType = typeof(SetMirrorMode);
			mirrorNode.Label = MirrorLabel;
			mirrorNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			mirrorNode.UseAltNodeIfSimulator = true;
			mirrorNode.AltNode = new ValrolioSetMirrorLaunch();
			mirrorNode.AltNode.PageType = typeof(ValrolioSettingsTextPage);
			mirrorNode.AltNode.Detail = MirrorLaunchingDetail;
			mirrorNode.Detail = MirrorDetail;
			debugNodes.Add(mirrorNode);
			ValrolioSettingsNodeDebug mtpIpModeNode = new ValrolioSettingsNodeDebug();
			mtpIpModeNode.NodeType = typeof(SetMtpIpMode);
			mtpIpModeNode.Label = MtpIpModeLabel;
			mtpIpModeNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			mtpIpModeNode.Detail = MtpIpModeDetail;
			debugNodes.Add(mtpIpModeNode);
			ValrolioSettingsNodeDebug videoPlayModeNode = new ValrolioSettingsNodeDebug();
			videoPlayModeNode.NodeType = typeof(SetVideoPlaybackMode);
			videoPlayModeNode.Label = VideoPlayModeLabel;
			videoPlayModeNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			videoPlayModeNode.Detail = VideoPlayModeDetail;
			debugNodes.Add(videoPlayModeNode);
			// Nodes from here on set AppName and no NodeType or PageType; the AppName strings
			// differ from their labels except for the launcher.
			ValrolioSettingsNodeDebug dataBrowserNode = new ValrolioSettingsNodeDebug();
			dataBrowserNode.Label = DataBrowserLabel;
			dataBrowserNode.AppName = DataBrowserAppName;
			debugNodes.Add(dataBrowserNode);
			ValrolioSettingsNodeDebug launcherNode = new ValrolioSettingsNodeDebug();
			launcherNode.Label = LauncherName;
			// One string serves as both label and app name.
			launcherNode.AppName = LauncherName;
			debugNodes.Add(launcherNode);
			ValrolioSettingsNodeDebug unitTestsNode = new ValrolioSettingsNodeDebug();
			unitTestsNode.Label = UnitTestsLabel;
			unitTestsNode.AppName = UnitTestsAppName;
			debugNodes.Add(unitTestsNode);
			ValrolioSettingsNodeDebug otherTestsNode = new ValrolioSettingsNodeDebug();
			otherTestsNode.Label = OtherTestsLabel;
			ZDataListArray otherTestsNodes = new ZDataListArray();
			// The unit tests entry appears a second time inside Other Tests, as a separate node
			// object with the same label and app name as the one in the debug list.
			ValrolioSettingsNodeDebug otherUnitTestsNode = new ValrolioSettingsNodeDebug();
			otherUnitTestsNode.Label = UnitTestsLabel;
			otherUnitTestsNode.AppName = UnitTestsAppName;
			otherTestsNodes.Add(otherUnitTestsNode);
			ValrolioSettingsNodeDebug apiTestsNode = new ValrolioSettingsNodeDebug();
			apiTestsNode.Label = ApiTestsLabel;
			apiTestsNode.AppName = ApiTestsAppName;
			otherTestsNodes.Add(apiTestsNode);
			ValrolioSettingsNodeDebug batteryRunDownTestNode = new ValrolioSettingsNodeDebug();
			batteryRunDownTestNode.Label = BatteryRunDownTestLabel;
			batteryRunDownTestNode.AppName = PowerTestAppName;
			otherTestsNodes.Add(batteryRunDownTestNode);
			ValrolioSettingsNodeDebug standaloneTestsNode = new ValrolioSettingsNodeDebug();
			standaloneTestsNode.Label = StandaloneTestsLabel;
			standaloneTestsNode.AppName = StandaloneTestsAppName;
			otherTestsNodes.Add(standaloneTestsNode);
			ValrolioSettingsNodeDebug stressTestsNode = new ValrolioSettingsNodeDebug();
			stressTestsNode.Label = StressTestsLabel;
			stressTestsNode.AppName = StressTestsAppName;
			otherTestsNodes.Add(stressTestsNode);
			ValrolioSettingsNodeDebug downloadTestNode = new ValrolioSettingsNodeDebug();
			downloadTestNode.Label = DownloadTestLabel;
			downloadTestNode.AppName = DownloadTestAppName;
			otherTestsNodes.Add(downloadTestNode);
			ValrolioSettingsNodeDebug videoStressTestsNode = new ValrolioSettingsNodeDebug();
			videoStressTestsNode.Label = VideoStressTestsLabel;
			videoStressTestsNode.AppName = PlayVideoStressAppName;
			otherTestsNodes.Add(videoStressTestsNode);
			ValrolioSettingsNodeDebug moreTestsNode = new ValrolioSettingsNodeDebug();
			moreTestsNode.Label = MoreTestsLabel;
			moreTestsNode.AppName = MoreTestsAppName;
			otherTestsNodes.Add(moreTestsNode);
			otherTestsNode.Model = otherTestsNodes;
			debugNodes.Add(otherTestsNode);
			// Monkey Land holds three choice leaves, each with a Detail text shown before the mode
			// starts.
			ValrolioSettingsNodeDebug monkeyLandNode = new ValrolioSettingsNodeDebug();
			monkeyLandNode.Label = MonkeyLandLabel;
			ZDataListArray monkeyLandNodes = new ZDataListArray();
			ValrolioSettingsNodeDebug classicMonkeyNode = new ValrolioSettingsNodeDebug();
			classicMonkeyNode.NodeType = typeof(ValrolioSetMonkeyMode);
			classicMonkeyNode.Label = ClassicMonkeyLabel;
			classicMonkeyNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			classicMonkeyNode.Detail = ClassicMonkeyDetail;
			monkeyLandNodes.Add(classicMonkeyNode);
			ValrolioSettingsNodeDebug photosVideoMonkeyNode = new ValrolioSettingsNodeDebug();
			photosVideoMonkeyNode.NodeType = typeof(ValrolioSetMediaBrowserMonkeyMode);
			photosVideoMonkeyNode.Label = PhotosVideoMonkeyLabel;
			photosVideoMonkeyNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			photosVideoMonkeyNode.Detail = PhotosVideoMonkeyDetail;
			monkeyLandNodes.Add(photosVideoMonkeyNode);
			ValrolioSettingsNodeDebug musicMonkeyNode = new ValrolioSettingsNodeDebug();
			musicMonkeyNode.NodeType = typeof(ValrolioSetLibraryBrowserMonkeyMode);
			musicMonkeyNode.Label = MusicMonkeyLabel;
			musicMonkeyNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			musicMonkeyNode.Detail = MusicMonkeyDetail;
			monkeyLandNodes.Add(musicMonkeyNode);
			monkeyLandNode.Model = monkeyLandNodes;
			debugNodes.Add(monkeyLandNode);
			ValrolioSettingsNodeDebug logsNode = new ValrolioSettingsNodeDebug();
			logsNode.Label = LogsLabel;
			ZDataListArray logsNodes = new ZDataListArray();
			// The logs category holds a single leaf, with no Detail or Icon.
			ValrolioSettingsNodeDebug zLogDestinationNode = new ValrolioSettingsNodeDebug();
			zLogDestinationNode.NodeType = typeof(SetZLogDestinations);
			zLogDestinationNode.Label = ZLogDestinationLabel;
			zLogDestinationNode.PageType = typeof(ValrolioSettingsChoiceShortPage);
			logsNodes.Add(zLogDestinationNode);
			logsNode.Model = logsNodes;
			debugNodes.Add(logsNode);
			debugNode.Model = debugNodes;
			rootNodes.Add(debugNode);
			// The list's Model is assigned last, so the list receives the fully built tree.
			base.Model = rootNodes;
		}
		/// <summary>
		/// Static readonly fields, so they are set once when the type is initialised, before the
		/// constructor that reads them runs for the first time, and are shared by every instance.
		/// </summary>
		private static readonly ZString DebugLabel = new ZString("Debug");
		private static readonly ZString MirrorLabel = new ZString("Mirror");
		private static readonly ZString MirrorLaunchingDetail = new ZString("Mirror mode launching...");
		private static readonly ZString MirrorDetail = new ZString("After you turn on Mirroring, make sure you are connected to the same WiFi network as your laptop.");
		private static readonly ZString MtpIpModeLabel = new ZString("MTP/IP Mode");
		private static readonly ZString MtpIpModeDetail = new ZString("Choose the networking communication mode you would like to use.");
		private static readonly ZString VideoPlayModeLabel = new ZString("Video Play Mode");
		private static readonly ZString VideoPlayModeDetail = new ZString("Enable or Disable Video Playback battery rundown mode.  Enabling this mode will cause endless video playback (passes in");
		private static readonly ZString DataBrowserLabel = new ZString("Data Browser");
		private static readonly ZString DataBrowserAppName = new ZString("DataBrowser");
		private static readonly ZString LauncherName = new ZString("Launcher");
		private static readonly ZString UnitTestsLabel = new ZString("Unit Tests");
		private static readonly ZString UnitTestsAppName = new ZString("ValrolioUnitTests");
		private static readonly ZString OtherTestsLabel = new ZString("Other Tests");
		private static readonly ZString ApiTestsLabel = new ZString("API Tests");
		private static readonly ZString ApiTestsAppName = new ZString("APITests");
		private static readonly ZString BatteryRunDownTestLabel = new ZString("Battery Run-Down Test");
		private static readonly ZString PowerTestAppName = new ZString("PowerTest");
		private static readonly ZString StandaloneTestsLabel = new ZString("Standalone Tests");
		private static readonly ZString StandaloneTestsAppName = new ZString("StandaloneTests");
		private static readonly ZString StressTestsLabel = new ZString("Stress Tests");
		private static readonly ZString StressTestsAppName = new ZString("StressTests");
		private static readonly ZString DownloadTestLabel = new ZString("Download Test");
		private static readonly ZString DownloadTestAppName = new ZString("DownloadTest");
		private static readonly ZString VideoStressTestsLabel = new ZString("Video Stress Tests");
		private static readonly ZString PlayVideoStressAppName = new ZString("PlayVideoStress");
		private static readonly ZString MoreTestsLabel = new ZString("More Tests");
		private static readonly ZString MoreTestsAppName = new ZString("MoreTests");
		private static readonly ZString MonkeyLandLabel = new ZString("Monkey Land");
		private static readonly ZString ClassicMonkeyLabel = new ZString("Classic Monkey");
		private static readonly ZString ClassicMonkeyDetail = new ZString("This is the good old UI Monkey.  Waking him up will cause you to lose control of the device.\n\nAre you sure you want to start the Monkey?");
		private static readonly ZString PhotosVideoMonkeyLabel = new ZString("Photos/Video Monkey");
		private static readonly ZString PhotosVideoMonkeyDetail = new ZString("This monkey plays in the Photos/Video App only.  You'll loose control of your device.\n\nAre you sure you want to start the Monkey?");
		private static readonly ZString MusicMonkeyLabel = new ZString("Music Monkey");
		private static readonly ZString MusicMonkeyDetail = new ZString("This monkey plays in the Music Library App only.  You'll loose control of your device.\n\nAre you sure you want to start the Monkey?");
		private static readonly ZString LogsLabel = new ZString("Logs");
		private static readonly ZString ZLogDestinationLabel = new ZString("ZLog Destination");
	}
}
