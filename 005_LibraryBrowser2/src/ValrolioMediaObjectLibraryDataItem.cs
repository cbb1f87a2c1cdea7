/*
 * Wraps a single media object as a library entry that opens a plain library browser page, never
 * loops and offers no page loop. GetPage creates the page, and InitializePage then sets its
 * parent, title, empty text and list model.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using Valrolio.MediaConductor;
using LibraryCommon;
using LibraryBrowser2.PELVAVEL;

namespace LibraryBrowser2
{
	public class ValrolioMediaObjectLibraryDataItem : MediaObjectLibraryDataItem
	{
        /// <summary>
        /// This field is not initialized here, so it starts at the enum's default value, whereas
        /// ValrolioLibraryDataItem starts at Normal.
        /// </summary>
        ValrolioMediaConductor.MedialistContentType contentType;

		public ValrolioMediaObjectLibraryDataItem(ZMediaObject mo) : base(mo)
		{
		}

		public ValrolioMediaConductor.MedialistContentType ContentType
		{
			get
			{
                return contentType;        
			}
			set
			{
                contentType = value;
            }
        }

		public override bool PageLooping
		{
			get
			{
                // Valrolio never loops.
                return false;
			}
			set
			{
                // Noop.
            }
        }

        /// <summary>
        /// Gets a library browser page.
        /// </summary>
		public override PageGizmo GetPage()
		{
			LibraryBrowserDataPage pg = new LibraryBrowserDataPage();
			this.InitializePage(pg);
			return pg;
		}

        /// <summary>
        /// Gets a library browser page.
        /// Valrolio doesn't show page loop no more.
        /// </summary>
		public override PageLoopGizmo GetPageLoop(IZDataList list)
		{
			return null;
		}

        /// <summary>
        /// Initialize a library page.
        /// </summary>
        protected override void InitializePage(DataListPageGizmo p)
		{
			DataListPageGizmo dl = (DataListPageGizmo)p;
			dl.ParentDataItem = this;
            dl.Title = Label;
            DataStatusTextGizmo textGizmo = dl.List.StatusGizmo as DataStatusTextGizmo;
            // The empty text is copied only when the item defines one and the list's status gizmo
            // is a DataStatusTextGizmo; otherwise the page keeps its own.
            if (EmptyText != null && textGizmo != null)
			{
                textGizmo.EmptyText = EmptyText;
			}
			// The model is assigned last, after the parent, title and empty text are set on the
			// page.
			dl.List.Model = Model;
		}
	}
}
