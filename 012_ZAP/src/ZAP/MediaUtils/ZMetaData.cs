/*
 * Presents the named metadata fields of a native object as typed properties. ZMetaData stores
 * nothing of its own. Apart from Thumbnail, which forwards to TrackArtURI, each property getter
 * and setter calls one of the base class's string, integer or DateTime field helpers with a static
 * ZString key, so every read and write goes to the object behind the wrapped handle. ToString
 * reads the properties in turn to build a one-line bracketed summary, so it makes one field lookup
 * per listed value.
 */
using System;
using System.Reflection;
using System.Text;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZMetaData : ZObject
    {
        /// <summary>
        /// Looked up by reflection with the base class's flagsInternal binding flags and
        /// signatureIntPtr parameter list, so it describes the constructor that takes a native
        /// handle. GetConstructor yields null if no constructor matches those flags and that
        /// signature.
        /// </summary>
        public static readonly ConstructorInfo CtorInfo = typeof( ZMetaData ).GetConstructor( flagsInternal,
                                                                                              null,
                                                                                            ZObject.signatureIntPtr,
                                                                                              null );
        /// <summary>
        /// Only wraps an existing native handle through the base constructor; no field is read or
        /// checked here.
        /// </summary>
        public ZMetaData( nint obj ) : base( obj ) {} 
        
        /// <summary>
        /// Each key is converted from a string once, when the class is initialized, and shared by
        /// every instance. The text is what the field helpers look up, so renaming a key changes
        /// which native field a property reads and writes.
        /// </summary>
        public static readonly ZString TitleField       = ( ZString ) "title";
        public static readonly ZString ArtistField      = ( ZString ) "artist";
        public static readonly ZString ComposerField    = ( ZString ) "composer";
        public static readonly ZString AlbumField       = ( ZString ) "album";
        public static readonly ZString GenreField       = ( ZString ) "genre";
        public static readonly ZString TrackIDField     = ( ZString ) "trackID";
        public static readonly ZString ArtistIDField    = ( ZString ) "artistID";
        public static readonly ZString AlbumIDField     = ( ZString ) "albumID";
        public static readonly ZString LicenseIDField   = ( ZString ) "licenseID";
        public static readonly ZString TrackArtURIField = ( ZString ) "trackArtURI";
        public static readonly ZString ArtistArtURIField = ( ZString ) "artistArtURI";
        public static readonly ZString AlbumArtURIField = ( ZString ) "albumArtURI";
        public static readonly ZString GenreArtURIField = ( ZString ) "genreArtURI";
        public static readonly ZString TrackNumberField = ( ZString ) "trackNumber";
        public static readonly ZString TrackCountField  = ( ZString ) "trackCount";
        public static readonly ZString DiscNumberField  = ( ZString ) "discNumber";
        public static readonly ZString DiscCountField   = ( ZString ) "discCount";
        public static readonly ZString YearField        = ( ZString ) "year";
        public static readonly ZString DescriptionField = ( ZString ) "description";
        public static readonly ZString CaptionField     = ( ZString ) "caption";
        public static readonly ZString WidthField       = ( ZString ) "width";
        public static readonly ZString HeightField      = ( ZString ) "height";
        public static readonly ZString PostedField      = ( ZString ) "posted";
        public static readonly ZString TakenField       = ( ZString ) "taken";
        public static readonly ZString UpdatedField     = ( ZString ) "updated";
        
        /// <summary>
        /// Reads and writes are not cached: each get fetches the field again and each set writes it
        /// straight away, so two reads can differ if the field changes in between.
        /// </summary>
        public virtual ZString Title
        {
            get { return GetStringField( TitleField ); }
            set { SetStringField( TitleField, value ); }
        }
        
        public virtual ZString Artist
        {
            get { return GetStringField( ArtistField ); }
            set { SetStringField( ArtistField, value ); }
        }
        
        public virtual ZString Composer
        {
            get { return GetStringField( ComposerField ); }
            set { SetStringField( ComposerField, value ); }
        }
        
        public virtual ZString Album
        {
            get { return GetStringField( AlbumField ); }
            set { SetStringField( AlbumField, value ); }
        }
        
        public virtual ZString Genre
        {
            get { return GetStringField( GenreField ); }
            set { SetStringField( GenreField, value ); }
        }
        
        public virtual ZString TrackID
        {
            get { return GetStringField( TrackIDField ); }
            set { SetStringField( TrackIDField, value ); }
        }

        public virtual ZString ArtistID
        {
            get { return GetStringField( ArtistIDField ); }
            set { SetStringField( ArtistIDField, value ); }
        }
        
        public virtual ZString AlbumID
        {
            get { return GetStringField( AlbumIDField ); }
            set { SetStringField( AlbumIDField, value ); }
        }

        public virtual ZString LicenseID
        {
            get { return GetStringField( LicenseIDField ); }
            set { SetStringField( LicenseIDField, value ); }
        }

        public virtual ZString TrackArtURI
        {
            get { return GetStringField( TrackArtURIField ); }
            set { SetStringField( TrackArtURIField, value ); }
        }

        public virtual ZString ArtistArtURI
        {
            get { return GetStringField( ArtistArtURIField ); }
            set { SetStringField( ArtistArtURIField, value ); }
        }

        public virtual ZString AlbumArtURI
        {
            get { return GetStringField( AlbumArtURIField ); }
            set { SetStringField( AlbumArtURIField, value ); }
        }

        public virtual ZString GenreArtURI
        {
            get { return GetStringField( GenreArtURIField ); }
            set { SetStringField( GenreArtURIField, value ); }
        }

        /// <summary>
        /// The integer properties use the same pattern with GetIntField and SetIntField, and the
        /// setters pass the full Int32 range through unchanged.
        /// </summary>
        public virtual Int32 TrackNumber
        {
            get { return GetIntField( TrackNumberField ); }
            set { SetIntField( TrackNumberField, value ); }
        }
        
        public virtual Int32 TrackCount
        {
            get { return GetIntField( TrackCountField ); }
            set { SetIntField( TrackCountField, value ); }
        }
        
        public virtual Int32 DiscNumber
        {
            get { return GetIntField( DiscNumberField ); }
            set { SetIntField( DiscNumberField, value ); }
        }
        
        public virtual Int32 DiscCount
        {
            get { return GetIntField( DiscCountField ); }
            set { SetIntField( DiscCountField, value ); }
        }
        
        public virtual Int32 Year
        {
            get { return GetIntField( YearField ); }
            set { SetIntField( YearField, value ); }
        }
        
        public virtual ZString Description
        {
            get { return GetStringField( DescriptionField ); }
            set { SetStringField( DescriptionField, value ); }
        }

        public virtual ZString Caption
        {
            get { return GetStringField( CaptionField ); }
            set { SetStringField( CaptionField, value ); }
        }

        /// <summary>
        /// Has no key of its own: reading returns TrackArtURI and writing replaces TrackArtURI, so
        /// setting either property changes what the other returns.
        /// </summary>
        public virtual ZString Thumbnail
        {
            get { return TrackArtURI; }
            set { TrackArtURI = value; }
        }

        public virtual Int32 Width
        {
            get { return GetIntField( WidthField ); }
            set { SetIntField( WidthField, value ); }
        }
        
        public virtual Int32 Height
        {
            get { return GetIntField( HeightField ); }
            set { SetIntField( HeightField, value ); }
        }
        
        /// <summary>
        /// The timestamp properties go through GetDateTimeField and SetDateTimeField, each with its
        /// own key.
        /// </summary>
        public virtual DateTime Posted
        {
            get { return GetDateTimeField( PostedField ); }
            set { SetDateTimeField( PostedField, value ); }
        }
        
        public virtual DateTime Taken
        {
            get { return GetDateTimeField( TakenField ); }
            set { SetDateTimeField( TakenField, value ); }
        }
        
        public virtual DateTime Updated
        {
            get { return GetDateTimeField( UpdatedField ); }
            set { SetDateTimeField( UpdatedField, value ); }
        }
        
        /// <summary>
        /// Builds a string of the form [_obj:...][Title:...]...[Updated:...] by appending each
        /// label and then the matching property value.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append( "[_obj:" );
            // Casting the handle to object selects Append(object), which prints the numeric handle
            // value.
            sb.Append( ( object ) _obj );
            sb.Append( "][Title:" );
            // The explicit (string) casts turn each ZString into a .NET string before it is
            // appended.
            sb.Append( ( string ) Title );
            sb.Append( "][Artist:" );
            sb.Append( ( string ) Artist );
            sb.Append( "][Album:" );
            sb.Append( ( string ) Album );
            // Track and disc are shown as number/count, so TrackNumber 3 with TrackCount 12
            // appends 3/12.
            sb.Append( "][Track#:" );
            sb.Append( TrackNumber );
            sb.Append( "/" );
            sb.Append( TrackCount );
            sb.Append( "][Disc#:" );
            sb.Append( DiscNumber );
            sb.Append( "/" );
            sb.Append( DiscCount );
            sb.Append( "][Year:" );
            sb.Append( Year );
            sb.Append( "][Description:" );
            sb.Append( ( string ) Description );
            sb.Append( "][Caption:" );
            sb.Append( ( string ) Caption );
            // Size is shown as width x height, so Width 640 and Height 480 give 640x480.
            sb.Append( "][Size:" );
            sb.Append( Width );
            sb.Append( "x" );
            sb.Append( Height );
            sb.Append( "][Posted:" );
            // StringBuilder has no DateTime overload, so the value goes through Append(object) and
            // is formatted by DateTime.ToString with the current culture.
            sb.Append( Posted );
            sb.Append( "][Taken:" );
            sb.Append( Taken );
            sb.Append( "][Updated:" );
            sb.Append( Updated );
            sb.Append( "]" );
                        
            return sb.ToString();
        }
    }
}
