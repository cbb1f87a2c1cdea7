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
			// The switcher builds both the list body and the detail body up front. The page then
			// borrows their list and detail gizmos instead of creating its own.
			this.theSwitcher = new SettingsSwitchingGizmo_0();
			base.Title2 = this.PageTitle;
			base.Switcher = this.theSwitcher;
			// This reads this.Switcher, so it needs the assignment on the line above to run first.
			// The page starts with the default (list) layout's list and detail, which matches what
			// SelectDefault sets.
			base.List = this.Switcher.DefaultGizmo.List;
			base.Detail = this.Switcher.DefaultGizmo.Detail;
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
				// Both bodies are created and attached here and stay attached. Switching changes
				// which one is selected and never rebuilds them.
				this.theDefaultGizmo = new SettingsBodyGizmo_1();
				this.theAltGizmo = new SettingsBodyGizmo_2();
				this.Bounds = ValrolioStyles.FullScreen;
				// DefaultGizmo and AltGizmo are assigned before attaching, so SelectDefault and
				// SelectAlt can use them as soon as construction finishes.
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
				this.theList = new DataListGizmo();
				this.theList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(this.CreateItemHandler_0);
				this.theDetail = new TextGizmo();
				this.Bounds = ValrolioStyles.FullScreen;
				base.List = this.theList;
				base.Detail = this.theDetail;
				this.theList.Bounds = ValrolioSettingsStyles.ListIndentBounds;
				// Rows are spaced 20 apart, while the item bounds below are 29 tall.
				this.theList.LineHeight = 20;
				// A null selection image means rows show no highlight, which suits a read-only
				// info list.
				this.theList.SelectionImage = null;
				this.theDetail.Bounds = ValrolioSettingsStyles.DetailLowerBounds;
				this.theDetail.Style = ValrolioSettingsStyles.DetailLowerStyle;
				this.theList.AttachTo(this);
				this.theDetail.AttachTo(this);
			}
			/// <summary>
			/// The first matching check wins, so if any of these info types derives from another,
			/// the more specific check has to stay above the broader one. An item matching none of
			/// them falls through to DataItemGizmo_7, whose update casts to SettingsInfo. Any other
			/// item type would throw InvalidCastException there.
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
				this.theDetail = new TextGizmo();
				this.Bounds = ValrolioStyles.FullScreen;
				base.Detail = this.theDetail;
				this.theDetail.Bounds = ValrolioSettingsStyles.DetailBounds;
				// Centre and wrap alignment are added on top of the shared detail style so longer
				// detail text wraps within DetailBounds.
				this.theDetail.Style = ValrolioSettingsStyles.DetailStyle.SetAlign(ZAlign.Center | ZAlign.Wrap);
				this.theDetail.AttachTo(this);
			}
		}
		
		/// <summary>
		/// Data.Item.*
		/// </summary>
		public sealed class DataItemGizmo_3 : DataItemGizmo
		{
			private readonly TextGizmo _g10;
			private readonly TextGizmo _g11;
			public DataItemGizmo_3()
			{
				this._g10 = new TextGizmo();
				this._g11 = new TextGizmo();
				// The label spans x 0 to 400 and the value spans x 385 to 740. The 15-pixel
				// overlap is usable because the value text is right-aligned and ends at the far
				// edge.
				this._g10.Bounds = _z12;
				this._g11.Bounds = _z13;
				this._g10.AttachTo(this);
				this._g11.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
				SettingsInfoType4 theItem = (SettingsInfoType4)this.model;
				this._g10.Text = theItem.Label;
				// Styles are reapplied on every model update rather than once in the constructor.
				// Size 15 is the largest of the four text rows: 15, 14, 12 and 10.
				this._g10.Style = ValrolioStyles.PageInstructions.SetSize(15);
				this._g11.Text = theItem.Value;
				this._g11.Style = ValrolioStyles.PageInstructions.SetSize(15).SetAlign(ZAlign.Right);
			}
		}
		private static readonly ZRectangle _z12 = new ZRectangle(0, 0, 400, 29);
		private static readonly ZRectangle _z13 = new ZRectangle(385, 0, 355, 29);
		/// <summary>
		/// Same as _z13 but one pixel lower, used by the size 14 and size 12 value text.
		/// </summary>
		private static readonly ZRectangle _z16 = new ZRectangle(385, 1, 355, 29);
		/// <summary>
		/// A 14 x 26 block inset 3 from the left and 2 from the top. It is the only visible part of
		/// the divider row.
		/// </summary>
		private static readonly ZRectangle _z20 = new ZRectangle(3, 2, 14, 26);
		/// <summary>
		/// In the smallest row, the label is indented to x 18 and ends at 348, and the value starts
		/// at 340. They overlap by 8 pixels and the value is not right-aligned.
		/// </summary>
		private static readonly ZRectangle _z23 = new ZRectangle(18, 0, 330, 29);
		private static readonly ZRectangle _z24 = new ZRectangle(340, 0, 400, 29);
		
		/// <summary>
		/// Data.Item.*
		/// </summary>
		public sealed class DataItemGizmo_4 : DataItemGizmo
		{
			private readonly TextGizmo _g14;
			private readonly TextGizmo _g15;
			public DataItemGizmo_4()
			{
				this._g14 = new TextGizmo();
				this._g15 = new TextGizmo();
				this._g14.Bounds = _z12;
				// Here the value box uses the one-pixel-lower _z16 while the label stays on _z12.
				this._g15.Bounds = _z16;
				this._g14.AttachTo(this);
				this._g15.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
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
				ColorGizmo g19 = new ColorGizmo();
				g19.Color = ((uint)(ZColors.White));
				g19.Bounds = _z20;
				g19.AttachTo(this);
			}
			/// <summary>
			/// The divider has no text, so a model update has nothing to change.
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
				// This is the fallback row for any item not matched earlier, so it casts to the
				// base SettingsInfo type.
				SettingsInfo theItem = (SettingsInfo)this.model;
				this._g21.Text = theItem.Label;
				this._g21.Style = ValrolioStyles.PageInstructions.SetSize(10);
				this._g22.Text = theItem.Value;
				// Unlike the other three text rows, the value here keeps the default alignment
				// instead of ZAlign.Right.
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
			// Switching between the list and detail layouts is immediate, with no cross-fade.
			this.CrossFade = false;
		}
		
		/// <summary>
		/// Selects the default.
		/// </summary>
		public void SelectDefault()
		{
			// Page must be assigned before this is called, or it throws NullReferenceException.
			// Detail is re-pointed before Selected changes, so the page's Detail always belongs to
			// the body being shown.
			this.Page.Detail = this.DefaultGizmo.Detail;
			// Index 0 goes with DefaultGizmo and 1 with AltGizmo, matching SelectAlt below.
			this.Selected = 0;
		}
		
		/// <summary>
		/// Selects the alt.
		/// </summary>
		public void SelectAlt()
		{
			// In this page's switcher the alt body has no list, so only Detail follows the switch.
			// List keeps pointing at the default body's list.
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
		
		private static readonly ZRectangle _z04 = new ZRectangle(36, 36, 86, 32);
		private static readonly ZRectangle _z05 = new ZRectangle(119, 36, 546, 32);
		private static readonly ZRectangle _z06 = new ZRectangle(36, 80, 764, 1);
		private static readonly ZRectangle _z07 = new ZRectangle(36, 109, 764, 42);
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ValrolioSettingsLegalInfoPage()
		{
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
			separator.Color = (uint)(ZColors.White);
			platformCopyright.Bounds = _z07;
			platformCopyright.Text = ValrolioSettingsStrings.CopyrightOblavan;
			platformCopyright.Align = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
			platformCopyright.Size = 10;
			platformCopyright.Color = 4278203238;
			platformCopyright.TextEffect = TextStyle.Effect.Plain;
			// Children are attached in top-to-bottom layout order: logo, first notice, separator,
			// second notice.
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
			// The tree is built bottom-up. Each child list is filled and assigned to its parent
			// node's Model before that node is added to its own parent list. Add order is the
			// order the items appear in the menu.
			ZDataListArray g03 = new ZDataListArray();
			SettingsNode e04 = new SettingsNode();
			e04.Label = ValrolioSettingsStrings.AudioLabel;
			e04.Icon = ValrolioSettingsStyles.AudioIcon;
			ZDataListArray g05 = new ZDataListArray();
			SettingsNode e06 = new SettingsNode();
			e06.NodeType = typeof(ValrolioSetEqualizer);
			e06.Label = ValrolioSettingsStrings.EqualizerLabel;
			e06.PageType = typeof(ValrolioSettingsChoiceFullPage);
			g05.Add(e06);
			SettingsNode e07 = new SettingsNode();
			e07.NodeType = typeof(ValrolioSetSoundEffects);
			e07.Label = ValrolioSettingsStrings.SoundEffectsLabel;
			e07.PageType = typeof(ValrolioSettingsSliderPage);
			e07.Icon = ValrolioSettingsStyles.SoundEffectsIcon;
			e07.Detail = ValrolioSettingsStrings.SoundEffectsDetail;
			g05.Add(e07);
			SettingsNode e08 = new SettingsNode();
			e08.NodeType = typeof(ValrolioSetSpeaker);
			e08.Label = ValrolioSettingsStrings.SpeakerLabel;
			e08.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e08.Icon = ValrolioSettingsStyles.SpeakerIcon;
			e08.Detail = ValrolioSettingsStrings.SpeakerDetail;
			g05.Add(e08);
			e04.Model = g05;
			g03.Add(e04);
			SettingsNode e09 = new SettingsNode();
			e09.Label = ValrolioSettingsStrings.DisplayLabel;
			e09.Icon = ValrolioSettingsStyles.DisplayIcon;
			ZDataListArray g10 = new ZDataListArray();
			SettingsNode e11 = new SettingsNode();
			e11.NodeType = typeof(ValrolioSetBacklightTimer);
			e11.Label = ValrolioSettingsStrings.BacklightTimerLabel;
			e11.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e11.Icon = ValrolioSettingsStyles.BacklightTimerIcon;
			e11.Detail = ValrolioSettingsStrings.BacklightTimerDetail;
			g10.Add(e11);
			SettingsNode e12 = new SettingsNode();
			e12.NodeType = typeof(ValrolioSetBrightness);
			e12.Label = ValrolioSettingsStrings.BrightnessLabel;
			e12.PageType = typeof(ValrolioSettingsSliderPage);
			e12.Icon = ValrolioSettingsStyles.BrightnessIcon;
			e12.Detail = ValrolioSettingsStrings.BrightnessDetail;
			g10.Add(e12);
			e09.Model = g10;
			g03.Add(e09);
			SettingsNode e13 = new SettingsNode();
			e13.Label = ValrolioSettingsStrings.InfoLabel;
			e13.Icon = ValrolioSettingsStyles.InfoIcon;
			ZDataListArray g14 = new ZDataListArray();
			SettingsNode e15 = new SettingsNode();
			e15.NodeType = typeof(ValrolioSetDeviceFeatures);
			e15.Label = ValrolioSettingsStrings.DeviceFeaturesLabel;
			e15.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e15.Icon = ValrolioSettingsStyles.DeviceFeatures;
			e15.Detail = ValrolioSettingsStrings.DeviceFeaturesDetail;
			e15.StaticStatus = ValrolioSettingsStrings.DeviceFeaturesStatus;
			g14.Add(e15);
			SettingsNode e16 = new SettingsNode();
			e16.NodeType = typeof(ValrolioSetMemory);
			e16.Label = ValrolioSettingsStrings.MemoryLabel;
			// Memory, card and software version all open the same info page type. The node type
			// decides which rows it shows.
			e16.PageType = typeof(ValrolioSettingsInfoFullPage);
			e16.Icon = ValrolioSettingsStyles.MemoryIcon;
			g14.Add(e16);
			SettingsNode e17 = new SettingsNode();
			e17.NodeType = typeof(ValrolioSetMicroSd);
			e17.Label = ValrolioSettingsStrings.MicroSdLabel;
			// Of the items in this tree, only the card entry sets NeedsStatusSync.
			e17.NeedsStatusSync = true;
			e17.PageType = typeof(ValrolioSettingsInfoFullPage);
			e17.Icon = ValrolioSettingsStyles.MicroSdIcon;
			g14.Add(e17);
			SettingsNode e18 = new SettingsNode();
			e18.NodeType = typeof(ValrolioSetSoftwareVersion);
			e18.Label = ValrolioSettingsStrings.SoftwareVersionsLabel;
			e18.PageType = typeof(ValrolioSettingsInfoFullPage);
			e18.Icon = ValrolioSettingsStyles.SoftwareVersionIcon;
			e18.StaticStatus = ValrolioSettingsStrings.SoftwareVersionsStatus;
			g14.Add(e18);
			SettingsNode e19 = new SettingsNode();
			e19.NodeType = typeof(SettingsNodeWithStaticStatus);
			e19.Label = ValrolioSettingsStrings.CopyrightsLabel;
			e19.PageType = typeof(ValrolioSettingsLegalInfoPage);
			e19.Icon = ValrolioSettingsStyles.CopyrightsIcon;
			e19.StaticStatus = ValrolioSettingsStrings.CopyrightsStatus;
			g14.Add(e19);
			e13.Model = g14;
			g03.Add(e13);
			SettingsNode e20 = new SettingsNode();
			e20.Label = ValrolioSettingsStrings.MusicMixesLabel;
			e20.Icon = ValrolioSettingsStyles.MusicMixesIcon;
			// Only this top-level group sets its own PageTitle.
			e20.PageTitle = ValrolioSettingsStrings.MusicMixesTitle;
			ZDataListArray g21 = new ZDataListArray();
			SettingsNode e22 = new SettingsNode();
			e22.NodeType = typeof(ValrolioSetRepeat);
			e22.Label = ValrolioSettingsStrings.RepeatLabel;
			e22.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e22.Icon = ValrolioSettingsStyles.RepeatIcon;
			e22.Detail = ValrolioSettingsStrings.RepeatDetail;
			g21.Add(e22);
			SettingsNode e23 = new SettingsNode();
			e23.NodeType = typeof(ValrolioSetShuffle);
			e23.Label = ValrolioSettingsStrings.ShuffleLabel;
			e23.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e23.Icon = ValrolioSettingsStyles.ShuffleIcon;
			e23.Detail = ValrolioSettingsStrings.ShuffleDetail;
			g21.Add(e23);
			e20.Model = g21;
			g03.Add(e20);
			SettingsNode e24 = new SettingsNode();
			e24.Label = ValrolioSettingsStrings.ResetEraseLabel;
			e24.Icon = ValrolioSettingsStyles.ResetEraseIcon;
			ZDataListArray g25 = new ZDataListArray();
			SettingsNode e26 = new SettingsNode();
			e26.NodeType = typeof(ValrolioSetResetSettings);
			e26.Label = ValrolioSettingsStrings.ResetSettingsLabel;
			e26.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e26.Icon = ValrolioSettingsStyles.ResetSettingsIcon;
			e26.Detail = ValrolioSettingsStrings.ResetSettingsDetail;
			g25.Add(e26);
			SettingsNode e27 = new SettingsNode();
			e27.NodeType = typeof(ValrolioSetEraseMedia);
			e27.Label = ValrolioSettingsStrings.EraseMediaLabel;
			e27.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e27.Icon = ValrolioSettingsStyles.EraseMediaIcon;
			e27.Detail = ValrolioSettingsStrings.EraseMediaDetail;
			g25.Add(e27);
			SettingsNode e28 = new SettingsNode();
			e28.NodeType = typeof(ValrolioSetFactoryReset);
			e28.Label = ValrolioSettingsStrings.FactoryResetLabel;
			e28.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e28.Icon = ValrolioSettingsStyles.FactoryResetIcon;
			e28.Detail = ValrolioSettingsStrings.FactoryResetDetail;
			g25.Add(e28);
			e24.Model = g25;
			g03.Add(e24);
			SettingsNode e29 = new SettingsNode();
			// Unlike the other top-level groups, the debug group has a NodeType as well as a child
			// list.
			e29.NodeType = typeof(SetDebugMenu);
			e29.Label = _z27;
			e29.Icon = ValrolioSettingsStyles.DebugIcon;
			ZDataListArray g30 = new ZDataListArray();
			ValrolioSettingsNodeDebug e31 = new ValrolioSettingsNodeDebug();
			e31.NodeType = typeof(SetMirrorMode);
			e31.Label = _z30;
			e31.PageType = typeof(ValrolioSettingsChoiceShortPage);
			// When running in the simulator, AltNode is used in place of this node. It opens a
			// text page with its own detail instead of the choice page.
			e31.UseAltNodeIfSimulator = true;
			e31.AltNode = new ValrolioSetMirrorLaunch();
			e31.AltNode.PageType = typeof(ValrolioSettingsTextPage);
			e31.AltNode.Detail = _z31;
			e31.Detail = _z32;
			g30.Add(e31);
			ValrolioSettingsNodeDebug e33 = new ValrolioSettingsNodeDebug();
			e33.NodeType = typeof(SetMtpIpMode);
			e33.Label = _z34;
			e33.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e33.Detail = _z35;
			g30.Add(e33);
			ValrolioSettingsNodeDebug e36 = new ValrolioSettingsNodeDebug();
			e36.NodeType = typeof(SetVideoPlaybackMode);
			e36.Label = _z37;
			e36.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e36.Detail = _z38;
			g30.Add(e36);
			ValrolioSettingsNodeDebug e39 = new ValrolioSettingsNodeDebug();
			// Nodes given an AppName set no PageType or NodeType.
			e39.Label = _z40;
			e39.AppName = _z41;
			g30.Add(e39);
			ValrolioSettingsNodeDebug e42 = new ValrolioSettingsNodeDebug();
			e42.Label = _z43;
			// Here the label and app name share one ZString instance.
			e42.AppName = _z43;
			g30.Add(e42);
			ValrolioSettingsNodeDebug e44 = new ValrolioSettingsNodeDebug();
			e44.Label = _z45;
			e44.AppName = _z46;
			g30.Add(e44);
			ValrolioSettingsNodeDebug e47 = new ValrolioSettingsNodeDebug();
			e47.Label = _z48;
			ZDataListArray g49 = new ZDataListArray();
			ValrolioSettingsNodeDebug e50 = new ValrolioSettingsNodeDebug();
			// This entry reuses the same label and app name as the top-level unit tests entry, so
			// it appears in two places in the debug menu.
			e50.Label = _z45;
			e50.AppName = _z46;
			g49.Add(e50);
			ValrolioSettingsNodeDebug e51 = new ValrolioSettingsNodeDebug();
			e51.Label = _z52;
			e51.AppName = _z53;
			g49.Add(e51);
			ValrolioSettingsNodeDebug e54 = new ValrolioSettingsNodeDebug();
			e54.Label = _z55;
			e54.AppName = _z56;
			g49.Add(e54);
			ValrolioSettingsNodeDebug e57 = new ValrolioSettingsNodeDebug();
			e57.Label = _z58;
			e57.AppName = _z59;
			g49.Add(e57);
			ValrolioSettingsNodeDebug e60 = new ValrolioSettingsNodeDebug();
			e60.Label = _z61;
			e60.AppName = _z62;
			g49.Add(e60);
			ValrolioSettingsNodeDebug e63 = new ValrolioSettingsNodeDebug();
			e63.Label = _z64;
			e63.AppName = _z65;
			g49.Add(e63);
			ValrolioSettingsNodeDebug e66 = new ValrolioSettingsNodeDebug();
			e66.Label = _z67;
			e66.AppName = _z68;
			g49.Add(e66);
			ValrolioSettingsNodeDebug e69 = new ValrolioSettingsNodeDebug();
			e69.Label = _z70;
			e69.AppName = _z71;
			g49.Add(e69);
			e47.Model = g49;
			g30.Add(e47);
			ValrolioSettingsNodeDebug e72 = new ValrolioSettingsNodeDebug();
			e72.Label = _z73;
			ZDataListArray g74 = new ZDataListArray();
			ValrolioSettingsNodeDebug e75 = new ValrolioSettingsNodeDebug();
			e75.NodeType = typeof(ValrolioSetMonkeyMode);
			e75.Label = _z76;
			e75.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e75.Detail = _z77;
			g74.Add(e75);
			ValrolioSettingsNodeDebug e78 = new ValrolioSettingsNodeDebug();
			e78.NodeType = typeof(ValrolioSetMediaBrowserMonkeyMode);
			e78.Label = _z79;
			e78.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e78.Detail = _z80;
			g74.Add(e78);
			ValrolioSettingsNodeDebug e81 = new ValrolioSettingsNodeDebug();
			e81.NodeType = typeof(ValrolioSetLibraryBrowserMonkeyMode);
			e81.Label = _z82;
			e81.PageType = typeof(ValrolioSettingsChoiceShortPage);
			e81.Detail = _z83;
			g74.Add(e81);
			e72.Model = g74;
			g30.Add(e72);
			ValrolioSettingsNodeDebug e84 = new ValrolioSettingsNodeDebug();
			e84.Label = _z85;
			ZDataListArray g86 = new ZDataListArray();
			ValrolioSettingsNodeDebug e87 = new ValrolioSettingsNodeDebug();
			e87.NodeType = typeof(SetZLogDestinations);
			e87.Label = _z88;
			e87.PageType = typeof(ValrolioSettingsChoiceShortPage);
			g86.Add(e87);
			e84.Model = g86;
			g30.Add(e84);
			e29.Model = g30;
			g03.Add(e29);
			// The root model is assigned last, after the whole tree is built.
			base.Model = g03;
		}
		private static readonly ZString _z27 = new ZString("Debug");
		private static readonly ZString _z30 = new ZString("Mirror");
		private static readonly ZString _z31 = new ZString("Mirror mode launching...");
		private static readonly ZString _z32 = new ZString("After you turn on Mirroring, make sure you are connected to the same WiFi network as your laptop.");
		private static readonly ZString _z34 = new ZString("MTP/IP Mode");
		private static readonly ZString _z35 = new ZString("Choose the networking communication mode you would like to use.");
		private static readonly ZString _z37 = new ZString("Video Play Mode");
		private static readonly ZString _z38 = new ZString("Enable or Disable Video Playback battery rundown mode.  Enabling this mode will cause endless video playback (passes in");
		private static readonly ZString _z40 = new ZString("Data Browser");
		private static readonly ZString _z41 = new ZString("DataBrowser");
		private static readonly ZString _z43 = new ZString("Launcher");
		private static readonly ZString _z45 = new ZString("Unit Tests");
		private static readonly ZString _z46 = new ZString("ValrolioUnitTests");
		private static readonly ZString _z48 = new ZString("Other Tests");
		private static readonly ZString _z52 = new ZString("API Tests");
		private static readonly ZString _z53 = new ZString("APITests");
		private static readonly ZString _z55 = new ZString("Battery Run-Down Test");
		private static readonly ZString _z56 = new ZString("PowerTest");
		private static readonly ZString _z58 = new ZString("Standalone Tests");
		private static readonly ZString _z59 = new ZString("StandaloneTests");
		private static readonly ZString _z61 = new ZString("Stress Tests");
		private static readonly ZString _z62 = new ZString("StressTests");
		private static readonly ZString _z64 = new ZString("Download Test");
		private static readonly ZString _z65 = new ZString("DownloadTest");
		private static readonly ZString _z67 = new ZString("Video Stress Tests");
		private static readonly ZString _z68 = new ZString("PlayVideoStress");
		private static readonly ZString _z70 = new ZString("More Tests");
		private static readonly ZString _z71 = new ZString("MoreTests");
		private static readonly ZString _z73 = new ZString("Monkey Land");
		private static readonly ZString _z76 = new ZString("Classic Monkey");
		private static readonly ZString _z77 = new ZString("This is the good old UI Monkey.  Waking him up will cause you to lose control of the device.\n\nAre you sure you want to start the Monkey?");
		private static readonly ZString _z79 = new ZString("Photos/Video Monkey");
		private static readonly ZString _z80 = new ZString("This monkey plays in the Photos/Video App only.  You'll loose control of your device.\n\nAre you sure you want to start the Monkey?");
		private static readonly ZString _z82 = new ZString("Music Monkey");
		private static readonly ZString _z83 = new ZString("This monkey plays in the Music Library App only.  You'll loose control of your device.\n\nAre you sure you want to start the Monkey?");
		private static readonly ZString _z85 = new ZString("Logs");
		private static readonly ZString _z88 = new ZString("ZLog Destination");
	}
}
