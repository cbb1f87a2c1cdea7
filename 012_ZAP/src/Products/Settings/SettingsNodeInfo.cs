/*
 * Base node for settings pages that show rows of information: Info holds the rows, and subclasses
 * override UpdateInfo to refill their values, since the version here does nothing.
 */
using ZAP.Core;
using ZAP.MediaLibrary;

namespace Products.Settings
{
    public class SettingsNodeInfo : SettingsNode, ISettingsInfoProvider
    {
        // used to pad only the first SettingsInfo in SettingsPageInfo
        public int LineHeight;  
        
        private ZDataListArray info = new ZDataListArray();

        public SettingsNodeInfo()
        {
        }

        public ZDataListArray Info
        {
            get { return info; }
            set { info = value; }
        }

        public virtual void UpdateInfo()
        {
        }
    }
}
