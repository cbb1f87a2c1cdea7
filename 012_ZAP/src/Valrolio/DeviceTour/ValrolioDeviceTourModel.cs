/*
 * Builds the device tour: a data model that holds exactly four tour steps, and a full-screen page
 * that shows them. ValrolioDeviceTourModel fills a ZDataListArray with one ValrolioDeviceTourNode
 * per step. Each node carries a title string, a detail string and an image, and the model
 * publishes the array through its inherited Model property. ValrolioDeviceTourPage builds title,
 * detail and status text gizmos plus a Back tab and a Next tab, hands them to its base class's
 * slots and attaches them to itself.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

using Valrolio.Gizmos;

namespace Valrolio.DeviceTour
{
	//--------------------------------------------------------------------
	/// <summary>
	/// The sequence of device tour steps.
	/// </summary>
	public class ValrolioDeviceTourModel : DataListGizmo
	{
		public ValrolioDeviceTourModel()
		{
			// The array keeps steps in the order they are added here (01, 03, 06, 08). To insert
			// or reorder a step, add its node at the matching position before Model is assigned.
			ZDataListArray seq     = new ZDataListArray();

			ValrolioDeviceTourNode step01 = new ValrolioDeviceTourNode();
			step01.PageTitle        = ValrolioDeviceTourStrings.Tour01Title;
			step01.Detail           = ValrolioDeviceTourStrings.Tour01Detail;
			step01.Image            = ValrolioDeviceTourStyles.Image01;
			seq.Add(step01);

			ValrolioDeviceTourNode step03 = new ValrolioDeviceTourNode();
			step03.PageTitle        = ValrolioDeviceTourStrings.Tour03Title;
			step03.Detail           = ValrolioDeviceTourStrings.Tour03Detail;
			step03.Image            = ValrolioDeviceTourStyles.Image03;
			seq.Add(step03);

			ValrolioDeviceTourNode step06 = new ValrolioDeviceTourNode();
			step06.PageTitle        = ValrolioDeviceTourStrings.Tour06Title;
			step06.Detail           = ValrolioDeviceTourStrings.Tour06Detail;
			step06.Image            = ValrolioDeviceTourStyles.Image06;
			seq.Add(step06);

			ValrolioDeviceTourNode step08 = new ValrolioDeviceTourNode();
			step08.PageTitle        = ValrolioDeviceTourStrings.Tour08Title;
			step08.Detail           = ValrolioDeviceTourStrings.Tour08Detail;
			step08.Image            = ValrolioDeviceTourStyles.Image08;
			seq.Add(step08);

			// Model is set once, after every step is in the array, so the four-step sequence
			// arrives in a single assignment.
			Model                     = seq;
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// A page for stepping through a sequence of
	/// device tour instructions.
	/// </summary>
	public class ValrolioDeviceTourPage : ValrolioDeviceTourPageGizmo
	{
		/// <summary>
		/// These three text gizmos are the same instances handed to Title2, Detail and Status in
		/// the constructor. The base class reaches them through those slots, while this class sets
		/// their bounds and style.
		/// </summary>
		public readonly TextGizmo               theTitle  = new TextGizmo();
		public readonly TextGizmo               theDetail = new TextGizmo();
		public readonly TextGizmo               theStatus = new TextGizmo();
		/// <summary>
		/// The left tab says Back but uses the asset named in BackButtonAsset, and the right tab says
		/// Next but uses NextButtonAsset; which asset goes with which tab is set by these constant names.
		/// </summary>
		public readonly Gizmo_0                 theLeftTab  = new Gizmo_0();
		public readonly Gizmo_1                 theRightTab = new Gizmo_1();
		private static readonly ZString       BackButtonAsset = new ZString(@"ValrolioDeviceTourBackButton");
		private static readonly ZString       NextButtonAsset = new ZString(@"ValrolioDeviceTourNextButton");
		/// <summary>
		/// Both tabs sit on the same row, from y 546 to 598 (546 + 52); the Back tab starts at the
		/// left edge, x 0.
		/// </summary>
		private static readonly ZRectangle    BackTabBounds = new ZRectangle(   0, 546,  200, 52);
		/// <summary>
		/// Shared by both tabs: a 0,0 origin and the tab's full 200×52 size.
		/// </summary>
		private static readonly ZRectangle    TabImageBounds = new ZRectangle(   0,   0,  200, 52);
		/// <summary>
		/// The label band runs from 12 to 38 inside the 52-high tab and is 200 wide, matching the
		/// tab so centred text spans the whole button.
		/// </summary>
		private static readonly ZRectangle    BackLabelBounds = new ZRectangle(   0,  12,  200, 26);
		/// <summary>
		/// 1080 + 200 = 1280, so the Next tab's right edge meets the right edge of a 1280-wide
		/// screen.
		/// </summary>
		private static readonly ZRectangle    NextTabBounds = new ZRectangle(1080, 546,  200, 52);
		private static readonly ZRectangle    NextLabelBounds = new ZRectangle(   0,  12,  200, 26);

		public ValrolioDeviceTourPage()
		{
			Bounds                    = ValrolioStyles.FullScreen;
			Title2                    = theTitle;
			Detail                    = theDetail;
			Status                    = theStatus;
			// The tab instances are passed as they are, so the Back and Next visuals built in
			// Gizmo_0 and Gizmo_1 are the ones the base class holds as its left and right tabs.
			LeftTab                   = theLeftTab;
			RightTab                  = theRightTab;

			theTitle.Bounds           = ValrolioDeviceTourStyles.DeviceTourTitleBounds;
			theTitle.Style            = ValrolioDeviceTourStyles.DeviceTourTitle;

			theDetail.Bounds          = ValrolioDeviceTourStyles.DeviceTourDetailBounds;
			theDetail.Style           = ValrolioDeviceTourStyles.DeviceTourDetail;

			theStatus.Bounds          = ValrolioDeviceTourStyles.DeviceTourStatusBounds;
			theStatus.Style           = ValrolioDeviceTourStyles.DeviceTourStatus;

			theTitle.AttachTo(this);
			theDetail.AttachTo(this);
			theStatus.AttachTo(this);
			theLeftTab.AttachTo(this);
			theRightTab.AttachTo(this);
		}

		public sealed class Gizmo_0 : Gizmo
		{
			public readonly TextGizmo               Label    = new TextGizmo();
			public Gizmo_0()
			{
				// The image is a local; only the label is exposed as a field, so callers can reach
				// the tab's text but not its image.
				ImageGizmo                            Image    = new ImageGizmo();

				// A nested class can read the outer page's private static fields, so all tab
				// geometry and asset names stay on ValrolioDeviceTourPage.
				Bounds           = BackTabBounds;

				Image.AssetName  = BackButtonAsset;
				Image.Bounds     = TabImageBounds;

				Label.Text       = ValrolioDeviceTourStrings.Back;
				Label.Size        = 14;
				Label.Align       = ZAlign.Center;
				Label.Bounds      = BackLabelBounds;

				Image.AttachTo(this);
				Label.AttachTo(this);
			}

		}

		public sealed class Gizmo_1 : Gizmo
		{
			public readonly TextGizmo             Label    = new TextGizmo();
			public Gizmo_1()
			{
				ImageGizmo                          Image    = new ImageGizmo();

				Bounds           = NextTabBounds;

				Image.AssetName  = NextButtonAsset;
				Image.Bounds     = TabImageBounds;

				Label.Text       = ValrolioDeviceTourStrings.Next;
				Label.Size        = 14;
				Label.Align       = ZAlign.Center;
				Label.Bounds      = NextLabelBounds;

				Image.AttachTo(this);
				Label.AttachTo(this);
			}

		}
	}
}
