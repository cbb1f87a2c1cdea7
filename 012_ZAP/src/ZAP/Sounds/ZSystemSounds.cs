/*
 * Plays a set of system sounds chosen by ZSounds value. Each sound is loaded from its asset file
 * the first time it is played and cached in a static array indexed by the enum's integer value.
 * Whether sounds play, and how loudly, comes from two registry keys, which default to enabled and
 * level 50 when absent. The static constructor runs Init, so the array exists before any Play
 * call. Play(ZSounds) loads on demand under a lock, while Play(ZSound) applies the same settings
 * to a sound the caller supplies.
 */
using ZAP.Core;

namespace ZAP.Sounds
{
    public class ZSystemSounds
    {
        private static readonly ZString levelKey = "OBLAVAN.SystemSoundsLevel";
        private static readonly ZString enabledKey = "OBLAVAN.SystemSoundsEnable";
        private static readonly bool enabledDefault = true;
        private static readonly byte levelDefault = 50;
        /// <summary>
        /// One slot per ZSounds integer value. Each slot stays null until that sound is first
        /// played.
        /// </summary>
        private static ZSound[] sounds = null;
        /// <summary>
        /// Serializes the null check and the load, so two threads playing the same sound for the
        /// first time load it only once.
        /// </summary>
        private static object soundsLock = new object();

        static ZSystemSounds()
        {
            Init();
        }

        public static bool Enabled
        {
            get { return GetEnabled();  }
            set { SetEnabled(value); }
        }

        public static byte Volume
        {
            get { return GetVolume(); }
            set { SetVolume(value); }
        }

        /// <summary>
        /// Initialize the sounds array.
        /// </summary>
        public static void Init()
        {
            // Later calls keep the existing array and every sound already cached in it.
            if (sounds == null)
            {
                sounds = new ZSound[15];
            }
        }

        /// <summary>
        /// Cache the sound in the sounds array.
        /// </summary>
        /// <param name="whichSound">Particular sound to cache from the file system.</param>
        public static void Init(ZSounds whichSound)
        {
            // Each listed value loads the asset file of the same name into its slot, replacing
            // whatever the slot held. A value with no case leaves its slot unchanged.
            switch(whichSound)
            {
                case ZSounds.alert:
                    ZSystemSounds.sounds[(int)ZSounds.alert] = new ZSound("asset:/System/Sounds/alert.wav");
                    break;
                case ZSounds.startup:
                    ZSystemSounds.sounds[(int)ZSounds.startup] = new ZSound("asset:/System/Sounds/startup.wav");
                    break;
                case ZSounds.start:
                    ZSystemSounds.sounds[(int)ZSounds.start] = new ZSound("asset:/System/Sounds/start.wav");
                    break;
                case ZSounds.stop:
                    ZSystemSounds.sounds[(int)ZSounds.stop] = new ZSound("asset:/System/Sounds/stop.wav");
                    break;
                case ZSounds.up:
                    ZSystemSounds.sounds[(int)ZSounds.up] = new ZSound("asset:/System/Sounds/up.wav");
                    break;
                case ZSounds.down:
                    ZSystemSounds.sounds[(int)ZSounds.down] = new ZSound("asset:/System/Sounds/down.wav");
                    break;
                case ZSounds.left:
                    ZSystemSounds.sounds[(int)ZSounds.left] = new ZSound("asset:/System/Sounds/left.wav");
                    break;
                case ZSounds.right:
                    ZSystemSounds.sounds[(int)ZSounds.right] = new ZSound("asset:/System/Sounds/right.wav");
                    break;
                case ZSounds.end:
                    ZSystemSounds.sounds[(int)ZSounds.end] = new ZSound("asset:/System/Sounds/end.wav");
                    break;
                case ZSounds.select:
                    ZSystemSounds.sounds[(int)ZSounds.select] = new ZSound("asset:/System/Sounds/select.wav");
                    break;
                case ZSounds.whoosh:
                    ZSystemSounds.sounds[(int)ZSounds.whoosh] = new ZSound("asset:/System/Sounds/whoosh.wav");
                    break;
                case ZSounds.cowbell:
                    ZSystemSounds.sounds[(int)ZSounds.cowbell] = new ZSound("asset:/System/Sounds/cowbell.wav");
                    break;
                case ZSounds.bonk:
                    ZSystemSounds.sounds[(int)ZSounds.bonk] = new ZSound("asset:/System/Sounds/bonk.wav");
                    break;
                case ZSounds.replay:
                    ZSystemSounds.sounds[(int)ZSounds.replay] = new ZSound("asset:/System/Sounds/replay.wav");
                    break;
            }
        }

        /// <summary>
        /// Restore the default values.
        /// </summary>
        public static void RestoreDefaults()
        {
            ZRegistry.Instance.SetInitial(enabledKey);
            ZRegistry.Instance.SetInitial(levelKey);
        }

        /// <summary>
        /// Get the current enable value.
        /// </summary>
        /// <returns>Value</returns>
        public static bool GetEnabled()
        {
            // A missing key reads as enabled.
            return ZRegistry.Instance.GetBoolean(enabledKey, enabledDefault);
        }

        /// <summary>
        /// Set the current enable value.
        /// </summary>
        /// <param name="value">true = enabled</param>
        public static void SetEnabled(bool value)
        {
            ZRegistry.Instance.SetBoolean(enabledKey, value, true);
        }

        /// <summary>
        /// Get the current volume level.
        /// </summary>
        /// <returns></returns>
        public static byte GetVolume()
        {
            // Returns 50 when the key is absent. The stored int is narrowed to a byte.
            return (byte)ZRegistry.Instance.GetInt(levelKey, (int)levelDefault);
        }

        /// <summary>
        /// Set the volume level.
        /// </summary>
        /// <param name="value">Level value (0-100)</param>
        public static void SetVolume(byte value)
        {
            ZRegistry.Instance.SetInt(levelKey, (int)value, true);
        }

        public static void Play(ZSounds whichSound)
        {
            // When sounds are disabled or the value is none, nothing is loaded or played.
            if (ZSystemSounds.Enabled && whichSound != ZSounds.none)
            {
                lock (soundsLock) 
                {
                    // Only the first play of a sound loads it; later plays reuse the cached
                    // object.
                    if (sounds[(int)whichSound] == null)
                    {
                        Init(whichSound);
                    }
                } // soundsLock Scope

                // Plays at the stored level, passed unchanged as the byte volume argument of
                // ZSound.Play.
                sounds[(int)whichSound].Play(ZSystemSounds.Volume);
            }
        }

        public static bool IsSoundPlaying(ZSounds whichSound)
        { 
            lock (soundsLock) 
            {
                // Returns false for a sound that has not been loaded yet, without loading it. The
                // Enabled setting is not consulted.
                if (sounds[(int)whichSound] == null)
                {
                    return false;
                }
            } // soundsLock Scope
            return sounds[(int)whichSound].IsPlaying();
        }

        public static void Play(ZSound sound)
        {
            // Does nothing if sounds are disabled or the given sound has a zero handle.
            if (ZSystemSounds.Enabled && sound.IsValid)
            {
                sound.Play(ZSystemSounds.Volume);
            }
        }
    }
}
