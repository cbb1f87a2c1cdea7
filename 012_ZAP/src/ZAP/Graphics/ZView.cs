/*
 * Managed view tree that mirrors a native one. A view can be built and configured before it has a
 * native handle: each setter stores its value and forwards it only when _obj is set. Attaching to
 * a parent that has a handle creates native objects for the whole subtree from the stored fields
 * and runs Apparate hooks. Detach reverses this with Disapparate hooks, button-watcher
 * cancellation and Dispose. Input goes to children from front to back. Resources are resolved by
 * name through a per-thread cache, and name lookup searches descendants.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.Threading;
using ZAP.Core;

// ZView

namespace ZAP.Graphics
{
	public class ZView : ZObject
	{
		//
		// data

		static readonly ZString pngStr = ".png";
		/// <summary>
		/// These strings drive GetResource: the suffixes mark image names, the prefix marks a hex
		/// color, systemStr is the fallback zapplet, and assetStr with slashStr build asset URIs.
		/// </summary>
		static readonly ZString jpgStr = ".jpg";
		static readonly ZString hexStr = "0x";
		static readonly ZString systemStr = "System";
		static readonly ZString assetStr = "asset:/";
		static readonly ZString slashStr = "/";

		// attributes
		ZView parent;
		/// <summary>
		/// Position and size of this view, in the coordinate space used by GetRootRectangle of the
		/// parent.
		/// </summary>
		ZRectangle bounds;
		/// <summary>
		/// Content translation: GetRootRectangle subtracts it, so a view at X=20 with tx=5 maps a
		/// child rectangle at x=30 to x=45.
		/// </summary>
		int tx;
		int ty;
		/// <summary>
		/// Fixed-point scale factors; SetScale keeps both positive.
		/// </summary>
		ZFixed sx;
		ZFixed sy;
		/// <summary>
		/// Defaults to 0xff, which debug output omits; Dump skips views whose value is 0.
		/// </summary>
		byte transparency;
		ZResource resource;
		ZAlign align;
		/// <summary>
		/// Order matters: index 0 is the back (MoveToBack), the last entry is the front
		/// (MoveToFront), and HandleUIEvent walks from last to first.
		/// </summary>
		ArrayList children;
		bool visible;
		/// <summary>
		/// Used only by Find; it is never sent to the native side, and nothing keeps names unique.
		/// </summary>
		ZString name;

		//
		// native interface

		[DllImport("__Internal", EntryPoint="NZView_Create", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZView_Create(
			IntPtr parent,
			int x, int y, int w, int h,
			int tx, int ty,
			int sx, int sy,
			byte transparency,
			int visible,
			IntPtr resource,
			ZAlign align
			);

		[DllImport("__Internal", EntryPoint="NZView_AttachTo", CharSet=CharSet.Ansi)]
		private static extern void NZView_AttachTo(
			IntPtr view,
			IntPtr parent
			);

		[DllImport("__Internal", EntryPoint="NZView_SetResource", CharSet=CharSet.Ansi)]
		private static extern void NZView_SetResource(
			IntPtr view,
			IntPtr ZResource,
			ZAlign align,
			IntPtr anim);

		[DllImport("__Internal", EntryPoint="NZView_SetBounds", CharSet=CharSet.Ansi)]
		private static extern void NZView_SetBounds(
			IntPtr view,
			int x, int y, int w, int h,
			IntPtr anim);

		[DllImport("__Internal", EntryPoint="NZView_SetTranslation", CharSet=CharSet.Ansi)]
		private static extern void NZView_SetTranslation(
			IntPtr view,
			int tx, int ty,
			IntPtr anim);

		[DllImport("__Internal", EntryPoint="NZView_SetScale", CharSet=CharSet.Ansi)]
		private static extern void NZView_SetScale(
			IntPtr view,
			int sx, int sy,
			IntPtr anim);

		[DllImport("__Internal", EntryPoint="NZView_SetTransparency", CharSet=CharSet.Ansi)]
		private static extern void NZView_SetTransparency(
			IntPtr view,
			byte transparency,
			IntPtr anim);

		[DllImport("__Internal", EntryPoint="NZView_SetVisible", CharSet=CharSet.Ansi)]
		private static extern void NZView_SetVisible(
			IntPtr view,
			int visible,
			IntPtr anim);

		[DllImport("__Internal", EntryPoint="NZView_MoveBehind", CharSet=CharSet.Ansi)]
		private static extern void NZView_MoveBehind(
			IntPtr view,
			IntPtr sibling,
			IntPtr anim);

		[DllImport("__Internal", EntryPoint="NZView_GetOffscreen", CharSet=CharSet.Ansi)]
		private static extern int NZView_GetOffscreen(
			IntPtr view);

		[DllImport("__Internal", EntryPoint="NZView_Detach", CharSet=CharSet.Ansi)]
		private static extern void NZView_Detach(
			IntPtr view,
			IntPtr anim);

		//
		// constructor
		public ZView(IntPtr obj) : base(obj)
		{
			// initialize attributes
			parent = null;
			// Both constructors set the same defaults: unit scale, no translation, visible,
			// transparency 0xff, empty bounds and no parent.
			sx = ZFixed.ONE;
			sy = ZFixed.ONE;
			tx = 0;
			ty = 0;
			visible = true;
			children = new ArrayList();
			transparency = 0xff;
			bounds = ZRectangle.Empty;
		}
		public ZView()
		{
			// initialize attributes
			parent = null;
			sx = ZFixed.ONE;
			sy = ZFixed.ONE;
			tx = 0;
			ty = 0;
			visible = true;
			children = new ArrayList();
			transparency = 0xff;
			bounds = ZRectangle.Empty;
		}

		//-------------------------------------------------------------------
		// properties
		//-------------------------------------------------------------------
		//

		public static ZView RootView
		{
			// The root is layer 0 of ZScreen.
			get { return ZScreen.GetLayer(0); }
		}

		public bool Apparated
		{
			// True once a native handle exists; setters and hierarchy calls check this before
			// calling native code.
			get { return _obj != IntPtr.Zero; }
		}

		public int X
		{
			get { return bounds.X; }
		}

		public int Y
		{
			get { return bounds.Y; }
		}

		public int Width
		{
			get { return bounds.Width; }
		}

		public int Height
		{
			get { return bounds.Height; }
		}

		public int Left
		{
			get { return bounds.Left; }
		}

		public int Top
		{
			get { return bounds.Top; }
		}

		public int Right
		{
			get { return bounds.Right; }
		}

		public int Bottom
		{
			get { return bounds.Bottom; }
		}

		public ZView Parent
		{
			get { return parent; }
		}

		public IList Children
		{
			// Returns the live list itself, so changing it alters the tree without any native
			// call.
			get { return children; }
		}

		public ZResource Resource
		{
			get { return resource; }
			set { SetResource(value); }
		}

		public ZRectangle Bounds
		{
			get { return bounds; }
			// Goes through SetBounds, so a size change here also runs Layout.
			set { SetBounds(value, ZAnimation.NONE); }
		}

		public ZRectangle RootBounds
		{
			get
			{
				// Starts at (tx, ty) so the result is this view's own area in root coordinates:
				// with X=20 and tx=5 the offset X-tx=15 maps 5 back to 20.
				ZRectangle r = new ZRectangle(tx, ty, Width, Height);
				return GetRootRectangle(r);
			}
		}

		public int TX
		{
			get { return tx; }
		}

		public int TY
		{
			get { return ty; }
		}

		public ZPoint Translation
		{
			get
			{
				ZPoint p = new ZPoint(tx, ty);
				return p;
			}
			set { SetTranslation(value.X, value.Y); }
		}

		public ZFixed SX
		{
			get { return sx; }
		}

		public ZFixed SY
		{
			get { return sy; }
		}

		public byte Transparency
		{
			get { return transparency; }
			set { SetTransparency(value, ZAnimation.NONE); }
		}

		public bool Visible
		{
			get { return visible;}
			set { SetVisible(value, ZAnimation.NONE); }
		}

		public ZString Name
		{
			get { return name; }
			// Changing the name has no native effect; it only changes what Find matches.
			set { name = value; }
		}

		//-------------------------------------------------------------------
		// manage hierarchy
		//-------------------------------------------------------------------

		public virtual void AttachTo(ZView parent)
		{
			//
			// attach a view to a parent
			//
			parent.children.Add(this);
			// The view is appended to the parent's list without being removed from any earlier
			// parent's list, and a null parent throws here.
			this.parent = parent;
			// If the parent has a handle, the whole subtree is created natively with no parent
			// pointer and then linked with NZView_AttachTo. Otherwise native creation waits until
			// an ancestor is attached under an apparated parent.
			if (parent.Apparated)
			{
				ApparateAll(IntPtr.Zero);
				NZView_AttachTo(_obj, parent._obj);
			}
		}

		public virtual void Detach()
		{
			//
			// detach a child view
			//
			Detach(ZAnimation.NONE);
		}
		public virtual void Detach(ZAnimation anim)
		{
			//
			// detach a child view
			//
			if (Apparated)
			{
				// The native detach, with its animation, runs before the subtree's managed handles
				// are torn down. An unapparated view is only removed from its parent's list, and a
				// view with no parent throws below.
				NZView_Detach(_obj, anim._obj);
				DisapparateAll();
			}
			parent.children.Remove(this);
			parent = null;
		}

		// construct object tree
		private void ApparateAll(IntPtr parentPtr)
		{
			// Delegates directly to ApparateAllInternal.
			this.ApparateAllInternal(parentPtr);
		}

		//
		// construct global rendering context
		private void ApparateAllInternal(IntPtr parentPtr)
		{
			// set the object pointer
			SetObj(NZView_Create(
				parentPtr,
				bounds.X, bounds.Y, bounds.Width, bounds.Height,
				tx, ty,
				sx.FixedValue, sy.FixedValue,
				transparency,
				visible ? 1 : 0,
				resource == null ? IntPtr.Zero : resource._obj,
				align));

			// apparate children
			foreach(ZView child in children)
			{
				// Children that already have a handle are skipped. Each other child is created
				// depth first, with this view's new handle as its native parent.
				if (!child.Apparated)
				{
					child.ApparateAllInternal(_obj);
				}
			}

			// apparate me
			this.Apparate();
		}

		//
		// apparate methods
		public virtual void Apparate()
		{
		}

		//
		// destroy global rendering context
		private void DisapparateAll()
		{
			// destroy me
			this.Disapparate();

			// destroy children
			foreach(ZView child in children)
			{
				// Teardown order is the reverse of creation: this view's Disapparate hook runs
				// before its children's.
				child.DisapparateAll();
			}

			// cancel button watchers
			foreach(ZButtonWatcher watcher in watchers.Values)
			{
				// Only this view's own watchers are cancelled here, since each child cancels its
				// own in its recursive call.
				watcher.Cancel();
			}

			// purge dangling pointer
			Dispose();
		}

		//
		// disapparate methods
		public virtual void Disapparate()
		{
		}

		//-------------------------------------------------------------------
		//
		// authentic events
		//
		//-------------------------------------------------------------------
		// access
		//
		public virtual bool HandleUIEvent(ZUIEvent evt)
		{
			// Walking from the last child gives the frontmost view the first chance. Hidden
			// children are skipped and the first true stops the walk. With [A, B, C], where C
			// returns false and B is hidden, A is asked next. The base view itself consumes
			// nothing.
			for (int i = children.Count - 1; i >= 0; i--)
			{
				ZView child = children[i] as ZView;
				if (child.Visible && child.HandleUIEvent(evt))
				{
					return true;
				}
			}
			return false;
		}

		//-------------------------------------------------------------------
		// Application programming interface
		//-------------------------------------------------------------------
		//
		// button API
		//

		private Hashtable watchers = new Hashtable();

		/// <summary>
		/// One handler name is shared by every watcher this class creates.
		/// </summary>
		private static ZString ButtonWatcherName = "ZView.ZButtonWatcher.ZUIEventHandler";

		public void RequestButtonDetails(ZButtonEvent button, int holdDelay, int repeatDelay)
		{
			// Watchers are keyed by the raw button value; Hashtable.Add throws if a watcher for
			// that value is already registered.
			this.watchers.Add(button.Raw, new ZButtonWatcher(button, new ZUIEventHandler(ButtonWatcherName, HandleButtonWatcherEvent), holdDelay, repeatDelay));
		}

		private bool HandleButtonWatcherEvent(ZUIEvent evt)
		{
			// Only button events are expected here; any other event type fails the cast.
			ZButtonEvent buttonEvt = (ZButtonEvent)evt;
			// Removing the watcher on release lets the same button be requested again. The event
			// still goes on to this view's children either way.
			if (buttonEvt.State == ZButtonState.Released)
			{
				this.watchers.Remove(buttonEvt.Raw);
			}
			return this.HandleUIEvent(evt);
		}

		//
		// set resource (may be called before construction)
		public void SetResource(ZResource resource)
		{
			// The default alignment is left and top.
			SetResource(resource, ZAlign.Left | ZAlign.Top, ZAnimation.NONE);
		}
		public void SetResource(ZResource resource, ZAlign align)
		{
			SetResource(resource, align, ZAnimation.NONE);
		}
		public void SetResource(ZResource resource, ZAlign align, ZAnimation anim)
		{
			// Storing the values first lets a resource be set before the view has a handle,
			// because ApparateAllInternal later passes the stored resource and align to
			// NZView_Create.
			this.resource = resource;
			this.align = align;
			if (_obj != IntPtr.Zero)
			{
				NZView_SetResource(
					_obj,
					(resource == null)? IntPtr.Zero : resource._obj,
					align,
					anim._obj);
			}
		}

		//
		// resolve resource (after construction)
		static readonly LocalDataStoreSlot resourceSlot = Thread.AllocateDataSlot();
		public ZResource GetResource(ZString name)
		{
			// Looks up under the current context's name and throws FileNotFoundException when
			// neither that zapplet nor System has the resource.
			return GetResource(ZContext.Context.Name, name);
		}
		public ZResource TryGetResource(ZString name)
		{
			// Same lookup, but returns null instead of throwing.
			return GetResource(ZContext.Context.Name, name, false);
		}
		private ZResource GetResource(ZString zapplet, ZString name)
		{
			return GetResource(zapplet, name, true);
		}

		private ZResource GetResource(ZString zapplet, ZString name, bool throwFileNotFoundException)
		{
			// Each thread has its own cache, created on first use in that thread.
			Hashtable resources = Thread.GetData(resourceSlot) as Hashtable;
			if (resources == null)
			{
				Thread.SetData(resourceSlot, resources = new Hashtable());
			}

			// The cache is keyed by name alone, so a hit is returned whatever zapplet is asked
			// for.
			ZResource resource = (ZResource)resources[name];

			if (resource != null)
			{
				return resource;
			}

			// Image names are recognized by suffix on the whole string, so "a.png,b.png" takes the
			// image branch and is split below.
			if (name.EndsWith(pngStr) || name.EndsWith(jpgStr))
			{
				if (name.IndexOf(',') >= 0)
				{
					ZString[] names = name.Split(',');
					ZImage[] images = new ZImage[names.Length];
					for (int i = 0; i < images.Length; i++)
					{
						// Each part is resolved recursively, so every part gets its own cache
						// entry as well as the combined name.
						images[i] = (ZImage)GetResource(zapplet, names[i], throwFileNotFoundException);
					}

					resource = new ZImageSet(images);
				}
				else
				{
					// Builds asset:/<zapplet>/<name>, for example asset:/Game/bg.png, and creates
					// an image only if that URI exists.
					ZString uri = ZString.Concat(assetStr, zapplet, slashStr, name);
					if (ZUri.Exists(uri))
					{
						resource = new ZImage(uri);
					}
				}
			}
			else if (name.StartsWith(ZView.hexStr))
			{
				 // Names starting with 0x become a color from the parsed unsigned value.
				 resource = new ZColor(name.ParseUInt());
			}

			if (resource != null)
			{
				// Only successful lookups are cached, so a missing name is checked again on every
				// call.
				resources[name] = resource;
				return resource;
			}
			else if (zapplet != ZView.systemStr)
			{
				// Falls back to System once; the System lookup does not recurse further, and only
				// its failure can throw.
				return GetResource(ZView.systemStr, name, throwFileNotFoundException);
			}
			else if (throwFileNotFoundException)
			{
				throw new FileNotFoundException((string)("resource: " + name));
			}

			return null;
		}

		public void ClearResources()
		{
			// Clears only the calling thread's cache.
			Hashtable resources = Thread.GetData(resourceSlot) as Hashtable;
			if (resources != null)
			{
				resources.Clear();
			}
		}

		//
		// set bounds (may be called before construction)
		public void SetBounds(ZRectangle bounds)
		{
			SetBounds(bounds, ZAnimation.NONE);
		}
		public virtual void SetBounds(ZRectangle bounds, ZAnimation anim)
		{
			// Layout depends on size alone: moving from (0,0,100,50) to (10,10,100,50) skips it,
			// while (0,0,120,50) runs it.
			bool layout = this.bounds.Width != bounds.Width || this.bounds.Height != bounds.Height;
			this.bounds = bounds;
			if (_obj != IntPtr.Zero)
			{
				NZView_SetBounds(
					_obj,
					bounds.X,
					bounds.Y,
					bounds.Width,
					bounds.Height,
					anim._obj);
			}
			if (layout)
			{
				// Layout runs after the native update, and also when the view has no handle.
				Layout();
			}
		}

		public void OffsetBounds(int dx, int dy)
		{
			this.OffsetBounds(dx, dy, ZAnimation.NONE);
		}

		public void OffsetBounds(int dx, int dy, ZAnimation anim)
		{
			ZRectangle bounds = this.Bounds;
			// Only the position changes, so this move never triggers Layout.
			bounds.Offset(dx, dy);
			this.SetBounds(bounds, anim);
		}

		//
		// layout children
		public virtual void Layout()
		{
		}

		//
		// convert relative rectangle to root coordinates
		public ZRectangle GetRootRectangle(ZRectangle rect)
		{
			// Applied at every level up to the root, including the root's own position and
			// translation. A child rectangle at x=30 in a view at X=20 with tx=5 becomes 45, and
			// under a root at 0 with tx 0 it stays 45.
			rect.Offset(X - tx, Y - ty);
			return (parent == null)? rect : parent.GetRootRectangle(rect);
		}

		//
		// set translation (may be called before construction)
		public void SetTranslation(int tx, int ty)
		{
			SetTranslation(tx, ty, ZAnimation.NONE);
		}
		public void SetTranslation(int tx, int ty, ZAnimation anim)
		{
			this.tx = tx;
			this.ty = ty;
			if (_obj != IntPtr.Zero)
			{
				NZView_SetTranslation(_obj, tx, ty, anim._obj);
			}
		}

		//
		// set scale (may be called before construction)
		public void SetScale(ZFixed sx, ZFixed sy)
		{
			SetScale(sx, sy, ZAnimation.NONE);
		}
		public void SetScale(ZFixed sx, ZFixed sy, ZAnimation anim)
		{
			// Zero or negative factors throw before any field changes.
			if (sx.FixedValue <= 0 || sy.FixedValue <= 0)
			{
				throw new ArgumentException(string.Format("ZView.SetScale({0}, {1}, ...) invalid scale", sx, sy));
			}
			this.sx = sx;
			this.sy = sy;
			if (_obj != IntPtr.Zero)
			{
				NZView_SetScale(_obj, sx.FixedValue, sy.FixedValue, anim._obj);
			}
		}

		//
		// set transparency (may be called before construction)
		public void SetTransparency(byte transparency)
		{
			SetTransparency(transparency, ZAnimation.NONE);
		}
		public void SetTransparency(byte transparency, ZAnimation anim)
		{
			this.transparency = transparency;
			if (_obj != IntPtr.Zero)
			{
				NZView_SetTransparency(_obj, transparency, anim._obj);
			}
		}

		//
		// make visible/invisible (may be called before construction)
		public void SetVisible(bool visible)
		{
			SetVisible(visible, ZAnimation.NONE);
		}
		public virtual void SetVisible(bool visible, ZAnimation anim)
		{
			this.visible = visible;
			if (_obj != IntPtr.Zero)
			{
				NZView_SetVisible(_obj, visible ? 1 : 0, anim._obj);
			}
		}

		//
		// move in front of all other views
		public void MoveToFront()
		{
			// A null sibling means the end of the parent's list, which is the front.
			MoveBehind(null, ZAnimation.NONE);
		}
		public void MoveToFront(ZAnimation anim)
		{
			MoveBehind(null, anim);
		}

		//
		// move to the back of all other views
		public void MoveToBack()
		{
			// Needs at least two children. If this view is already first, MoveBehind sees sibling
			// == this and does nothing.
			if (parent != null && parent.children.Count > 1)
			{
				MoveBehind((ZView)parent.children[0], ZAnimation.NONE);
			}
		}
		public void MoveToBack(ZAnimation anim)
		{
			if (parent != null && parent.children.Count > 1)
			{
				MoveBehind((ZView)parent.children[0], anim);
			}
		}

		//
		// move in front of another sibling view
		public void MoveBehind(ZView sibling)
		{
			MoveBehind(sibling, ZAnimation.NONE);
		}
		public void MoveBehind(ZView sibling, ZAnimation anim)
		{
			if (parent != null)
			{
				// The call does nothing when there is no parent or when the sibling belongs to
				// another parent.
				if (sibling == null || sibling.parent == parent)
				{
					if (sibling != this)
					{
						if (_obj != IntPtr.Zero)
						{
							NZView_MoveBehind(
								_obj,
								(sibling == null)? IntPtr.Zero : sibling._obj,
								anim._obj);
						}
						// The sibling's index is read after this view is removed, so it lands
						// directly before the sibling: with [A, B, C], C.MoveBehind(A) gives [C,
						// A, B].
						parent.children.Remove(this);
						if (sibling != null)
						{
							parent.children.Insert(parent.children.IndexOf(sibling), this);
						}
						else
						{
							parent.children.Add(this);
						}
					}
				}
			}
		}

		public bool Exists(ZString name)
		{
			// Uses the non-throwing lookup.
			return Find(name, false) != null;
		}

		public virtual ZView Find(ZString name)
		{
			// Throws ViewNotFoundException instead of returning null.
			return Find(name, true);
		}

		public ZView Find(ZString name, bool throwExceptionIfNotFound)
		{
			ZView view;
			view = FindInternal(name);
			if (view == null && throwExceptionIfNotFound)
			{
			    throw new ViewNotFoundException("cannot find view: " + name.ToString());
			}
			return view;
		}

		private ZView FindInternal(ZString name)
		{
			// find child
			foreach(ZView child in this.Children)
			{
				// All direct children are compared before any subtree is entered. This view itself
				// is never compared.
				if (name.Equals(child.Name))
				{
					return child;
				}
			}

			// find grandchild
			foreach(ZView child in this.Children)
			{
				// Subtrees are searched in order, so a deep match under the first child wins over
				// a shallower one under a later child.
				ZView found = child.FindInternal(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		//-------------------------------------------------------------------
		//
		// debug methods
		//
		//-------------------------------------------------------------------
		//

		public override string ToParamString()
		{
			string s = "";

			if (name != null)
			{
				s += string.Format("{0},", name);
			}

			s += base.ToParamString();

			// Position and size are always written; the entries below appear only when they differ
			// from the defaults.
			s += string.Format(",[{0},{1}+{2}x{3}]", X, Y, Width, Height);

			if (tx != 0 || ty != 0)
			{
				s += string.Format(",[{0},{1}]", tx, ty);
			}

			if (transparency != 0xff)
			{
				s += string.Format(",{0}", transparency);
			}

			if (!visible)
			{
				s += ",!visible";
			}

			// The native offscreen flag is queried only when a handle exists.
			if (_obj != IntPtr.Zero)
			{
				if (NZView_GetOffscreen(_obj) != 0)
				{
					s += string.Format(",OFFSCREEN");
				}
			}

			return s;
		}

		[Conditional("DEBUG")]
		public void Dump(int indent)
		{
			string tab = "";
			for (int i = 0; i < indent; i++) tab += "  ";
			// Conditional means calls to Dump are dropped from non-DEBUG builds. The test picks
			// views that can be seen: non-zero transparency, visible, positive size, and bounds
			// meeting the parent's translated area.
			if (this.Transparency != 0
				&& this.Visible
				&& this.Width > 0
				&& this.Height > 0
				&& ((this.Parent == null)
					|| !ZRectangle.Intersect(this.Bounds, new ZRectangle(this.Parent.TX, this.Parent.TY, this.Parent.Width, this.Parent.Height)).IsEmpty))
			{
				if (resource != null)
				{
				}
				if (children != null)
				{
					foreach (ZView view in children)
					{
					}
				}
			}
			else if (children == null && resource != null)
			{
			}
		}

		public override string ToString(string format, IFormatProvider provider)
		{
			// The X format adds view attributes to the base output; any other format returns the
			// base output unchanged.
			if (format != null && format.Equals("X"))
			{				
				// start with base ToString()
				string str = base.ToString(format, provider);

				// add specific attributes
				string attrs = "";
				if (name != null)
				{
					attrs += string.Format(" Name=\"{0}\"", name);
				}
				// Bounds are written only when the size is not 240 by 320; position alone does not
				// matter.
				if (bounds.Width != 240 || bounds.Height != 320)
				{
					attrs += string.Format(" Bounds=\"{0},{1}+{2}x{3}\"", X, Y, Width, Height);
				}
				if (transparency != 0xff)
				{
					attrs += string.Format(" Transparency=\"{0}\"", transparency);
				}
				if (attrs.Length > 0)
				{
					// The base string must end with "/>", because the attributes are inserted just
					// before it.
					int i = str.IndexOf("/>", str.Length - 2, 2);
					str = str.Insert(i, attrs);
				}
				return str;
			}
			return base.ToString(format, provider);
		}
	
		[Conditional("DEBUG")]
		public void DumpXML(int indent, Type type)
		{
			// A null type matches every view; otherwise only subclasses of it match.
			if (type == null || this.GetType().IsSubclassOf(type))
			{
				string tab = new string(' ', indent);
			}

			if (type == null && resource != null)
			{
				string tab = new string(' ', indent);
			}

			if (children != null)
			{
				foreach (ZView view in children)
				{
				}
			}
		}
	}
}
