/*
 * Provides two wrappers, one over categories and one over channels, that expose six filtered lists
 * (all, visible, hidden, preferred, locked, subscribed). Each list is read from an object field of
 * the underlying data item and cast to IZDataList. The field keys are public so other code can
 * name the same fields, and the getters are virtual so subclasses can supply the lists another
 * way.
 */
using System;
using ZAP.Core;
namespace ZAP.MediaProvider
{
    /// <summary>
    /// Each getter reads its field on every call. A null field yields null, and an object that is
    /// not an IZDataList throws InvalidCastException.
    /// </summary>
    public class ZCategories : ZDataItem
    {
        public ZCategories (IntPtr obj) : base(obj)
        {
        }

        /// <summary>
        /// These keys are used by this class's getters. ZChannels declares its own set with the
        /// same names.
        /// </summary>
        public static readonly ZString AllField = "All";

        public static readonly ZString VisibleField = "Visible";

        public static readonly ZString HiddenField = "Hidden";

        public static readonly ZString PreferredField = "Preferred";

        public static readonly ZString LockedField = "Locked";

        public static readonly ZString SubscribedField = "Subscribed";

        public virtual IZDataList All
        {
            get
            {
                return (IZDataList)GetZObjectField (AllField);
            }
        }

        public virtual IZDataList Visible
        {
            get
            {
                return (IZDataList)GetZObjectField (VisibleField);
            }
        }

        public virtual IZDataList Hidden
        {
            get
            {
                return (IZDataList)GetZObjectField (HiddenField);
            }
        }

        public virtual IZDataList Preferred
        {
            get
            {
                return (IZDataList)GetZObjectField (PreferredField);
            }
        }

        public virtual IZDataList Locked
        {
            get
            {
                return (IZDataList)GetZObjectField (LockedField);
            }
        }

        public virtual IZDataList Subscribed
        {
            get
            {
                return (IZDataList)GetZObjectField (SubscribedField);
            }
        }
    }

    /// <summary>
    /// Has the same shape as ZCategories, but over a channel collection. The six lists are looked
    /// up under identical field names on its own underlying item.
    /// </summary>
    public class ZChannels : ZDataItem
    {
        public ZChannels (IntPtr obj) : base(obj)
        {
        }

        public static readonly ZString AllField = "All";

        public static readonly ZString VisibleField = "Visible";

        public static readonly ZString HiddenField = "Hidden";

        public static readonly ZString PreferredField = "Preferred";

        public static readonly ZString LockedField = "Locked";

        public static readonly ZString SubscribedField = "Subscribed";

        public virtual IZDataList All
        {
            get
            {
                return (IZDataList)GetZObjectField (AllField);
            }
        }

        public virtual IZDataList Visible
        {
            get
            {
                return (IZDataList)GetZObjectField (VisibleField);
            }
        }

        public virtual IZDataList Hidden
        {
            get
            {
                return (IZDataList)GetZObjectField (HiddenField);
            }
        }

        public virtual IZDataList Preferred
        {
            get
            {
                return (IZDataList)GetZObjectField (PreferredField);
            }
        }

        public virtual IZDataList Locked
        {
            get
            {
                return (IZDataList)GetZObjectField (LockedField);
            }
        }

        public virtual IZDataList Subscribed
        {
            get
            {
                return (IZDataList)GetZObjectField (SubscribedField);
            }
        }
    }
}
