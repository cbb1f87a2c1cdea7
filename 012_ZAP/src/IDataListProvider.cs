/// <summary>
/// Interface for pages that host a data list gizmo.
/// </summary>
public interface IDataListProvider
{
    /// <summary>
    /// The data list shown on the page.
    /// </summary>
    ZAP.Gizmos.DataListGizmo List
    {
        // The page can expose the data list gizmo it hosts, and callers can replace it.
        get;
        set;
    }
}
