using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Location
{
    /// <summary>
    /// Basic type for encapsulating information about a location.  Note that
    /// a location can have latitude and longitude information that is not valid.  GeoData must
    /// be used to decode that information.
    /// </summary>
    public class ZGeoLocation : ZObject
    {
        internal static readonly ZString sLatitude = "latitude";
        internal static readonly ZString sLongitude = "longitude";
        internal static readonly ZString sRadius = "radius";
        internal static readonly ZString sAltitude = "altitude";
        internal static readonly ZString sAttributes = "attributes";
        /// <summary>
        /// Comma-separated in display order; AttributesString splits on ',' to look each key up.
        /// </summary>
        internal static readonly ZString sAttributeKeys = "Address1,Address2,City,Region,PostalCode,Country";

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZGeoLocation_Create(IntPtr latitude, IntPtr longitude, IntPtr radius, IntPtr altitude);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern int NZGeoLocation_Distance(IntPtr loc, IntPtr other);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern IntPtr NZGeoLocation_ToString(IntPtr loc);

        /// <summary>
        /// Returns nonzero when the field exists; the value comes back through result.
        /// </summary>
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern byte NZGeoLocation_GetDoubleField(IntPtr nzObj, IntPtr field, out double result);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZGeoLocation_SetDoubleField(IntPtr nzObj, IntPtr field, double value);

        /// <summary>
        /// Wrap an existing C object using a ZGeoLocation.
        /// </summary>
        /// <param name="obj">A C GeoLocation.</param>
        public ZGeoLocation(IntPtr obj) : base(obj) { }
        
        /// <summary>
        /// Construct a new GeoLocation.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        public ZGeoLocation(ZString latitude, ZString longitude) : base(NZGeoLocation_Create(latitude._obj, longitude._obj, IntPtr.Zero, IntPtr.Zero)) { }
        
        /// <summary>
        /// Construct a new GeoLocation.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="radius">The radius.</param>
        public ZGeoLocation(ZString latitude, ZString longitude, ZString radius) : base(NZGeoLocation_Create(latitude._obj, longitude._obj, radius._obj, IntPtr.Zero)) { }

        /// <summary>
        /// Construct a new GeoLocation.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="altitude">The altitude.</param>
        public ZGeoLocation(ZString latitude, ZString longitude, ZString radius, ZString altitude) : base(NZGeoLocation_Create(latitude._obj, longitude._obj, radius._obj, altitude._obj)) { }

        /// <summary>
        /// Construct a new GeoLocation.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        public ZGeoLocation(double latitude, double longitude) : base(NZGeoLocation_Create(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero)) 
        { 
            this.Latitude = latitude;
            this.Longitude = longitude;
        }
        
        /// <summary>
        /// Construct a new GeoLocation.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="radius">The radius.</param>
        public ZGeoLocation(double latitude, double longitude, double radius) : base(NZGeoLocation_Create(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero)) 
        { 
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Radius = radius;
        }

        /// <summary>
        /// Construct a new GeoLocation.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="altitude">The altitude.</param>
        public ZGeoLocation(double latitude, double longitude, double radius, double altitude) :
            base(NZGeoLocation_Create(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero)) 
        { 
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Radius = radius;
            this.Altitude = altitude;
        }
        
        /// <summary>
        /// Get/Set the latitude.
        /// </summary>
        public double Latitude 
        { 
            get { return GetDoubleField(sLatitude); }
            set { SetDoubleField(sLatitude, value); }
        }
        
        /// <summary>
        /// Get/Set the longitude.
        /// </summary>
        public double Longitude 
        { 
            get { return GetDoubleField(sLongitude); }
            set { SetDoubleField(sLongitude, value); }
        }
        
        /// <summary>
        /// Get/Set the radius.
        /// </summary>
        public double Radius 
        { 
            get { return GetDoubleField(sRadius); }
            set { SetDoubleField(sRadius, value); }
        }
        
        /// <summary>
        /// Get/Set the altitude.
        /// </summary>
        public double Altitude 
        { 
            get { return GetDoubleField(sAltitude); }
            set { SetDoubleField(sAltitude, value); }
        }

        public ZHashtable Attributes
        {
            get
            {
                // Null when the native object has no attributes field, which AttributesString
                // handles.
                return (ZHashtable)this.GetZObjectField(sAttributes);
            }
        }

        /// <summary>
        /// Joins the present address parts in key order, e.g. City and Country give "City,
        /// Country"; missing keys add no separator.
        /// </summary>
        public ZString AttributesString
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                bool delim = false;
                ZHashtable assoc = this.Attributes;
                if (assoc == null)
                {
                    return ZStrings.Empty;
                }
                ZString[] keys = sAttributeKeys.Split(',');
                foreach (ZString key in keys)
                {
                    ZString val = assoc[key];
                    if (val != null)
                    {
                        if (delim)
                        {
                            builder.Append(", ");
                        }
                        else
                        {
                            delim = true;
                        }
                        builder.Append((string)val);
                    }
                }
                return ZString.Create(builder.ToString());
            }
        }

        /// <summary>
        /// Compute the distance between two locations.
        /// </summary>
        /// <param name="other">The other ZGeoLocation.</param>
        /// <returns>Distance between the two locations.</returns>
        public double Distance(ZGeoLocation other)
        {
            return NZGeoLocation_Distance(_obj, other._obj);
        }

        public override String ToString()
        {
            return new ZString(NZGeoLocation_ToString(_obj)).ToString();
        }

        #region Wrapped C Calls

        protected bool GetDoubleField(ZString field, out double result)
        {
            byte rslt = NZGeoLocation_GetDoubleField(_obj, field._obj, out result);
            return (rslt != 0);
        }
        
        /// <summary>
        /// Throws instead of returning a default, so reading an unset field such as Altitude raises
        /// ZException.
        /// </summary>
        protected double GetDoubleField(ZString field)
        {
            double rslt;
            bool found = this.GetDoubleField(field, out rslt);
            if (!found) throw new ZException("{0}.GetDoubleField({1}) not found", this.GetType(), field);
            return rslt;
        }

        protected void SetDoubleField(ZString field, double value)
        {
            ZResultCode rslt = NZGeoLocation_SetDoubleField(_obj, field._obj, value);
            if (rslt != ZResultCode.OK)
            {
                throw new ZException(rslt, "{0}.SetDoubleField({1}, {2})", this.GetType(), field, value);
            }
        }

        #endregion // Wrapped C Calls

    }
}
