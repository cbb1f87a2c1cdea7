/*
 * Captures one snapshot of a streamer's channel, tune status and error, stamped with its UTC
 * creation time and a process-wide sequence number. A bit set records which parts differ from an
 * earlier snapshot. SetChangedFlagsFrom recomputes that set by comparing with a previous state,
 * while StateCreator carries the previous flags forward and adds bits for a changed status or
 * error. Consumers test the bits with HasModifiedField.
 */
using System;
using ZAP.Core;
namespace ZAP.MediaProvider
{
    public class ZMediaProviderState
    {
        [Flags]
        public enum ChangedFlags
        {
            MediaProvider = 1,
            Channel = 2,
            ChannelStatus = 4,
            ChannelError = 8,
            /// <summary>
            /// 65535 sets the low sixteen bits, which cover every defined flag, so HasModifiedField
            /// answers true for any combination of them.
            /// </summary>
            AllFields = 65535
        }

        private ZMediaProviderState.ChangedFlags whatChanged = ZMediaProviderState.ChangedFlags.AllFields;

        public readonly int StateCounter;

        /// <summary>
        /// Holds the next sequence number, shared by all instances and starting at 1. It is read
        /// and incremented under stateCounterLock, so snapshots built on different threads get
        /// distinct, increasing numbers.
        /// </summary>
        private static int stateCounter = 1;

        private static readonly object stateCounterLock = new object ();

        public readonly DateTime StateUTC;

        private ZChannel channel;

        private SPTuneStatus channelStatus;

        private ZAP.Core.ZResultCode channelError;

        public ZMediaProviderState.ChangedFlags WhatChanged
        {
            get
            {
                return this.whatChanged;
            }
        }

        public ZChannel Channel
        {
            get
            {
                return this.channel;
            }
        }

        /// <summary>
        /// Derived from the channel rather than stored, so it is null without a channel and
        /// reflects the channel's provider field at each read.
        /// </summary>
        public ZMediaProvider MediaProvider
        {
            get
            {
                if (this.channel != null)
                {
                    return this.channel.MediaProvider;
                }
                return null;
            }
        }

        public SPTuneStatus ChannelStatus
        {
            get
            {
                return this.channelStatus;
            }
        }

        public ZAP.Core.ZResultCode ChannelError
        {
            get
            {
                return this.channelError;
            }
        }

        /// <summary>
        /// Used for snapshots whose status and error are set afterwards. The state starts as
        /// successful and error-free, with every field marked changed.
        /// </summary>
        internal ZMediaProviderState (ZChannel chan)
        {
            this.StateUTC = DateTime.UtcNow;
            lock (ZMediaProviderState.stateCounterLock)
            {
                this.StateCounter = ZMediaProviderState.stateCounter++;
            }
            this.whatChanged = ZMediaProviderState.ChangedFlags.AllFields;
            this.channel = chan;
            this.channelStatus = SPTuneStatus.Successful;
            this.channelError = ZAP.Core.ZResultCode.OK;
        }

        public ZMediaProviderState (ZChannel chan, SPTuneStatus status, ZAP.Core.ZResultCode error)
        {
            this.StateUTC = DateTime.UtcNow;
            lock (ZMediaProviderState.stateCounterLock)
            {
                this.StateCounter = ZMediaProviderState.stateCounter++;
            }
            this.whatChanged = ZMediaProviderState.ChangedFlags.AllFields;
            this.channel = chan;
            this.channelStatus = status;
            this.channelError = error;
        }

        /// <summary>
        /// True only if every bit in flags is set. With whatChanged = Channel | ChannelStatus (6)
        /// and flags = Channel | ChannelError (10), 6 &amp; 10 = 2, which is not 10, so the result
        /// is false. Passing 0 always gives true.
        /// </summary>
        public bool HasModifiedField (ZMediaProviderState.ChangedFlags flags)
        {
            return ((this.whatChanged & flags) == flags);
        }

        internal void SetChangedFlagsFrom (ZMediaProviderState state)
        {
            if (state == null)
            {
                this.whatChanged = ZMediaProviderState.ChangedFlags.AllFields;
            }
            else
            {
                // Starts from no changes and adds one bit for each part that differs from state.
                this.whatChanged = (ZMediaProviderState.ChangedFlags)0;
                // Uses the != operator, not ZChannel.Equals(ZChannel).
                if (this.Channel != state.Channel)
                {
                    this.whatChanged |= ZMediaProviderState.ChangedFlags.Channel;
                }
                if (this.MediaProvider != state.MediaProvider)
                {
                    this.whatChanged |= ZMediaProviderState.ChangedFlags.MediaProvider;
                }
                if (this.ChannelStatus != state.ChannelStatus)
                {
                    this.whatChanged |= ZMediaProviderState.ChangedFlags.ChannelStatus;
                }
                if (this.ChannelError != state.ChannelError)
                {
                    this.whatChanged |= ZMediaProviderState.ChangedFlags.ChannelError;
                }
            }
        }

        /// <summary>
        /// Builds the next snapshot from state2Copy, keeping its channel and its flags and adding
        /// bits for a changed status or error. Copied bits are never cleared, so they accumulate: a
        /// previous state with AllFields stays AllFields. Without a previous state, the result has
        /// no channel and every bit set.
        /// </summary>
        public static ZMediaProviderState StateCreator (ZMediaProviderState state2Copy, SPTuneStatus status, ZAP.Core.ZResultCode error)
        {
            ZMediaProviderState zMediaProviderState;
            if (state2Copy != null)
            {
                // The internal constructor assigns a new StateCounter and StateUTC, so the result
                // is a new snapshot and not a clone of the old one.
                zMediaProviderState = new ZMediaProviderState(state2Copy.Channel);
                zMediaProviderState.whatChanged = state2Copy.WhatChanged;
                zMediaProviderState.SetChannelStatus(status);
                zMediaProviderState.SetChannelError(error);
                if (status != state2Copy.ChannelStatus)
                {
                    zMediaProviderState.whatChanged |= ZMediaProviderState.ChangedFlags.ChannelStatus;
                }
                if (error != state2Copy.ChannelError)
                {
                    zMediaProviderState.whatChanged |= ZMediaProviderState.ChangedFlags.ChannelError;
                }
            }
            else
            {
                zMediaProviderState = new ZMediaProviderState(null);
                zMediaProviderState.SetChannelStatus(status);
                zMediaProviderState.SetChannelError(error);
                zMediaProviderState.whatChanged = ZMediaProviderState.ChangedFlags.AllFields;
            }
            return zMediaProviderState;
        }

        internal void SetChannel (ZChannel chan)
        {
            this.channel = chan;
        }

        internal void SetChannelStatus (SPTuneStatus stat)
        {
            this.channelStatus = stat;
        }

        internal void SetChannelError (ZAP.Core.ZResultCode code)
        {
            this.channelError = code;
        }
    }
}
