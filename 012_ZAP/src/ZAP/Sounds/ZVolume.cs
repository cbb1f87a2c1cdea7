/*
 * Provides static global volume control over native NZVolume_* functions. An optional
 * IVolumePolicy, once installed, takes over level reads, level writes and the level range. The
 * nested Component runs Init after the manager, event distributor and registry components. Init
 * reads the native maximum, then restores the saved level (default 40% of it) and the mute flag
 * from the registry. Level and mute changes can raise a ZVolumeChangedEvent and are written back
 * to the registry. Mute always uses the native functions, even with a policy installed.
 */
using System;
using System.Runtime.InteropServices;
using ZAP;
using ZAP.Core;
using ZAP.Utils;

namespace ZAP.Sounds
{
   /**
    * Global volume control for sound.
    **/
   public class ZVolume
   {
      public class Component: ZAP.Core.ZComponent
      {
         /// <summary>
         /// The registry must be up because Init reads saved values, and the event distributor
         /// because level and mute changes can raise events.
         /// </summary>
         private static readonly Type[] dependencies = new Type[] { typeof(ZAP.Core.ZAPManager.Component),
                                                                    typeof(ZAP.Core.ZEventDistributor.Component),
                                                                    typeof(ZAP.Core.ZRegistry.Component)};

         public override Type[] Dependencies
         {
            get { return dependencies; }
         }

         public override void Init()
         {
            ZVolume.Init();
         }

         public override void Shutdown()
         {
            ZVolume.Shutdown();
         }
      }

      /**
       * The default percent of MaxLevel 
       **/
      static readonly int DEFAULT_PERCENT = 40;
      /**
       * The default mute flag value
       **/
      static readonly bool DEFAULT_MUTE = false;

      /**
       * Holds ZRegistry instance
       **/
      private static readonly ZRegistry registry = ZRegistry.Instance;

      /**
       * Saved volume level state key used by zap
       **/
      private static readonly ZString levelKey = "ZAP.Volume.Level";
      /**
       * Saved mute state key used by zap
       **/
      private static readonly ZString mutedKey = "ZAP.Volume.Muted";

      /**
       * Maximum volume level.
       **/
      static int max;

      /**
       * Max level see ZVolume.MaxLevel for details
       **/
      public static int BaseMaxLevel
      {
         // The native maximum read in Init, returned whether or not a policy is installed.
         get { return max; }
      }

      /**
       * Maximum volume level.
       **/
      public static int MaxLevel
      {
         // With a policy installed, the policy's range replaces the native 0 to max.
         get { return productSpecificVolume==null ? max : productSpecificVolume.MaxLevel(); }
      }

      /**
       * Minimum volume level
       **/
      public static int MinLevel
      {
         get { return productSpecificVolume==null ? 0 : productSpecificVolume.MinLevel(); }
      }

      /**
       * Get/set the current global volume level. If access is not permitted, reports maximum volume level.
       **/
      public static int Level
      {
         get
         {
            int level;
            ZResultCode result = ZResultCode.OK;
            if (productSpecificVolume != null)
               result = productSpecificVolume.GetLevel(out level);
            else
               result = NZVolume_GetLevel(out level);
            
            // The EPERM fallback returns the native max even when a policy supplies a different
            // MaxLevel.
            if (result == ZResultCode.EPERM)
               return max;
            if (result != ZResultCode.OK)
               throw new ZException(result, "ZVolume.Level.get -> {0}", level);
            return level;
         }
         set { SetLevel(value, false, true); }
      }

      /**
       * Get/set the muted state
       **/
      public static bool Muted
      {
         get
         {
            int muted;
            ZResultCode result = NZVolume_GetMuted(out muted);
            if (result != ZResultCode.OK)
               throw new ZException(result, "NZVolume_GetMuted returned");
            // Any nonzero native value counts as muted.
            return muted == 0 ? false : true;
         }
         set { SetMuted(value, false); }
      }

      /**
       * Initialize system level volume control objects.
       **/
      internal static void Init()
      {
         ZResultCode result = NZVolume_GetMaxLevel(out max);
         if (result != ZResultCode.OK)
            throw new ZException(result, "in ZVolume.Init(): NZVolume_GetMaxLevel -> {0}", max);


         // Example: a max of 100 gives a default of 100*40/100 = 40; a max of 15 gives 600/100 = 6
         // with integer division. Quiet mode raises no event at startup, and save writes the level
         // back.
         SetLevel(registry.GetInt(levelKey, max * DEFAULT_PERCENT / 100), true, true);
         SetMuted(registry.GetBoolean(mutedKey, DEFAULT_MUTE), true);
      }

      internal static void Shutdown()
      { }

      /// <summary>
      /// Null means the native functions are used; installing null switches back to them.
      /// </summary>
      private static IVolumePolicy productSpecificVolume = null;

      public static void InstallVolumePolicy( IVolumePolicy vPolicy ) {
         productSpecificVolume = vPolicy;
      }

      /**
       * Sets the new volume level. Note that it is not guaranteed that the same value is read back,
       * because the actual speaker volume many oly assume discreet values.
       **/
      public static void SetLevel(int level, bool quiet, bool save)
      {
         ZResultCode result = ZResultCode.OK;
         if (productSpecificVolume != null)
            result = productSpecificVolume.SetLevel(level);
         else
            result = NZVolume_SetLevel(level);
         
         // A refused change returns without unmuting, raising an event or saving.
         if (result == ZResultCode.EPERM)
            return;
         if (result != ZResultCode.OK)
            throw new ZException(result, "ZVolume.SetLevel({0}, {1})", level, quiet);

         // Changing the level clears mute. This is done quietly, so only one event is raised,
         // below.
         if (Muted)
            SetMuted(false, true);

         // The device may round, so the value actually applied is read back into level for the
         // event. The return code of this read is ignored.
         if (productSpecificVolume!=null)
            productSpecificVolume.GetLevel(out level);
         else
            NZVolume_GetLevel(out level);

         if (!quiet)
            ZEventDistributor.Instance.DistributeEvent(new ZVolumeChangedEvent(level, Muted));

         if (save)
            registry.SetInt(levelKey, Level, true);
      }

      /**
       * Puts the system into the muted state.
       **/
      public static void SetMuted(bool muted, bool quiet)
      {
         // The bool is passed as 0 or 1, and the state is then read back so that the event reports
         // what the device accepted.
         ZResultCode result = NZVolume_SetMuted(muted==false ? 0 : 1);
         
         if (result != ZResultCode.OK)
            throw new ZException(result, "ZVolume.SetMuted({0})", muted);

         int tmutd;         
         NZVolume_GetMuted(out tmutd);
         muted = tmutd == 0 ? false : true;
         if (!quiet)
            ZEventDistributor.Instance.DistributeEvent(new ZVolumeChangedEvent(Level, muted));

         // Unlike SetLevel there is no save flag: the mute state is stored on every successful
         // call.
         registry.SetBoolean(mutedKey, Muted, true);
      }

      public static void SetInitial()
      {
          // Calls the registry's SetInitial for each key, then reapplies the values it then reads,
          // quietly and with the level saved.
          ZRegistry reg = ZRegistry.Instance;
          reg.SetInitial(levelKey);
        
         SetLevel((registry.GetInt(levelKey, max * DEFAULT_PERCENT /100)), true, true);         

         reg.SetInitial(mutedKey);

         SetMuted(registry.GetBoolean(mutedKey, DEFAULT_MUTE), true);
      }

      /// <summary>
      /// These native entry points are resolved from the host executable ("__Internal"), and each
      /// returns a ZResultCode.
      /// </summary>
      [DllImport("__Internal", EntryPoint="NZVolume_GetMaxLevel",
        CharSet=CharSet.Ansi)]
      private static extern ZResultCode NZVolume_GetMaxLevel(out int max);
      [DllImport("__Internal", EntryPoint="NZVolume_GetLevel",
        CharSet=CharSet.Ansi)]
      private static extern ZResultCode NZVolume_GetLevel(out int level);
      [DllImport("__Internal", EntryPoint="NZVolume_SetLevel",
        CharSet=CharSet.Ansi)]
      private static extern ZResultCode NZVolume_SetLevel(int level);
      [DllImport("__Internal", EntryPoint="NZVolume_GetMuted",
        CharSet=CharSet.Ansi)]
      private static extern ZResultCode NZVolume_GetMuted(out int muted);
      [DllImport("__Internal", EntryPoint="NZVolume_SetMuted",
        CharSet=CharSet.Ansi)]
      private static extern ZResultCode NZVolume_SetMuted(int muted);
   }
}
