namespace Valrolio.DeviceTour
{
    /// <summary>
    /// Node whose pages are built as ValrolioDeviceTourPage by default.
    /// </summary>
    public class ValrolioDeviceTourNode : global::Products.DeviceTour.DeviceTourNode
    {
        public ValrolioDeviceTourNode()
        {
            this.PageType = typeof(ValrolioDeviceTourPage);
        }
    }
}
