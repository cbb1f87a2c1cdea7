namespace ZAP.Core
{
    /// <summary>
    /// This interface is implemented by all entities which are capable of posting events
    /// to event consumers
    /// </summary>
    public interface IZEventDispatcher
    {
        /// <summary>
        /// Post an ZEvent to its consumers
        /// </summary>
        void PostEvent(ZEvent evt);
    }
}
