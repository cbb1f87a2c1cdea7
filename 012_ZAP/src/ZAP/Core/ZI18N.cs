/*
 * Formats values into localized strings by passing a format string and one value to native
 * formatting functions, then wrapping each returned pointer in a new ZString. The locale is kept
 * in a plain field that is set through SetLocale. The nested Component hooks Init and Shutdown
 * into component startup, declaring ZRegistry's component as a dependency.
 */
using System;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    public class ZI18N : ZObject
    {
        #region Public API

        public static ZI18N Instance { get { return instance; } }

        /// <summary>
        /// The setter goes through SetLocale, which only stores the value in currentLocale.
        /// </summary>
        private int Locale
        {
            get { return currentLocale; }
            set { SetLocale(value); }
        }

        public class Component : ZComponent
        {
            public Component() {}

            private static readonly Type[] dependencies = {
                typeof(ZRegistry.Component),
            };
            public override Type[] Dependencies { get { return dependencies; } }

            public override void Init() { ZI18N.Init(); }
            public override void Shutdown() { ZI18N.Shutdown(); }
        }

        #endregion
        #region Extern Methods

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZI18N_FormatPosition(
            IntPtr format, IntPtr[] args);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZI18N_FormatTimeInSeconds(
            IntPtr format, uint timeInSeconds);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZI18N_FormatLongLong(
            IntPtr format, long value);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZI18N_FormatNZFixed(
            IntPtr format, int fixedValue);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZI18N_FormatDuration(
            IntPtr format, int ms);

        #endregion

        public static ZString FormatPosition(ZString format, params ZString[] args)
        {
            // Each argument is passed by its native handle, in the same order; null arguments are
            // passed as null pointers.
            IntPtr[] argArray = new IntPtr[args.Length];
            for (int i = 0; i < args.Length; ++i)
                argArray[i] = (args[i] == null) ? IntPtr.Zero : args[i]._obj;
            return new ZString(NZI18N_FormatPosition(format._obj, argArray));
        }

        public static ZString FormatDateTime(ZString format, DateTime dateTime)
        {
            // The date is passed as the unsigned seconds value that ZTime.Unix returns.
            return new ZString(NZI18N_FormatTimeInSeconds(format._obj, ZTime.Unix(dateTime)));
        }

        public static ZString FormatLong(ZString format, long value)
        {
            return new ZString(NZI18N_FormatLongLong(format._obj, value));
        }

        public static ZString FormatZFixed(ZString format, ZFixed value)
        {
            // The fixed-point value is passed as its raw FixedValue integer.
            return new ZString(NZI18N_FormatNZFixed(format._obj, value.FixedValue));
        }

        public static ZString FormatDuration(ZString format, int ms)
        {
            return new ZString(NZI18N_FormatDuration(format._obj, ms));
        }

        public static ZString FormatDuration(ZString format, TimeSpan timespan)
        {
            // Sub-second ticks are dropped before the value becomes milliseconds. For example, 1.5
            // s is 15,000,000 ticks; dividing by 10,000,000 gives 1, so 1000 ms is passed.
            return new ZString(NZI18N_FormatDuration(format._obj,
                (int)(timespan.Ticks / TimeSpan.TicksPerSecond * 1000)));
        }

        private static void Init()
        {
            instance = null;
        }

        private static void Shutdown()
        {
            instance = null;
        }

        private static ZI18N instance = null;

        public ZString[] GetLocaleList()
        {
            throw new ZException(ZResultCode.NOTIMPL, "Not Implemented");
        }

        private void SetLocale(int which)
        {
            currentLocale = which;
        }

        private int currentLocale;
    }
}
