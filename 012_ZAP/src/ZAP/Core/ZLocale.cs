using System;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    /// <summary>
    /// The device locale, a code such as "en-US", and the locales the device has text for.
    /// </summary>
    public class ZLocale : ZObject
    {
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZLocale_Instance();
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZLocale_GetLocaleList(IntPtr locale);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZLocale_GetLocale(IntPtr locale);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZLocale_SetLocale(IntPtr locale, IntPtr code);

        private static ZLocale instance;

        private ZLocale(IntPtr obj) : base(obj)
        {
        }

        public static ZLocale Instance
        {
            get
            {
                if (instance == null)
                    instance = new ZLocale(NZLocale_Instance());
                return instance;
            }
        }

        /// <summary>
        /// Enumerates the locale codes as ZStrings. Caller owns the returned enumerator.
        /// </summary>
        public ZEnumerator GetLocaleList()
        {
            return new ZEnumerator(NZLocale_GetLocaleList(_obj));
        }

        /// <summary>
        /// Setting a new code switches the device's text to that locale.
        /// </summary>
        public ZString Locale
        {
            get { return (ZString)Inflate(NZLocale_GetLocale(_obj)); }
            set
            {
                ZResultCode result = NZLocale_SetLocale(_obj, value._obj);
                if (result != ZResultCode.OK)
                    throw new ZException(result, "ZLocale.Locale = {0}", value);
            }
        }
    }
}
