/*
 * Builds the artist search screen: a text box and an on-screen keyboard on top, hint texts under
 * them, and a scrollable match list with a no-results message. The constructor hands these child
 * gizmos to the SearchPageGizmo base through Keys, SearchText, TipText, MatchText, HelpText and
 * List. The list builds one row per item through CreateItemHandler. Dictionary entries become
 * highlighted match rows, and other items become a row that offers the typed term itself. Both row
 * kinds end by calling SearchArtist on the app instance, with a different flag.
 */
using Valrolio.Gizmos;
using Products.Gizmos;
using ZAP.Core;
using ZAP.Dictionary;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace GetMoreMusic2.PELVAVEL {
	internal class ArtistSearchPage : SearchPageGizmo {
		private static readonly ZRectangle _r1 = new ZRectangle(0, 0, 584, 560);

		private static readonly ZRectangle _r2 = new ZRectangle(0, 19, 584, 513);

		private static readonly ZRectangle _r4 = new ZRectangle(20, 20, 512, 513);

		internal readonly DataListGizmo MatchList = new DataListGizmo();

		private static readonly ZString _k5 = "selection.png";

		internal readonly ValrolioScrollbarGizmo ScrollerBar = new ValrolioScrollbarGizmo();

		private static readonly ZString _k7 = "asset:/ValrolioCommon/ItemListScroll_ScrollbarBG.png";

		private static readonly ZRectangle _r8 = new ZRectangle(570, 13, -1, 500);

		private static readonly ZString _k9 = "asset:/ValrolioCommon/ItemListScroll_Scrollbar.png";

		internal readonly ValrolioDataStatusTextGizmo EmptyText = new ValrolioDataStatusTextGizmo();

		internal readonly Gizmo_0 Input = new Gizmo_0();

		internal readonly TextGizmo HelpMessage = new TextGizmo();

		private static readonly ZRectangle _r11 = new ZRectangle(0, 0, 584, 573);

		private static readonly ZString _k20 = "asset:/ValrolioCommon/SearchMain_InputBG.png";

		private static readonly ZRectangle _r13 = new ZRectangle(0, 255, 584, 71);

		private static readonly ZString _k24 = "asset:/ValrolioCommon/SearchMain_KeyboardBG.png";

		private static readonly ZString _k28 = ValrolioStyles.KeyboardAssetName;

		private static readonly ZString _k29 = ValrolioStyles.KeyboardSelectionAssetName;

		private static readonly ZRectangle _r19 = new ZRectangle(0, 0, 584, 330);

		private static readonly ZRectangle _r21 = new ZRectangle(0, 5, 584, 80);

		private static readonly ZRectangle _r23 = new ZRectangle(20, 0, 464, 80);

		private static readonly ZRectangle _r25 = new ZRectangle(0, 90, 584, 150);

		private static readonly ZRectangle _r27 = new ZRectangle(0, 0, 584, 150);

		private static readonly ZRectangle _r31 = new ZRectangle(28, 244, 528, 24);

		private static readonly ZRectangle _r33 = new ZRectangle(28, 244, 528, 24);

		/// <summary>
		/// Rows are 33 pixels tall to match MatchList.LineHeight. The 1-pixel separator in _r37
		/// starts at y 32 and fills the last pixel row, since 32 + 1 = 33.
		/// </summary>
		private static readonly ZRectangle _r34 = new ZRectangle(30, 0, 494, 33);

		private static readonly ZRectangle _r37 = new ZRectangle(30, 32, 494, 1);

		internal ArtistSearchPage() {
			Bounds = _r1;
			Title = GetMoreMusicStrings.SearchArtists;
		
			// These assignments point the base class's properties at widgets owned by Input and by
			// this page. The widgets themselves are attached to the gizmo tree further down.
			Keys = Input.Keyboard;
			SearchText = Input.SearchTerm;
			TipText = Input.TipText;
			MatchText = Input.MatchText;
			HelpText = HelpMessage;
		
			List = MatchList;

			ColorGizmo gizmo0 = new ColorGizmo();
			gizmo0.Color = ValrolioStyles.White;
			gizmo0.Bounds = _r2;
			gizmo0.AttachTo(this);

			// Rows come from CreateItemHandler, and LineHeight 33 matches the 33-pixel row
			// rectangle that both row types use.
			MatchList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler);
			MatchList.LineHeight = 33;
			MatchList.Bounds = _r4;
			MatchList.Selection = _k5;
			MatchList.ReadAhead = false;
			MatchList.ShowSelection = false;
			MatchList.Scrollbar = ScrollerBar;
			MatchList.StatusGizmo = EmptyText;
			MatchList.AttachTo(this);
		
			ScrollerBar.BackgroundName = _k7;
			ScrollerBar.Bounds = _r8;
			ScrollerBar.CarName = _k9;
			ScrollerBar.AttachTo(this);

			EmptyText.EmptyText = GetMoreMusicStrings.NoResultsMessage;
			EmptyText.Bounds = _r11;
			EmptyText.Style = ValrolioStyles.ListItemTitle;
			EmptyText.AttachTo(this);

			Input.AttachTo(this);

			HelpMessage.Text = GetMoreMusicStrings.SearchHelpText;
			HelpMessage.Bounds = _r13;
			HelpMessage.Style = ValrolioStyles.HelpStyle;
			HelpMessage.AttachTo(this);
		}

		/// <summary>
		/// Picks a row type for each item. A ZDictionaryEntry gets the match row, and every other
		/// item gets DataItemGizmo_2, which casts its model to ExplicitSearchDataItem, so the list
		/// must hold only these two item types.
		/// </summary>
		private DataItemGizmo CreateItemHandler(IZDataItem item) {
			if(item is ZDictionaryEntry) return new DataItemGizmo_1();
			else return new DataItemGizmo_2();
		}

		/// <summary>
		/// Groups the search field, the keyboard, their two background images and the two hint
		/// texts into one gizmo, which the outer page exposes as Input and attaches as a unit.
		/// </summary>
		internal sealed class Gizmo_0 : Gizmo {
			internal readonly TextBoxGizmo SearchTerm = new TextBoxGizmo();

			internal readonly KeyboardGizmo Keyboard = new KeyboardGizmo();

			internal readonly TextGizmo MatchText = new TextGizmo();

			internal readonly TextGizmo TipText = new TextGizmo();

			internal Gizmo_0() {
				Bounds = _r19;

				ImageGizmo gizmo0 = new ImageGizmo();
				gizmo0.AssetName = _k20;
				gizmo0.Bounds = _r21;
				gizmo0.AttachTo(this);

				SearchTerm.Bounds = _r23;
				SearchTerm.Style = ValrolioStyles.TermStyle;
				SearchTerm.CursorColor = ValrolioStyles.DarkBlue;
				SearchTerm.ShowCursor = true;
				SearchTerm.AttachTo(this);

				ImageGizmo gizmo1 = new ImageGizmo();
				gizmo1.AssetName = _k24;
				gizmo1.Bounds = _r25;
				gizmo1.AttachTo(this);

				Keyboard.Bounds = _r27;
				Keyboard.Keyboard = _k28;
				Keyboard.Selection = _k29;
				Keyboard.TextColor = 0xFF003366;
				Keyboard.OutlineSize = 0;
				Keyboard.AttachTo(this);
		
				MatchText.Bounds = _r31;
				MatchText.Color = 0xFF4D4D7A;
				MatchText.Style = ValrolioStyles.HintLeftStyle;
				MatchText.AttachTo(this);

				// TipText starts hidden with the browse-list hint. Nothing in this class shows it;
				// the outer page passes it to the base as TipText.
				TipText.Text = GetMoreMusicStrings.BrowseListText;
				TipText.Bounds = _r33;
				TipText.Style = ValrolioStyles.HintRightStyle;
				TipText.Visible = false;
				TipText.AttachTo(this);
			}
		}

		/// <summary>
		/// Match row for a dictionary entry: a TextMatchGizmo draws the entry using MatchStyle and
		/// MatchColor, above a white 1-pixel rule.
		/// </summary>
		internal sealed class DataItemGizmo_1 : DataItemGizmo {
			private readonly TextMatchGizmo _g34 = new TextMatchGizmo();

			internal DataItemGizmo_1() {
				_g34.Bounds = _r34;
				_g34.MatchColor = ValrolioStyles.MatchColor;
				_g34.Style = ValrolioStyles.MatchStyle;
				_g34.AttachTo(this);

				ColorGizmo gizmo0 = new ColorGizmo();
				gizmo0.Color = ValrolioStyles.White;
				gizmo0.Bounds = _r37;
				gizmo0.AttachTo(this);
			}

			public override void HandleModelUpdate() {
				ZDictionaryEntry entry = (ZDictionaryEntry) model;
				_g34.Entry = entry;
			}

			/// <summary>
			/// Searches on the entry's Label and passes true, where the typed-term row passes
			/// false.
			/// </summary>
			public override void HandleSelect() {
				GetMoreMusicApp.Instance.SearchArtist(Model.Label, true);
			}
		}

		/// <summary>
		/// Fallback row that offers the typed term itself. Its text is ForceSearchLabelFormat
		/// filled with the item's Term, drawn in the hint style.
		/// </summary>
		internal sealed class DataItemGizmo_2 : DataItemGizmo {
			private readonly TextGizmo _g38 = new TextGizmo();

			internal DataItemGizmo_2() {
				_g38.Bounds = _r34;
				_g38.Style = ValrolioStyles.HintLeftStyle;
				_g38.AttachTo(this);

				ColorGizmo gizmo0 = new ColorGizmo();
				gizmo0.Color = ValrolioStyles.White;
				gizmo0.Bounds = _r37;
				gizmo0.AttachTo(this);
			}

			public override void HandleModelUpdate() {
				ExplicitSearchDataItem model = (ExplicitSearchDataItem) this.model;
				_g38.Text = ZString.Format(GetMoreMusicStrings.ForceSearchLabelFormat, model.Term);
			}

			public override void HandleSelect() {
				ExplicitSearchDataItem model = (ExplicitSearchDataItem) this.model;
				GetMoreMusicApp.Instance.SearchArtist(model.Term, false);
			}
		}
	}
}
