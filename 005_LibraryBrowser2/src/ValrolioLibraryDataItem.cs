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
	public class ValrolioLibraryDataItem : LibraryDataItem
	{
        ValrolioMediaConductor.MedialistContentType contentType = ValrolioMediaConductor.MedialistContentType.Normal;

		public ValrolioLibraryDataItem() : base()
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

		/// <summary>
		/// Plays through the Valrolio conductor, which learns the list's content type.
		/// </summary>
		public override bool PlayAt(ZMediaConductorModel mc, ZMediaConductorOptions mco, int index)
		{
			ZMediaListIterator iter = ZMediaList.IteratorFor(this.Model, index);
			if (iter == null)
				return false;
			((ValrolioMediaConductor)mc).PlayMedia(iter, contentType, mco);
			return true;
		}

		/// <summary>
		/// Always false, and the setter ignores the value.
		/// </summary>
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
			// No page loop is ever used; the page comes from GetPage.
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
            // The list's own empty text stays unless both an override and a text-status gizmo
            // exist.
            if (EmptyText != null && textGizmo != null)
			{
                textGizmo.EmptyText = EmptyText;
			}
			// The model is set last, after the title and empty text are in place.
			dl.List.Model = Model;
		}
	}
}
