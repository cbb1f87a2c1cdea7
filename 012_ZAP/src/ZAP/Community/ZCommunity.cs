/*
 * Gives managed access to native community networks. Each method calls an NZCommunity_ export,
 * passing the _obj handles of its arguments, and wraps any returned handle with ZObject.Inflate
 * before casting it to the expected type. The class holds no instance state, so the lazily created
 * Instance and any object made with the public constructor behave the same.
 */
using System;
using ZAP.Core;

namespace ZAP.Community
{
    public class ZCommunity
    {
        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZCommunity_Protocols")]
        private static extern IntPtr NZCommunity_Protocols();

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZCommunity_CreateNetwork")]
        private static extern IntPtr NZCommunity_CreateNetwork(IntPtr name, IntPtr protocol, bool persisting);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZCommunity_GetNetwork")]
        private static extern IntPtr NZCommunity_GetNetwork(IntPtr name);

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZCommunity_DeleteNetwork")]
        private static extern void NZCommunity_DeleteNetwork(IntPtr network);

        public ZCommunity()
        {
        }

        public static ZCommunity Instance
        {
            get
            {
                // Created on the first read and reused afterwards.
                if (instance == null)
                {
                    instance = new ZCommunity();
                }
                return instance;
            }
        }
        private static ZCommunity instance = null;

        public ZList Protocols()
        {
            ZList result;
            IntPtr nativeResult = NZCommunity_Protocols();
            result = (ZList)ZObject.Inflate(nativeResult);
            return result;
        }

        /// <summary>
        /// persisting is passed through unchanged to the native call.
        /// </summary>
        public ZCommunityNetwork CreateNetwork(ZString name, ZString protocol, bool persisting)
        {
            ZCommunityNetwork result;
            IntPtr nativeResult = NZCommunity_CreateNetwork(name._obj, protocol._obj, persisting);
            result = (ZCommunityNetwork)ZObject.Inflate(nativeResult);
            return result;
        }

        public ZCommunityNetwork GetNetwork(ZString name)
        {
            ZCommunityNetwork result;
            IntPtr nativeResult = NZCommunity_GetNetwork(name._obj);
            result = (ZCommunityNetwork)ZObject.Inflate(nativeResult);
            return result;
        }

        /// <summary>
        /// Only the network's handle is passed; the managed ZCommunityNetwork object itself is left
        /// as it is.
        /// </summary>
        public void DeleteNetwork(ZCommunityNetwork network)
        {
            NZCommunity_DeleteNetwork(network._obj);
        }
    }
}
