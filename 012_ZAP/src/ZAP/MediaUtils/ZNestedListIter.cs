/*
 * Wraps a native nested-list iterator by forwarding each member, together with the wrapped handle
 * _obj, to a function bound to the "__Internal" library. Pointers returned for the current item,
 * the root and tail list iterators, and clones are turned into managed wrappers by
 * ZObject.Inflate. Integer results that mean yes or no become bool, with nonzero meaning true.
 * Shuffle turns a non-OK result code into a ZException.
 */
using System;
using System.IO;        // SeekOrigin
using System.Reflection;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZNestedListIter : ZObject
    {
        /// <summary>
        /// Found by reflection in the same way as ZMetaData.CtorInfo: it is the constructor
        /// matching flagsInternal and signatureIntPtr, or null if none matches.
        /// </summary>
        public static readonly ConstructorInfo CtorInfo = typeof( ZNestedListIter ).GetConstructor( flagsInternal,
                                                                                                     null,
                                                                                                   signatureIntPtr,
                                                                                                     null );
        public ZNestedListIter( nint obj ) : base( obj ) {} 
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern nint NZNestedListIter_RootListIter( nint iterator );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern nint NZNestedListIter_TailListIter( nint iterator );

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern nint NZNestedListIter_Clone( nint iterator, Int32 layer );

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern Int32 NZNestedListIter_ShuffleMode( nint iterator );

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZNestedListIter_Shuffle( nint iterator, Int32 mode );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern Int32 NZNestedListIter_Lazy( nint iterator );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern Int32 NZNestedListIter_LazyCount( nint iterator );

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern Int32 NZNestedListIter_Seek( nint iterator, Int32 offset, Int32 origin );

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern nint NZNestedListIter_Current( nint iterator );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZNestedListIter_Reset( nint iterator );

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern nint NZNestedListIter_CreateFromMediaListIter( nint iterator );

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern Int32 NZNestedListIter_TimeIndex( nint iterator );
        
        /// <summary>
        /// The native iterator is created from iter._obj before the base constructor stores the
        /// result. A null iter therefore fails with NullReferenceException and no wrapper is made.
        /// </summary>
        public ZNestedListIter( ZMediaListIterator iter ) : base( NZNestedListIter_CreateFromMediaListIter( iter._obj ) ) {}

        /// <summary>
        /// The getter casts the native integer straight to ZShuffleMode. The setter calls Shuffle,
        /// so assigning a mode the native side rejects throws ZException.
        /// </summary>
        public ZShuffleMode ShuffleMode { get { return( ZShuffleMode ) NZNestedListIter_ShuffleMode( _obj ); }
                                          set { Shuffle( value ); } }
        public bool Lazy { get { return ( NZNestedListIter_Lazy(_obj) != 0 ); } }
        public Int32 LazyCount { get { return NZNestedListIter_LazyCount( _obj ); } }
        public ZObject Current { get{ return ZObject.Inflate( NZNestedListIter_Current( _obj ) ); } }
        public Int32 TimeIndex { get { return NZNestedListIter_TimeIndex( _obj ); } }
        public ZMediaListIterator RootListIter() { return( ZMediaListIterator )ZObject.Inflate( NZNestedListIter_RootListIter( _obj ) ); }
        public ZMediaListIterator TailListIter() { return( ZMediaListIterator )ZObject.Inflate( NZNestedListIter_TailListIter( _obj ) ); }
        /// <summary>
        /// The parameterless form passes layer 0, so Clone() and Clone(0) make the same native
        /// call.
        /// </summary>
        public ZNestedListIter Clone() { return (ZNestedListIter) ZObject.Inflate(NZNestedListIter_Clone(_obj, 0)); }
        public ZNestedListIter Clone(Int32 layer) { return (ZNestedListIter) ZObject.Inflate(NZNestedListIter_Clone(_obj, layer)); }

        public void Shuffle( ZShuffleMode mode )
        {
            ZResultCode rc = NZNestedListIter_Shuffle( _obj, ( Int32 ) mode );

            if ( rc != ZResultCode.OK ) throw new ZException( rc, "ZNestedListIter.Shuffle({0})", mode );
        }

        /// <summary>
        /// Defaults to SeekOrigin.Current, so Seek(1) moves by 1 relative to the current position
        /// rather than from the start.
        /// </summary>
        public bool Seek( Int32 offset ) { return Seek( offset, SeekOrigin.Current ); }
        /// <summary>
        /// The SeekOrigin value is passed as its integer (Begin 0, Current 1, End 2), and the
        /// result is true when the native call returns nonzero.
        /// </summary>
        public bool Seek( Int32 offset, SeekOrigin origin ) { return ( NZNestedListIter_Seek( _obj, offset, ( Int32 ) origin ) != 0 ); }
        
        public void Reset() { NZNestedListIter_Reset(_obj); }
    }
}
