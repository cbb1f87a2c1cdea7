/*
 * Names the read-ahead scrolling list as a plain list type, adding nothing of its own.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class DataListGizmo : ReadAheadDataListGizmo
    {
    }
}
