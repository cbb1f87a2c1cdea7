/*
 * Wraps a native sound buffer identified by a numeric handle, loaded either from a URI or from a
 * path and number. A zero handle marks a buffer that failed to load or was released. IsValid
 * reports this, and Play, Stop and IsPlaying skip the native call on a zero handle. Dispose
 * deletes the buffer once, zeroes the handle, and runs the base disposal even if deletion throws.
 */
using ZAP.Core;
using System;
using System.Runtime.InteropServices;

namespace ZAP.Sounds
{
    public class ZSound : ZObject
    {
        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern uint NZSoundManager_InitSoundBufferFromURI(IntPtr uri, byte numBufs, byte discardLeadingSilence);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern uint NZSoundManager_InitSoundBufferCustom(IntPtr pPath, uint number);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern byte NZSoundManager_DeleteSoundBuffer(uint handle);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern byte NZSoundManager_PlaySoundBuffer(uint handle, int fVolumeSet, uint volume);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern byte NZSoundManager_StopSoundBuffer(uint handle);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern byte NZSoundManager_IsSoundBufferPlaying(uint handle);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern void NZSoundManager_SetSoundFactor(int factor);

        /// <summary>
        /// Create a play sound object.
        /// </summary>
        /// <param name="uri">URI of the sound buffer.</param>
        public ZSound(ZString uri)
        {
            // Passes 3 as numBufs and 0 for discardLeadingSilence. A zero return leaves the sound
            // invalid.
            soundBufferHandle = NZSoundManager_InitSoundBufferFromURI(uri._obj, 3, 0);
        }

        public ZSound(ZString path, int number)
        {
            this.soundBufferHandle = NZSoundManager_InitSoundBufferCustom(path._obj, (uint)number);
        }

        public bool IsValid
        {
            get
            {
                return (this.soundBufferHandle != 0);
            }
        }

        /// <summary>
        /// Write-only and static, so the value is not tied to this instance's handle.
        /// </summary>
        public static int SoundFactor
        {
            set
            {
                NZSoundManager_SetSoundFactor(value);
            }
        }

        public override void Dispose()
        {
            try
            {
                // Zeroing the handle after deletion makes a second Dispose skip the native call,
                // and turns later Play, Stop and IsPlaying calls into no-ops.
                if (soundBufferHandle != 0)
                {
                    NZSoundManager_DeleteSoundBuffer(soundBufferHandle);
                    soundBufferHandle = 0;
                }
            }
            finally
            {
                // Make wrapped object calls.
                base.Dispose();
            }
        }

        /// <summary>
        /// Play the sound at current volume.
        /// </summary>
        public void Play()
        {
            if (soundBufferHandle != 0)
            {
                // Passes the volume-set flag as 0, unlike Play(byte), which passes 1 along with
                // the requested volume.
                NZSoundManager_PlaySoundBuffer(soundBufferHandle, 0, 0);
            }
        }

        /// <summary>
        /// Stop playing the sound.
        /// </summary>
        public void Stop()
        {
            if (soundBufferHandle != 0)
            {
                NZSoundManager_StopSoundBuffer(soundBufferHandle);
            }
        }

        /// <summary>
        /// Play the sound at a specific volume.
        /// </summary>
        /// <param name="volume">Volume (0-255).</param>
        public void Play(byte volume)
        {
            if (soundBufferHandle != 0)
            {
                NZSoundManager_PlaySoundBuffer(soundBufferHandle, 1, volume);
            }
        }

        /// <summary>
        /// Check if the sound is still playing.
        /// </summary>
        /// <returns></returns>
        public bool IsPlaying()
        {
            if (soundBufferHandle == 0)
            {
                return false;
            }
            // Any non-zero byte from the native call counts as playing.
            return NZSoundManager_IsSoundBufferPlaying(soundBufferHandle) == 0 ? false : true;
        }

        #region Fields

        /// <summary>
        /// Zero means no buffer, both when loading failed and after Dispose.
        /// </summary>
        uint soundBufferHandle = 0;

        #endregion // Fields
    }
}
