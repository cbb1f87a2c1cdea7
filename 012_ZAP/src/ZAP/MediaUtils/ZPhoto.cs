/*
 * Read-only views over native data items for photos and photo albums. ZPhotoItem holds the fields
 * both share and can only be used through ZPhoto or ZPhotoAlbum. ZPhoto adds size, timestamps and
 * image, and ZPhotoAlbum adds counts. Each getter reads one keyed field from the base class. Most
 * pass a second argument of empty string, null, 0, DateTime.MinValue or -1, while Title and Image
 * use the one-argument form.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public abstract class ZPhotoItem : ZDataItem
    {
        protected ZPhotoItem( nint obj ) : base( obj ) {}

        private static readonly ZString kTitle = ( ZString ) "title";
        private static readonly ZString kDescription = ( ZString ) "description";
        private static readonly ZString kContributor = ( ZString ) "contributor";
        private static readonly ZString kCaption = ( ZString ) "caption";
        private static readonly ZString kThumbnail = ( ZString ) "thumbnail";
        
        public ZString Title { get { return GetStringField( kTitle ); } }

        public ZString Description { get { return GetStringField( kDescription, ZStrings.Empty ); } }

        public ZString Contributor { get { return GetStringField( kContributor, ZStrings.Empty ); } }

        public ZString Caption { get { return GetStringField( kCaption, ZStrings.Empty ); } }
        
        /// <summary>
        /// Description, Contributor and Caption pass ZStrings.Empty as the second argument, but
        /// Thumbnail passes null.
        /// </summary>
        public ZString Thumbnail { get { return GetStringField( kThumbnail, null ); } }
    }

    public class ZPhoto : ZPhotoItem
    {
        public ZPhoto( nint obj ) : base( obj ) {}

        private static readonly ZString kWidth = ( ZString ) "width";
        private static readonly ZString kHeight = ( ZString ) "height";
        private static readonly ZString kPosted = ( ZString ) "posted";
        private static readonly ZString kTaken = ( ZString ) "taken";
        private static readonly ZString kUpdated = ( ZString ) "updated";
        private static readonly ZString kImage = ( ZString ) "image";
        
        /// <summary>
        /// Width and Height pass 0 as the second argument, and the three timestamps pass
        /// DateTime.MinValue.
        /// </summary>
        public int Width { get { return GetIntField( kWidth, 0 ); } }

        public int Height { get { return GetIntField( kHeight, 0 ); } }

        public DateTime Posted { get { return GetDateTimeField( kPosted, DateTime.MinValue ); } }

        public DateTime Taken { get { return GetDateTimeField( kTaken, DateTime.MinValue ); } }

        public DateTime Updated { get { return GetDateTimeField( kUpdated, DateTime.MinValue ); } }

        public ZString Image { get { return GetStringField( kImage ); } }
    }

    public class ZPhotoAlbum : ZPhotoItem
    {
        public ZPhotoAlbum( nint obj ) : base( obj ) {}

        private static readonly ZString kCount = ( ZString ) "count";
        private static readonly ZString kPhotoCount = ( ZString ) "photocount";

        /// <summary>
        /// Both counts pass -1 as the second argument, whereas the photo size fields pass 0.
        /// </summary>
        public int Count { get { return GetIntField( kCount, -1 ); } }

        public int PhotoCount { get { return GetIntField( kPhotoCount, -1 ); } }
    }
}
