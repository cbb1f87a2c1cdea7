/*
 * Exposes a native preset manager as a singleton and maps its slot operations to managed calls.
 * Component.Init calls the private static Init, which fetches the native instance and inflates it
 * into Instance. Component.Shutdown disposes it and clears the reference, so Instance is null
 * before Init and after Shutdown. Each operation passes the handle, slot numbers and string
 * handles to a native function and then reads the result code. OK means success, ENOENT means
 * false for the methods that return bool, and any other code raises a ZException.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZPresetManager : ZObject
    {
        /// <summary>
        /// Ties Init and Shutdown of the singleton to this component; it declares no dependencies.
        /// </summary>
        public class Component : ZComponent
        {
            private static readonly Type[] dependencies = new Type[] {};
            public override Type[] Dependencies { get { return dependencies; } }
            
            public override void Init() { ZPresetManager.Init(); }
            public override void Shutdown() { ZPresetManager.Shutdown(); }
        }

        public ZPresetManager( nint obj ) : base( obj ) {}
        
        public static ZPresetManager Instance            
        {
            get { return instance; }
        }
        /// <summary>
        /// Read from the presetList field on every access. The cast throws InvalidCastException if
        /// the field holds an object that does not implement IZDataList.
        /// </summary>
        public IZDataList PresetList
        {
            get { return ( IZDataList ) GetZObjectField( presetListField ); }
        }

        public void SetPreset( int slot, ZString mediaProviderName, ZString serviceURI )
        {
            // A null name or URI is sent as IntPtr.Zero rather than being dereferenced.
            ZResultCode rc = ZPresetManager.NZPresetManager_SetPreset( _obj, slot,
                                                                 mediaProviderName == null ?
                                                                      System.IntPtr.Zero :
                                                                      mediaProviderName._obj,
                                                                 serviceURI == null ?
                                                                      System.IntPtr.Zero :
                                                                      serviceURI._obj );
            
            // Any non-OK code, ENOENT included, throws here; there is no false return as there is
            // in GetPreset.
            if ( rc != ZResultCode.OK ) throw new ZException( rc, "SetPreset({0}, {1}, {2})", slot, mediaProviderName, serviceURI );
        }
        public bool GetPreset( int slot, out ZString mediaProviderName, out ZString serviceURI )
        {
            nint       mediaProviderNamePtr;
            nint       serviceURIPtr;
            ZResultCode rc = ZPresetManager.NZPresetManager_GetPreset( _obj, slot,
                                                                 out mediaProviderNamePtr,
                                                                 out serviceURIPtr );
            // On OK both returned pointers are inflated into ZStrings. On any other code both out
            // values are set to null before the code is examined.
            if ( rc == ZResultCode.OK )
            {
                mediaProviderName = ( ZString ) ZObject.Inflate( mediaProviderNamePtr );
                serviceURI        = ( ZString ) ZObject.Inflate( serviceURIPtr );
            }
            else
            {
                mediaProviderName = null;
                serviceURI        = null;
            }
            
            // ENOENT returns false with both outputs null, and every other non-OK code throws.
            if ( rc == ZResultCode.OK ) return true;
            if ( rc == ZResultCode.ENOENT ) return false;
            throw new ZException( rc, "GetPreset({0}, ...)", slot );
        }
        public bool IsPreset( ZString mediaProviderName, ZString serviceURI, out int slot )
        {
            // Passes hint 0 to the native search.
            return IsPreset( mediaProviderName, serviceURI, out slot, 0 );
        }
        public bool IsPreset( ZString mediaProviderName, ZString serviceURI, out int slot, int hint )
        {
            // Null arguments become IntPtr.Zero. The native call writes slot, and hint is passed
            // through unchanged.
            ZResultCode rc = ZPresetManager.NZPresetManager_IsPreset( _obj,
                                                                mediaProviderName == null ?
                                                                     System.IntPtr.Zero :
                                                                     mediaProviderName._obj,
                                                                serviceURI == null ?
                                                                     System.IntPtr.Zero :
                                                                     serviceURI._obj,
                                                                out slot, hint );
            
            if ( rc == ZResultCode.OK ) return true;
            if ( rc == ZResultCode.ENOENT ) return false;
            throw new ZException( rc, "IsPreset({0}, {1}, ...)", mediaProviderName, serviceURI );
        }

        public void ClearPreset( int slot )
        {
            // Only OK is accepted, so unlike MarkPreset this method throws for ENOENT too.
            ZResultCode rc = ZPresetManager.NZPresetManager_ClearPreset( _obj, slot ); 
            
            if ( rc != ZResultCode.OK ) throw new ZException( rc, "ClearPreset({0})", slot );
        }
        
        public bool MarkPreset( int slot )
        {
            ZResultCode rc = ZPresetManager.NZPresetManager_MarkPreset( _obj, slot ); 
            
            // Returns false for ENOENT instead of throwing; every other non-OK code throws.
            if ( rc == ZResultCode.OK ) return true;
            if ( rc == ZResultCode.ENOENT ) return false;
            throw new ZException( rc, "MarkPreset({0})", slot );
        }
        

        private static ZString presetListField = new ZString( "presetList" );
        
        /// <summary>
        /// Set by Init and cleared by Shutdown. Instance returns it as is, so it is null outside
        /// that window.
        /// </summary>
        private static ZPresetManager instance;
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern nint NZPresetManager_Instance();

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZPresetManager_SetPreset( nint nzPresetManager, int slot, nint mediaProviderName, nint serviceURI );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZPresetManager_GetPreset( nint nzPresetManager, int slot,
                                                                           out nint resultPtr, out nint serviceURI );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZPresetManager_IsPreset( nint nzPresetManager,
                                                                    nint mediaProviderName, nint serviceURI,
                                                                    out int slot, int hint );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZPresetManager_ClearPreset( nint nzPresetManager, int slot
                                                                        );
        
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZPresetManager_MarkPreset( nint nzPresetManager, int slot
                                                                        );
        

        private static void Init()
        {
            // Wraps the native singleton pointer with Inflate. The cast throws if the wrapper is
            // not a ZPresetManager.
            instance = ( ZPresetManager ) ZObject.Inflate( ZPresetManager.NZPresetManager_Instance() );
        }

        private static void Shutdown()
        {
            // Requires a prior Init: if instance is still null, the Dispose call raises
            // NullReferenceException.
            instance.Dispose();
            instance = null;
        }
    }
}
