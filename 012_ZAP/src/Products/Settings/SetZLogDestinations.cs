/*
 * Builds a page with one SetZLogId child for each ZLog.ID value, each labelled with its enum name.
 * On activation, this node's PageType is copied to every child.
 */
using System;
using ZAP.Core;

namespace Products.Settings
{
    public class SetZLogDestinations : SettingsNode
    {
        public SetZLogDestinations()
        {
            ZDataListArray items = new ZDataListArray();
            foreach (object o in Enum.GetValues(typeof(ZLog.ID)))
            {
                SetZLogId node = new SetZLogId();
                node.LogId = (ZLog.ID)o;
                node.Label = new ZString(o.ToString());
                node.Detail = ZString.Format("Assign where log file \"{0}\" will go.", node.Label);

                items.Add(node);
            }

            Model = items;
        }


        public override void NodeActivated()
        {
            // Every Model item must be a SetZLogId, or the cast throws.
            for (int i=0;i<Model.Count;++i)
            {
                ((SetZLogId)Model[i]).PageType = PageType;
            }
        }
    }
}
