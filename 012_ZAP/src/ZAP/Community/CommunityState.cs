/*
 * Lists community connection states; explicit numbers keep each value fixed even if members are
 * reordered.
 */
using ZAP.Core;
namespace ZAP.Community
{
    public enum CommunityState
    {
        Connected = 0,
        Authenticated = 1,
        Disconnected = 2,
        Connecting = 3,
        Disconnecting = 4,
        Requesting = 5
    }
}
