using ZAP.Core;
using ZAP.Gizmos;


namespace Valrolio.Gizmos
{
/// <summary>
/// BrowserMenuItem class.
/// </summary>
public class BrowserMenuItem: INamedMenuItem
{
        #region Constructors
        public BrowserMenuItem()
        {
        }

        /// <summary>
        /// Minimal type constructor.
        /// </summary>
        public BrowserMenuItem(string name, string title, string page)
        {
                this.name = name;
                this.title = title;
                this.page = page;
        }

        /// <summary>
        /// <font color="green">HTML C#
        /// public BrowserMenuItem(string name, string title, string page, string key, string description, int childCount )</font>
        /// <BR> </BR>
        /// Full type constructor.
        /// </summary>
        public BrowserMenuItem(string name, string title, string page, string key, string description, int childCount )
        {
                this.name = name;
                this.title = title;
                this.page = page;
                this.key = key;
                this.description = description;
                this.childCount = childCount;
        }
        #endregion // Constructors

        #region Accessors

        /// <summary>
        /// <font color="green">HTML C#
        /// public string Name</font>
        /// <BR> </BR>
        /// Sets/gets Name.
        /// </summary>
        public string Name
        {
                set { name = value; }
                get { return name; }
        }

        /// <summary>
        /// <font color="green">HTML C#
        /// public string Title</font>
        /// <BR> </BR>
        /// Sets/gets Title.
        /// </summary>
        public string Title
        {
                set { title = value; }
                get { return title; }
        }

        /// <summary>
        /// <font color="green">HTML C#
        /// public string Page</font>
        /// <BR> </BR>
        /// Sets/gets Page.
        /// </summary>
        public string Page
        {
                set { page = value; }
                get { return page; }
        }

        /// <summary>
        /// <font color="green">HTML C#
        /// public string Key</font>
        /// <BR> </BR>
        /// Sets/gets Key.
        /// </summary>
        public string Key
        {
                set { key = value; }
                get { return key; }
        }

        /// <summary>
        /// <font color="green">HTML C#
        /// public int Index</font>
        /// <BR> </BR>
        /// Sets/gets Index.
        /// </summary>
        public int Index
        {
                set { index = value; }
                get { return index; }
        }
        
        /// <summary>
        /// <font color="green">HTML C#
        /// public string Description</font>
        /// <BR> </BR>
        /// Sets/gets Description.
        /// </summary>
        public string Description
        {
                set { description = value; }
                get { return description; }
        }

        public string Icon
        {
            // The icon path is built from the key with dots changed to underscores, e.g. key "a.b"
            // gives "categories/a_b.png". Without a key there is no icon.
            get { return ( key != null ) ? "categories/" + key.Replace('.', '_') + ".png" : null; }
    }

        #endregion // Accessors

        #region Member Functions

        /// <summary>
        /// <font color="green">HTML C#
        /// public bool IsParent()</font>
        /// <BR> </BR>
        /// Confirms that this BrowserMenuItem is a parent (root) item.
        /// </summary>
        /// <returns>
        ///           <font color="green">HTML C#
        ///           bool</font>
        /// </returns>
        public bool IsParent()
        {
                // An item is a parent only when childCount is above 0. Constructors that do not
                // set it leave 0, so those items are never parents.
                return ( childCount > 0 );
        }

        /// <summary>
        /// <font color="green">HTML C#
        /// public bool IsChild()</font>
        /// <BR> </BR>
        /// Confirms that this BrowserMenuItem is a child (leaf) item.
        /// </summary>
        /// <returns>
        ///           <font color="green">HTML C#
        ///           bool</font>
        /// </returns>
        public bool IsChild()
        {
                // An item is a child when its key contains a dot. This needs a non-null key.
                return ( key.IndexOf(".") == -1 ) ? false : true;
        }

        /// <summary>
        /// From IMenuItem.
        /// </summary>
        public void AttachTo(IBrowserPageGizmo list)
        {
                // Adds this item to the given page list.
                list.AddItem(this);
        }
        
        public override string ToString ()
        {
                // This needs a non-null title.
                return title.ToString();
        }

        #endregion // Member Functions

        #region Private Members
        private string name;            // UI name -- Resource.xml key
        private string title;           // Resource.xml text
        private string page;            // Atom service feed
        private string key;             // Cas2 category tree key
        private string description;     // Resource.xml text
        private int    childCount;
        private int index;
        #endregion // Private Members
} // BrowserMenuItem

} // Valrolio.Gizmos
