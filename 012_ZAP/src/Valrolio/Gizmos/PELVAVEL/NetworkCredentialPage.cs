/*
 * Defines four full-screen network gizmos: a page for typing a secret network credential, an alert
 * for entering an access point's key, an alert listing networks to choose from, and a radio-off
 * status page. The two entry screens share one layout: background, title bar, title, instructions,
 * a secret text entry, an on-screen keyboard, and a TextEntryMenu linked to that keyboard. Both
 * alerts take their content in HandleModelUpdate: each casts the model to its args type, fills its
 * gizmos and only then calls the base. The listing alert builds one AccessPointItemView per list
 * item through its OnCreateItem handler.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

using Products.Gizmos;

namespace Valrolio.Gizmos.PELVAVEL
{
	//--------------------------------------------------------------------
	/// <summary>
	/// A page for entering network password or other active key.
	/// </summary>
	public class NetworkCredentialPage : PageGizmo
	{
		public readonly TextGizmo                 PageTitle   = new TextGizmo();
		public readonly TextGizmo                 Explanation = new TextGizmo();
		public readonly TextInputGizmo            Entry       = new TextInputGizmo();
		public readonly KeyboardGizmo             Keyboard    = new KeyboardGizmo();
		/// <summary>
		/// Image given to the keyboard as its Selection.
		/// </summary>
		private static readonly ZString           _z11 = new ZString(@"/PELVAVEL/Network_RIM_Key_BUTTON_blur.png");
		/// <summary>
		/// Comma-separated names of the keyboard layouts handed to the on-screen keyboard: lower
		/// case, upper case, and numbers with symbols.
		/// </summary>
		private static readonly ZString           _z13 = new ZString("ValrolioLowerCase,ValrolioUpperCase,ValrolioNumberSymbol");
		/// <summary>
		/// _z03 and _z05 hold the same rectangle, so the title text lies exactly over the title bar
		/// image; change both together to move the bar.
		/// </summary>
		private static readonly ZRectangle        _z03 = new ZRectangle( 0, 69, 1280, 35);
		private static readonly ZRectangle        _z05 = new ZRectangle( 0, 69, 1280, 35);
		private static readonly ZRectangle        _z07 = new ZRectangle( 0,112, 1280, 35);
		private static readonly ZRectangle        _z09 = new ZRectangle(12,154, 210, 35);
		/// <summary>
		/// The keyboard area is 487 tall from y 185, ending at 672, above the TextEntryMenu band,
		/// which starts at 695.
		/// </summary>
		private static readonly ZRectangle        _z12 = new ZRectangle( 0,185, 1280,487);

		public NetworkCredentialPage()
		{
			ImageGizmo        bg = new ImageGizmo();
			ImageGizmo        tb = new ImageGizmo();
			// The background, title bar and menu are locals: they are attached, but nothing
			// outside the constructor can reach them.
			TextEntryMenu     menu = new TextEntryMenu();

		//--------------------------------------------------------------------
		// Initialize the gizmos.

			Bounds             = ValrolioStyles.FullScreen;

			bg.Image           = ValrolioStyles.StaticBackground;
			bg.Bounds          = ValrolioStyles.FullScreen;

			tb.Image           = ValrolioStyles.TitleBar;
			tb.Bounds          = _z03;

			PageTitle.Bounds   = _z05;
			PageTitle.Style    = ValrolioStyles.Title;

			Explanation.Bounds = _z07;
			Explanation.Style  = ValrolioStyles.PageInstructions;

			Entry.Bounds       = _z09;
			Entry.Align        = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
			Entry.Ellipsis     = ZAlign.None;
			Entry.LargeSize    = 20;
			Entry.SmallSize    = 14;
			Entry.Color        = ValrolioStyles.DarkBlue;
			Entry.TextEffect   = TextStyle.Effect.Shadow;
			Entry.ShadowSize   = 1;
			Entry.LineGap      = - 3;
			// Both credential screens mark their entry as Secret.
			Entry.Secret       = true;

			Keyboard.TextSize    = 20;
			Keyboard.Selection   = _z11;
			Keyboard.Bounds      = _z12;
			Keyboard.Keyboards   = _z13;
			Keyboard.TextColor   = ValrolioStyles.DarkBlue;
			Keyboard.OutlineSize = 0;
			// Links the menu to this page's keyboard. TextEntryMenu, defined alongside
			// RequestConfirmation, gives its base its left tab's label as NextKeyboardLabel and
			// its right tab as DoneGizmo.
			menu.Keyboard        = Keyboard;
		//--------------------------------------------------------------------
		// Attach the gizmos.

			bg.AttachTo(this);
			tb.AttachTo(this);
			PageTitle.AttachTo(this);
			Explanation.AttachTo(this);
			Entry.AttachTo(this);
			Keyboard.AttachTo(this);
			menu.AttachTo(this);
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// The alert used to enter the key of a network access point.
	/// </summary>
	public class NetworkKeyAlert : AlertGizmo
	{
		public readonly TextGizmo             PageTitle   = new TextGizmo();
		public readonly TextGizmo             Explanation = new TextGizmo();
		public readonly KeyboardGizmo         Keyboard    = new KeyboardGizmo();
		/// <summary>
		/// Unlike the credential page's TextInputGizmo, this entry also receives the alert's args
		/// in HandleModelUpdate.
		/// </summary>
		public readonly NetworkValueEntryGizmo Entry       = new NetworkValueEntryGizmo();
		private static readonly ZString       _z08 = new ZString(@"/PELVAVEL/Network_RIM_Key_BUTTON_blur.png");
		private static readonly ZString       _z10 = new ZString("ValrolioLowerCase,ValrolioUpperCase,ValrolioNumberSymbol");
		/// <summary>
		/// The title bar and the title share this one rectangle, 35 high from y 79, so the text
		/// sits on the bar.
		/// </summary>
		private static readonly ZRectangle    _z03 = new ZRectangle(   0,  79, 1280,  35);
		private static readonly ZRectangle    _z06 = new ZRectangle(   0, 122, 1280,  35);
		private static readonly ZRectangle    _z09 = new ZRectangle(   0, 195, 1280, 477);
		private static readonly ZRectangle    _z12 = new ZRectangle(  12, 164, 210,  35);

		public NetworkKeyAlert()
		{
			ImageGizmo        bg = new ImageGizmo();
			ImageGizmo        tb = new ImageGizmo();
			TextEntryMenu     menu = new TextEntryMenu();
		//--------------------------------------------------------------------
		// Initialize the gizmos.

			Bounds              = ValrolioStyles.FullScreen;
			// The Right button accepts and the Home button cancels; NetworkCredentialPage sets
			// neither.
			AcceptButton        = ZButton.Right;
			CancelButton        = ZButton.Home;

			bg.Image            = ValrolioStyles.StaticBackground;
			bg.Bounds           = ValrolioStyles.FullScreen;

			tb.Image            = ValrolioStyles.TitleBar;
			tb.Bounds           = _z03;

			PageTitle.Bounds    = _z03;
			PageTitle.Text      = ValrolioGizmoStrings.EnterNetworkKey;
			PageTitle.Style     = ValrolioStyles.Title;

			Explanation.Bounds  = _z06;
			Explanation.Style   = ValrolioStyles.PageInstructions;

			Keyboard.TextSize    = 20;
			Keyboard.Selection   = _z08;
			Keyboard.Bounds      = _z09;
			Keyboard.Keyboards   = _z10;
			Keyboard.TextColor   = ValrolioStyles.DarkBlue;
			Keyboard.OutlineSize = 0;

			Entry.Bounds        = _z12;
			Entry.Align         = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
			Entry.Ellipsis      = ZAlign.None;
			Entry.LargeSize     = 20;
			Entry.SmallSize     = 14;
			// These three limits are set only here; the credential page leaves its entry's
			// equivalents at their defaults.
			Entry.SizeThreshold = 10;
			Entry.HardWrapLimit = 16;
			Entry.LengthLimit   = 64;
			Entry.Color         = ValrolioStyles.DarkBlue;
			Entry.TextEffect    = TextStyle.Effect.Shadow;
			Entry.ShadowSize    = 1;
			// A tighter line gap than the credential page's -3, applied to wrapped lines of the
			// key.
			Entry.LineGap       = - 6;
			Entry.Secret        = true;

			menu.Keyboard        = Keyboard;
		//--------------------------------------------------------------------
		// Attach the gizmos.

			bg.AttachTo(this);
			tb.AttachTo(this);
			PageTitle.AttachTo(this);
			Explanation.AttachTo(this);
			Keyboard.AttachTo(this);
			Entry.AttachTo(this);
			menu.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			// The model must be a NetworkKeyAlertArgs, or the cast throws InvalidCastException.
			// The instructions and the starting key text come from the args. The same args object
			// goes to the entry both as EntryArgs and as ValueEntryInterface. The base call comes
			// only after the gizmos are filled.
			NetworkKeyAlertArgs p  = (NetworkKeyAlertArgs)model;

			Explanation.Text       = p.Instructions;
			// The entry starts out holding the access point's current Key rather than being
			// cleared.
			Entry.Text             = p.AccessPoint.Key;
			Entry.EntryArgs        = p;
			Entry.ValueEntryInterface = p;

			base.HandleModelUpdate();
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// The alert used to display a list of logical networks that an
	/// access point may be associated with.
	/// </summary>
	public class NetworkListingAlert : NetworkListingAlertBase
	{
		public readonly TextGizmo             PageTitle = new TextGizmo();
		private readonly ValrolioDataListGizmo _g00      = new ValrolioDataListGizmo();
		public readonly ValrolioScrollbarGizmo Scroller  = new ValrolioScrollbarGizmo();
		/// <summary>
		/// Name given to the menu background gizmo below.
		/// </summary>
		private static readonly ZString       _z08 = new ZString(@"Gizmo_ValrolioMenuBackground");
		private static readonly ZRectangle    _z04 = new ZRectangle(     0,    80, 1280,  35);
		private static readonly ZRectangle    _z06 = new ZRectangle( 10000, 10156,    1,  35);
		/// <summary>
		/// The same 0,195,1280×477 area that NetworkKeyAlert gives its keyboard.
		/// </summary>
		private static readonly ZRectangle    _z09 = new ZRectangle(     0,   195, 1280, 477);

		public NetworkListingAlert()
		{
			ImageGizmo           bg = new ImageGizmo();
			ImageGizmo           tb = new ImageGizmo();
			ValrolioMenuBackground menu = new ValrolioMenuBackground();

			// Every row of the list is built by CreateItemHandler_0.
			_g00.OnCreateItem     += CreateItemHandler_0;
		//--------------------------------------------------------------------
		// Initialize the gizmos.

			Bounds        = ValrolioStyles.FullScreen;
			CancelButton  = ZButton.Home;

			bg.Image      = ValrolioStyles.StaticBackground;
			bg.Bounds     = ValrolioStyles.FullScreen;

			tb.Image      = ValrolioStyles.TitleBar;
			tb.Bounds     = _z04;

			PageTitle.Text   = ValrolioGizmoStrings.ChooseNetwork;
			PageTitle.Bounds = _z06;
			PageTitle.Style  = ValrolioStyles.Title;

			// The list is linked to the public Scroller field, which is attached to the page
			// separately.
			_g00.Scrollbar = Scroller;
			menu.Name      = _z08;
			menu.Bounds    = _z09;
		//--------------------------------------------------------------------
		// Attach the gizmos.

			bg.AttachTo(this);
			tb.AttachTo(this);
			PageTitle.AttachTo(this);
			_g00.AttachTo(this);
			Scroller.AttachTo(this);
			menu.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			// The model must be a NetworkListingAlertArgs. Its own Model becomes the list's data,
			// so every item in it gets one AccessPointItemView row.
			NetworkListingAlertArgs a = (NetworkListingAlertArgs)model;

			_g00.Model = a.Model;

			base.HandleModelUpdate();
		}

		/// <summary>
		/// Ignores the item and returns a new AccessPointItemView each time; the row's content is
		/// left to that view.
		/// </summary>
		private DataItemGizmo CreateItemHandler_0(IZDataItem item)
		{
			DataItemGizmo         giz = new AccessPointItemView();
			return giz;
		}
	}
}

namespace ZAP.GZC
{
	/// <summary>
	/// A fixed 1280×800 status page: a centred RadioOff animation with a wrapped white label below
	/// it.
	/// </summary>
	public sealed class NetworkStatusGizmo_pelvavel : PageGizmo
	{
		private static readonly ZString       _z03 = new ZString("RadioOff");
		private static readonly ZString       _z05 = new ZString("label");
		private static readonly ZRectangle    _z02 = new ZRectangle(0, 0, 1280, 800);
		private static readonly ZRectangle    _z04 = new ZRectangle(0, 0, 1280, 735);
		private static readonly ZRectangle    _z06 = new ZRectangle(0, 160, 1280, 576);

		public NetworkStatusGizmo_pelvavel()
		{
			AnimatingImageGizmo   RadioOff = new AnimatingImageGizmo();
			TextGizmo             label = new TextGizmo();
			Bounds        = _z02;
			RadioOff.Name = _z03;
			RadioOff.Align = ZAlign.Center;
			// Go is set at construction, so nothing else has to start the animation.
			RadioOff.Go          = true;
			RadioOff.Bounds = _z04;
			// Both gizmos are locals identified only by their names, "RadioOff" and "label"; this
			// class sets no label text.
			label.Name            = _z05;
			// The label spans y 160 to 736, wraps long text and aligns it to the top of that band.
			label.Bounds           = _z06;
			label.Align           = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
			label.Size            = 22;
			label.Color           = (uint)ZColors.White;

			RadioOff.AttachTo(this);
			label.AttachTo(this);
		}

		/// <summary>
		/// Static factory that returns a new instance on every call.
		/// </summary>
		public static Gizmo MakeGizmos()
		{
			return new NetworkStatusGizmo_pelvavel();
		}
	}
}
