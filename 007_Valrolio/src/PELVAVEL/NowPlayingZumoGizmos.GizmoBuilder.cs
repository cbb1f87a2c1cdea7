
/*
 * Builds two now-playing gizmos. The album panel pairs cover art with a two-line album name and
 * year block. The progress gizmo is an animation of ten disc images. Both are set up in their
 * constructors from static asset names and shared style values, and they share no other state.
 */
using ZAP;
using ZAP.Core;
using ZAP.Graphics;
using PELVAVEL;
using ZAP.Gizmos;
using Valrolio.NowPlaying;
namespace PELVAVEL {
 /// <summary>
 /// Creates its image and text children, plugs them into the base class's AlbumArt and AlbumYear
 /// slots, then attaches both as child views of this gizmo.
 /// </summary>
 internal class ValrolioAlbumGizmo:AlbumGizmo {
  private readonly static ZAP.Core.ZString _z00=new ZAP.Core.ZString("GenericAlbumArt_88x88.png");
  internal readonly ZAP.Gizmos.ImageCacheGizmo aart;
  internal readonly ZAP.Gizmos.TwoStringGizmo albumyear;
  internal ValrolioAlbumGizmo():base() {
   aart=new ZAP.Gizmos.ImageCacheGizmo();
   albumyear=new ZAP.Gizmos.TwoStringGizmo();
   Visible =false;
   Bounds=ValrolioNowPlayingStyles.AlbumGizmoBounds;
   AlbumArt=aart;
   AlbumYear=albumyear;
   // The same generic asset is the base's DefaultAlbumArt and the image's starting AssetName, so
   // the image has something to draw before any other art is assigned.
   DefaultAlbumArt=_z00;
   // The image reads through the shared album-art cache from ValrolioStyles rather than loading on
   // its own.
   aart.Cache=Valrolio.Gizmos.ValrolioStyles.AlbumArt;
   ((ZAP.Gizmos.ImageGizmo)aart).AssetName=_z00;
   ((ZAP.Gizmos.ImageGizmo)aart).Align=(ZAP.Graphics.ZAlign)2;
   ((ZAP.Graphics.ZView)aart).Bounds=ValrolioNowPlayingStyles.AlbumImageBounds;
   aart.Fade=300;
   ((ZAP.Graphics.ZView)albumyear).Bounds=ValrolioNowPlayingStyles.AlbumNameAndYearBounds;
   albumyear.VerticallyCentered=true;
   albumyear.Line1Bounds=ValrolioNowPlayingStyles.AlbumNameBounds;
   albumyear.Line1Style=Valrolio.Gizmos.ValrolioStyles.ListItemTitle;
   albumyear.Line2Bounds=ValrolioNowPlayingStyles.AlbumYearBounds;
   albumyear.Line2Style=Valrolio.Gizmos.ValrolioStyles.ListItemStatus;
   ((ZAP.Graphics.ZView)aart).AttachTo((ZAP.Graphics.ZView)this);
   ((ZAP.Graphics.ZView)albumyear).AttachTo((ZAP.Graphics.ZView)this);
  }
 }
} // namespace PELVAVEL
namespace PELVAVEL {
 internal class ProgressAnimationGizmo:ZAP.Gizmos.AnimatingImageGizmo {
  private readonly static ZAP.Graphics.ZRectangle _z11;
  private readonly static ZAP.Core.ZString _z12=new ZAP.Core.ZString("WhereOnTheDisc_1.png");
  private readonly static ZAP.Core.ZString _z13=new ZAP.Core.ZString("WhereOnTheDisc_2.png");
  private readonly static ZAP.Core.ZString _z14=new ZAP.Core.ZString("WhereOnTheDisc_3.png");
  private readonly static ZAP.Core.ZString _z15=new ZAP.Core.ZString("WhereOnTheDisc_4.png");
  private readonly static ZAP.Core.ZString _z16=new ZAP.Core.ZString("WhereOnTheDisc_5.png");
  private readonly static ZAP.Core.ZString _z17=new ZAP.Core.ZString("WhereOnTheDisc_6.png");
  private readonly static ZAP.Core.ZString _z18=new ZAP.Core.ZString("WhereOnTheDisc_7.png");
  private readonly static ZAP.Core.ZString _z19=new ZAP.Core.ZString("WhereOnTheDisc_8.png");
  private readonly static ZAP.Core.ZString _z20=new ZAP.Core.ZString("WhereOnTheDisc_9.png");
  private readonly static ZAP.Core.ZString _z21=new ZAP.Core.ZString("WhereOnTheDisc_10.png");
  /// <summary>
  /// Builds one AnimationItem from ten FrameItems and binds it to this gizmo. Each frame lasts 100
  /// duration units, so one pass through all ten frames takes 10 × 100 = 1000 units.
  /// </summary>
  internal ProgressAnimationGizmo():base() {
   ZAP.Gizmos.AnimationItem progressanimation=new ZAP.Gizmos.AnimationItem();
   ZAP.Gizmos.FrameItem whereonthedisc1=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc2=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc3=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc4=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc5=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc6=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc7=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc8=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc9=new ZAP.Gizmos.FrameItem();
   ZAP.Gizmos.FrameItem whereonthedisc10=new ZAP.Gizmos.FrameItem();
   // Go starts false, so the animation only runs once Go is set to true.
   Go=false;
   Bounds=_z11;
   whereonthedisc1.AssetUri=_z12;
   whereonthedisc1.Duration=100;
   whereonthedisc2.AssetUri=_z13;
   whereonthedisc2.Duration=100;
   whereonthedisc3.AssetUri=_z14;
   whereonthedisc3.Duration=100;
   whereonthedisc4.AssetUri=_z15;
   whereonthedisc4.Duration=100;
   whereonthedisc5.AssetUri=_z16;
   whereonthedisc5.Duration=100;
   whereonthedisc6.AssetUri=_z17;
   whereonthedisc6.Duration=100;
   whereonthedisc7.AssetUri=_z18;
   whereonthedisc7.Duration=100;
   whereonthedisc8.AssetUri=_z19;
   whereonthedisc8.Duration=100;
   whereonthedisc9.AssetUri=_z20;
   whereonthedisc9.Duration=100;
   whereonthedisc10.AssetUri=_z21;
   whereonthedisc10.Duration=100;
   // Frames are bound in order, WhereOnTheDisc_1 through WhereOnTheDisc_10, and this order is the
   // order they play in. Binding them in a different order would shuffle the sequence.
   progressanimation.Bind(whereonthedisc1);
   progressanimation.Bind(whereonthedisc2);
   progressanimation.Bind(whereonthedisc3);
   progressanimation.Bind(whereonthedisc4);
   progressanimation.Bind(whereonthedisc5);
   progressanimation.Bind(whereonthedisc6);
   progressanimation.Bind(whereonthedisc7);
   progressanimation.Bind(whereonthedisc8);
   progressanimation.Bind(whereonthedisc9);
   progressanimation.Bind(whereonthedisc10);
   // The frames are bound to the animation item before that item is bound to the gizmo.
   Bind(progressanimation);
  }
 }
} // namespace PELVAVEL
