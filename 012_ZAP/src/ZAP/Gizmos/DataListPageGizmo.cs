/*
 * Provides a page that holds one list gizmo and a parent data item, and exposes the list's model
 * as the page's own. Reading Model gives null when no list is set. Setting Model forwards to
 * SetModel at index 0.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class DataListPageGizmo : PageGizmo, IDataListProvider
    {
        // DATA
        protected DataListGizmo list;
        protected IZDataItem parent;

        // METHODS
        public DataListGizmo List
        {
            get { return list; }
            set { list = value; }
        }

        public IZDataItem ParentDataItem
        {
            get { return parent; }
            set { parent = value; }
        }

        // METHODS
        public IZDataList Model
        {
            get
            {
                if (List != null)
                {
                    return List.Model;
                }
                return null;
            }
            set
            {
                SetModel(value, 0);
            }
        }

        /// <summary>
        /// Overridable hook that calls List with no null check, so a list must be assigned before
        /// any model is set.
        /// </summary>
        public virtual void SetModel(IZDataList dataList, int index)
        {
            List.SetModel(dataList, index);
        }
    }
}
