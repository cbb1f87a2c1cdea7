/*
 * Declares an empty public Utilities class with no members or methods.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using Valrolio.MediaConductor;
using Valrolio.NowPlaying;

namespace Valrolio.NowPlaying
{
    public class Utilities
    {
    }
}
