/*
 * Shows or hides a text view that reports a list's state. It shows the error text when the list
 * reports an error and has no items. It shows the empty text when the list is ready, or reports no
 * status, and has no items. It stays hidden otherwise.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class DataStatusTextGizmo : TextGizmo, IDataStatusGizmo
    {
        public ZString EmptyText = new ZString("This list is empty.");
        public ZString ErrorText = new ZString("This list is temporarily unavailable.\nPlease try again later.");

        public void SetState(IZDataList list)
        {
            // A list that doesn't implement IZDataState skips the first two branches and is judged
            // by its count alone; a null list always ends hidden.
            IZDataState x = list as IZDataState;
            if (x != null && x.Status == ZDataStatus.Error)
            {
                if (list != null && list.Count == 0)
                {
                    this.Text = ErrorText;
                    this.Visible = true;
                }
                else
                {
                    this.Visible = false;
                }
            }
            else if (x != null && x.Status != ZDataStatus.Ready)
            {
                this.Visible = false;
            }
            else if (list != null && list.Count == 0)
            {
                this.Text = EmptyText;
                this.Visible = true;
            }
            else
            {
                this.Visible = false;
            }
        }
    }
}
