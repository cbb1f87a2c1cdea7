using System;

using ZAP.Core;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.ImageCache;

namespace ZAP.Gizmos
{
	/// <summary>
	/// <para>
	/// This gizmo is used when a ZAP application needs to download an image from 
	/// a web source, for inclusion in the ZAP application.
	/// </para>
	/// <para>
	/// You set the URI for the image you want to display.  URI is the address of an
	/// image on the web, or the name of an application or system asset.
	/// When the ImageCacheGizmo is Apparated (that is time to show a ZView)
	/// then the graphic will be downloaded in the background, then animated into view
	/// with an optional fade-in animation, using the value in the Fade value. Time is
	/// specified in milliseconds.</para>
	/// </summary>
	public class ImageCacheGizmo : ImageGizmo
	{
		
		/// <summary>
		/// Scaling can be set after background resizing.
		/// </summary>
		public enum Scale
		{
			None,
			Fill
		}
		
		/// <summary>
		/// Prefixes of this kind count as local in IsLocalURI and need no network.
		/// </summary>
		private static readonly ZString kZSMPrefix = "zsm:/";
		private static readonly ZString kAssetPrefix = "asset:/";
		private static readonly ZString kImageCachePrefix = "imagecache:/";
		private static readonly ZString kSystemPrefix = "asset:/System/";
		private static readonly ZString kSlash = "/";

		protected ZString url;

		private Scale scale = Scale.Fill;
		private ZImageCache cache;
		private bool foreground = true;
		protected bool loaded;
		private ZNetworkManager.NetworkConnectedDelegate networkHandler;
		private ZImageCache.ImageCacheDelegate imageHandler;

		private int fade;

		/// <summary>
		/// Number of milliseconds to animate the transition of an image downloaded
		/// from the background into view.
		/// </summary>
		public int Fade
		{
			get { return this.fade; }
			set { this.fade = value; }
		}
		
		private int rotation;

		public int Rotation
		{
			get { return this.rotation; }
			set { this.rotation = value; }
		}
		
		/// <summary>
		/// This is the shared ImageCache that downloads the images.
		/// </summary>
		public ZImageCache Cache
		{
			get {return this.cache;}
			set {this.cache = value;}
		}
		/// <summary>
		/// With Scale.None the image is requested at its full size; with Scale.Fill it
		/// is requested at the size of the gizmo.
		/// </summary>
		public Scale ImageScale
		{
			get { return this.scale; }
			set { this.scale = value; }
		}

		private ZContext.IdleDelegate idleDelegate;

		
		public ImageCacheGizmo() : base() {}
		
		/// <summary>
		/// Set this to true if you want the code to automatically set up network connectivity,
		/// assuming there is a driver and ZAP Modem support for data network support.
		/// Generally applications set up data networking during their activation and avoid
		/// changed caused by network availability requirements.
		/// </summary>
		public bool SetupNetwork;

		/// <summary>
		/// This allows the ImageCache to queue network activity in order such that images
		/// that are visible are prioritized before ones that are simply being pre-loaded
		/// in anticipation of use.
		/// </summary>
		public bool Foreground
		{
			get { return this.foreground; }
			set
			{
				if (value != this.foreground)
				{
					this.foreground = value;
					if (this.imageHandler != null && this.url != null)
					{
						if (this.foreground)
						{
							Load();
						}
						else
						{
							cache.Background(url);
						}
					}
				}
			}
		}

		/// <summary>
		/// We have already loaded a graphic.
		/// </summary>
		public bool Loaded
		{
			// Set when the cache returns a file, but only true here while an image is actually
			// held.
			get {return this.loaded && this.Image != null;}
		}

		/// <summary>
		/// Address of the image to display. Names without a scheme are looked up among
		/// the application's assets, then among the system assets.
		/// </summary>
		public virtual ZString URL
		{
			get
			{
				return this.url;
			}
			set
			{
				if (value == null && this.url == null)
				{
					return;
				}
				// Setting the same address again does nothing, so it never restarts a download or
				// a fade.
				if (value != null && value.Equals(this.url))
				{
					return;
				}
				// Any pending transfer for the old address is moved to the background and its
				// listener is removed before the address changes.
				Background();
				if (value != null && value.IndexOf(':') < 0)
				{
					// A bare name is tried as an app asset, then as a system asset. If neither
					// exists, the call returns early and keeps the image shown so far.
					this.url = kAssetPrefix + ZContext.Context.Name + kSlash + value;
					if (!ZUri.Exists(this.url))
					{
						this.url = kSystemPrefix + value;
						if (!ZUri.Exists(this.url))
						{
							return;
						}
					}
				}
				else
				{
					this.url = value;
				}
				this.loaded = false;
				if (value != null)
				{
					Get();
				}
				// Until the new picture arrives, the asset image (or nothing) is shown.
				if (!this.loaded)
				{
					ResetImage(this.fade);
				}
			}
		}

		
		/// <summary>
		/// Tests if this is a local URI. This is ues to determine if we need to check for
		/// network connectivity or not.
		/// </summary>
		/// <returns>true iff local URI</returns>
		public bool IsLocalURI()
		{
			return (this.url.StartsWith(kAssetPrefix) || this.url.StartsWith(kZSMPrefix) || this.url.StartsWith(kImageCachePrefix));
		}
		
		//
		// Override ImageGizmo, so that if we are loading, we dont load the asset
		// and istead also load non-local images over the network
		//
		public override void ApplyAssetChange()
		{
			if (!this.loaded)
			{
				base.ApplyAssetChange();
			}
		}

		/// <summary>
		/// Not protected because we also want code to be able to fade in images from
		/// other sources inside of an ImageCache gizmo.
		/// </summary>
		public virtual void SetImage(ZImage img, int fade)
		{
			// With no fade, or when the gizmo is not on screen, the image is swapped straight in.
			if(fade == 0 || !this.Visible || !this.Apparated || Transparency == 0)
			{
				this.Image = img;
			}
			else
			{
				ZAnimation anim = new ZAnimation(fade);
				ZImage oldImg = this.Resource as ZImage;
				if(oldImg != null)
				{
					// The same picture is not faded again.
					if(img != null && img.URI == oldImg.URI)
					{
						return;
					}
					// The old and new images each get a temporary child view that fades and then
					// detaches, giving a cross-fade over the same time.
					ZView oldView = new ZView();
					oldView.Bounds = new ZRectangle(0, 0, Width, Height);
					oldView.Resource = oldImg;
					oldView.AttachTo(this);
					this.Resource = null;
					oldView.SetTransparency(0, anim);
					oldView.Detach(anim);
				}
			
				if(img != null)
				{
					ZView newView = new ZView(); 
					newView.Bounds = new ZRectangle(0, 0, Width, Height);
					newView.SetResource(img, this.Align);
					newView.Transparency = 0;
					newView.AttachTo(this);
					newView.SetTransparency(255, anim);
					newView.Detach(anim);
				}
				this.SetResource(img, this.Align, anim);
			}

		}

		public void ResetImage(int fade)
		{
			ZString assetName = this.AssetName;
			if (ZString.IsNullOrEmpty(assetName))
			{
				SetImage(null, fade);
			}
			else
			{
				try
				{
					// We must use the overridable method, rather than directly loading the graphic
					SetImage((ZImage)GetResource(assetName), fade);
				}
				catch (System.IO.FileNotFoundException ex)
				{
					SetImage(null, fade);
				}
			}
		}

		/// <summary>
		/// Starts fetching the image once the gizmo is shown.
		/// </summary>
		public override void Apparate()
		{
			base.Apparate();
			Get();
		}

		
		/// <summary>
		/// Called whenever ZAP code needs to ensure that an image is being downloaded, but does
		/// not need to ask for service on a specific GUI thread.
		/// </summary>
		private void Get()
		{
			if(Apparated && this.url!=null && !(this.url == ZStrings.Empty) && !loaded && this.cache != null)
			{
				ZString file;
				if ( this.scale == Scale.None )
				{
					// Scale.None asks for the image at full size, 0 x 0.
					file = this.cache.Get(this.url, 0, 0, this.rotation);
				}
				else
				{
					file = this.cache.Get(this.url, this.Width, this.Height, this.rotation);
				}
				// A cache miss defers a real Load to the next idle tick rather than loading during
				// the current call.
				if (file == null)
				{
					if (this.idleDelegate == null)
					{
						idleDelegate	= new ZContext.IdleDelegate(this.HandleIdle);
						ZContext.Context.OnIdle	+= idleDelegate;
					}
				}
				else
				{
					this.loaded = true;
					ZImage testImage = new ZImage(file);
					if (testImage.Valid)
					{
						SetImage(testImage, this.fade);
						if (imageHandler != null)
						{
							this.cache.OnImageCacheEvent -= this.imageHandler;
							this.imageHandler = null;
						}
					}
				}
			}
		}

		private bool HandleIdle()
		{
			Load();
			// Returning false presumably means one-shot; Load also unhooks the delegate itself.
			return false;
		}
		
		public void Load()
		{
			if(idleDelegate != null)
			{
				ZContext.Context.OnIdle -= idleDelegate;
				idleDelegate = null;
			}
			if(Apparated && this.url != null && !(this.url == ZStrings.Empty) && this.cache != null)
			{
				if (!Loaded || !Valid)
				{
					// Local addresses load without a network, while remote ones wait for
					// NetworkConnected.
					if (ZNetworkManager.Instance.NetworkPresent || IsLocalURI())
					{
						ZString imageFile;
						if ( this.scale == Scale.None )
						{
							// ALWAYS load fully
							imageFile = this.cache.Load(this.url, 0, 0, this.rotation, Foreground);
						}
						else
						{
							imageFile = this.cache.Load(this.url, this.Width, this.Height, this.rotation, Foreground);
						}
						// The request is pending, so this waits for the cache event for this
						// address.
						if (imageFile == null)
						{
							if (this.imageHandler == null)
							{
								this.imageHandler = new ZImageCache.ImageCacheDelegate(ImageCacheEvent);
								this.cache.OnImageCacheEvent += this.imageHandler;
							}
						}
						else
						{
							this.loaded = true;
							ZImage testImage = new ZImage(imageFile);
							if (testImage.Valid)
							{
								// Images that arrive in the background always fade for at least
								// 600 ms.
								SetImage(new ZImage(imageFile), Math.Max(this.fade, 600));
								if (imageHandler != null)
								{
									cache.OnImageCacheEvent -= this.imageHandler;
									this.imageHandler = null;
								}
							}
						}
					}
					else
					{
						if (SetupNetwork)
						{
							ZNetworkManager.Instance.SetupQuietly();
						}
						if(this.networkHandler == null)
						{
							this.networkHandler = new ZNetworkManager.NetworkConnectedDelegate(NetworkConnected);
							ZNetworkManager.OnNetworkConnected += this.networkHandler;
						}
					}
				}
			}
		}

		protected void Reload()
		{
			loaded = false;
			Get();
		}

		private void NetworkConnected(bool connected)
		{
			if (connected)
			{
				Load();		
			}
		}

		protected virtual void ImageCacheEvent(ZImageCacheEvent ice)
		{
			ZString remoteURL = ice.RemoteURI;
			// The cache event goes to every listener, so only a successful result for this gizmo's
			// own address triggers a reload.
			if ( remoteURL == this.URL && ice.ResultCode == ZResultCode.OK )
			{
				Load();
			}
		}

		private void Background()
		{
			if (this.imageHandler != null)
			{
				if (this.url != null)
				{
					this.cache.Background(this.url);
				}
				this.cache.OnImageCacheEvent -= this.imageHandler;
				this.imageHandler = null;
			}
		}
		
		/// <summary>
		/// Any ImageCacheGizmo not visible does not consume any bandwidth: its pending
		/// transfer is moved to the background and its listeners are removed.
		/// </summary>
		public override void Disapparate()
		{
			// Once hidden, the gizmo keeps no listeners or idle hooks and reloads through Get when
			// shown again.
			Background();

			// cancel our idle, if any...
			if ( this.idleDelegate != null )
			{
				ZContext.Context.OnIdle -= this.idleDelegate;
				this.idleDelegate = null;
			}

			if ( networkHandler != null )
			{
				ZNetworkManager.OnNetworkConnected -= this.networkHandler;
				this.networkHandler = null;
			}

			base.Disapparate();
		}

		public override string ToParamString()
		{
			return ( url == null) ? base.ToParamString() : base.ToParamString() + ", url=" + url.ToString();
		}
	}
}
