using System;
using System.Collections.Generic;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Utils;

namespace ZAP.Gizmos
{
    /// <summary>
    /// DrawerItemGizmo is essentially just a glorified DataItemGizmo with an Apparate
    /// call into init and the Disapparate call into destroy. The init is called
    /// before the base class apparates the gizmo.
    /// </summary>
    public class DrawerItemGizmo : DataItemGizmo
    {
        public DrawerItemGizmo()
        {

        }

        /// <summary>
        /// Init runs before the base apparates, so the option can set up its data before the item
        /// is displayed.
        /// </summary>
        override public void Apparate()
        {
            // The model must be a DrawerOption; any other model throws an InvalidCastException
            // here and in Disapparate.
            DrawerOption option = (DrawerOption)model;
            option.Init();
            base.Apparate();
        }

        override public void Disapparate()
        {
            DrawerOption option = (DrawerOption)model;
            option.Destroy();
            base.Disapparate();
        }

        /// <summary>
        /// Left empty, so model changes do not redraw the item.
        /// </summary>
        public override void HandleModelUpdate()
        {
        }
    }

    /// <summary>
    /// A drawer option that can be added to DrawerPageGizmo. This can have either children
    /// (added when opened) or an action.  If the action is null, then there are children in the model.
    /// If there are no children, then the action is used.  If the action is used, then the
    /// action is invoked with the option's data.
    /// </summary>
    public class DrawerOption : ZDataItem
    {
        public delegate void ActionDelegate(object data);

        public DrawerOption(ZString optionLabel) : base(optionLabel)
        {

        }

        public DrawerOption(ZString optionLabel, ZString drawerLabel) : base(optionLabel)
        {
            this.drawerLabel = drawerLabel;
        }

        public DrawerOption(ZString optionLabel, ActionDelegate action, object data) : base(optionLabel)
        {
            this.action = action;
            this.data = data;
        }

        public DrawerOption(ZString optionLabel, ActionDelegate action, object data, bool multiSelect) :
            base(optionLabel)
        {
            this.action = action;
            this.data = data;
            this.multiSelect = multiSelect;
        }

        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            set
            {
                multiSelect = value;
            }
        }

        public ActionDelegate Action
        {
            get
            {
                return action;
            }
            set
            {
                action = value;
            }
        }

        public object Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        /// <summary>
        /// Child options are kept as this item's data list model; null means there are no children
        /// yet.
        /// </summary>
        public IZDataList DrawerOptions
        {
            get
            {
                return Model;
            }
            set
            {
                Model = value;
            }
        }

        public int DrawerOptionSelectionIndex
        {
            get
            {
                return drawerOptionSelectionIndex;
            }
            set
            {
                drawerOptionSelectionIndex = value;
            }
        }

        public ZString DrawerLabel
        {
            get
            {
                return drawerLabel;
            }
            set
            {
                drawerLabel = value;
            }
        }

        public ZString OptionLabel
        {
            get
            {
                return Label;
            }
            set
            {
                Label = value;
            }
        }

        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        virtual public void Init()
        {
        }

        virtual public void Destroy()
        {
        }

        /// <summary>
        /// With no action set this does nothing, which is the case for an option that opens child
        /// options.
        /// </summary>
        virtual public void Perform()
        {
            if ( action != null )
            {
                action( data );
            }
        }

        public void AddOption(DrawerOption option)
        {
            // The child list is created on first use, so an option starts with a null
            // DrawerOptions.
            if ( Model == null )
            {
                Model = new ZDataListArray();
            }
            ZDataListArray array = (ZDataListArray)Model;
            array.Add(option);
        }

        public void RemoveOption(DrawerOption option)
        {
            // Throws if no option was ever added, since Model is still null; it also fails if
            // Model was set to a list other than ZDataListArray.
            ZDataListArray array = (ZDataListArray)Model;
            array.Remove(option);
        }

        private bool multiSelect = false;
        private ActionDelegate action;
        private object data;

        private ZString drawerLabel;

        private int drawerOptionSelectionIndex = 0;
        /// <summary>
        /// Default timeout is 10000; the unit is not set here.
        /// </summary>
        private int timeout = 10000;
    }
}
