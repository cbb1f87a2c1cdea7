/*
 * Browses a tree of data lists one page at a time. It starts from ZData.Root and pushes a new page
 * onto a page stack each time the user drills into a list-valued property or asks for an item's
 * details. The Top property moves the list-update and focus handlers to whichever page is newest.
 * Button events navigate, play channels and media, or delete media. Network reconnects retry a
 * list whose status is Error and play a channel deferred while offline. Display strings come from
 * a string table that is loaded once.
 */
using System;
using System.Reflection;
using ZAP.Core;
using ZAP.Utils;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.MediaConductor;
using ZAP.Sounds;

namespace DataBrowser {

/// <summary>
/// Carries the selected item and its candidate list-property names to a modal alert.
/// HandlePropertySelect casts the alert args back to this type and reads the chosen name from Data.
/// </summary>
public class PropertyAlertArgs : ZAlertArgs {
	public readonly IZDataItem Item;
	public readonly IZDataList Props;
    internal PropertyAlertArgs( IZDataItem item, IZDataList props ) {
        Item = item;
        Props = props;
        Presentation = typeof(PELVAVEL.PropertyAlert);
        Modal = true;
    }
}

/// <summary>
/// Modal alert that shows one line of text; built only by ShowMessage.
/// </summary>
public class MessageAlertArgs : ZAlertArgs {
	public readonly ZString Text;
    internal MessageAlertArgs(ZString text) {
        Text = text;
        Presentation = typeof(PELVAVEL.MessageAlert);
        Modal = true;
    }
}

/// <summary>
/// Shared, static text styles; every style except the header styles uses the common black
/// TextColor.
/// </summary>
public class DataBrowserStyles {
	public DataBrowserStyles() {}
	public static readonly uint TextColor = (uint)ZColors.Black;
	public static readonly TextStyle EmptyTextStyle
		= new TextStyle(
			ZStrings.Default, TextColor, 10, ZAlign.Center|ZAlign.Left );
	public static readonly TextStyle MessageStyle
		= new TextStyle(
			ZStrings.Default, TextColor, 12, ZAlign.Center|ZAlign.Left );
	public static readonly TextStyle AlertHeaderStyle
		= new TextStyle(ZStrings.Default,(uint)ZColors.Grey,10,ZAlign.Left);
	public static readonly TextStyle AlertItemStyle
		= new TextStyle(ZStrings.Default,TextColor,12,ZAlign.Left);
	public static readonly TextStyle HeaderStyle
		= new TextStyle( ZStrings.Default, (uint)ZColors.Orange, 10, ZAlign.Left );
	public static readonly TextStyle ItemTextStyle
		= new TextStyle( ZStrings.Default, TextColor, 12, ZAlign.Left | ZAlign.Top );
	public static readonly TextStyle TypeTextStyle
		= new TextStyle( ZStrings.Default, TextColor, 8, ZAlign.Left | ZAlign.Top, ZAlign.Bottom );
	public static readonly TextStyle StatusTextStyle
		= new TextStyle( ZStrings.Default, TextColor, 8, ZAlign.Left );
	public static readonly TextStyle TotalTextStyle
		= new TextStyle( ZStrings.Default, TextColor, 8, ZAlign.Left );
	public static readonly TextStyle PathTextStyle
		= new TextStyle( ZStrings.Default, TextColor, 8, ZAlign.Left | ZAlign.Top, ZAlign.Top );
}

/// <summary>
/// Returns false for applet-argument events without calling the base handler, so PageStackGizmo's
/// own handling of them is skipped.
/// </summary>
public class DataBrowserPageStackGizmo : PageStackGizmo {
	public DataBrowserPageStackGizmo() {}

	public override bool HandleEvent(ZEvent evt) {
		if (evt is ZAppletArgsEvent) {
			// Don't allow parent to handle this event!
			return false;
		} else {
			return base.HandleEvent(evt);
		}
	}
}

public class DataBrowserApp : ZApplet, IZEventHandler {
    private static readonly ZString sSlash = "/";
    private static readonly ZString sDot = ".";
    private static readonly ZString sModel = "Model";
    private static readonly ZString sDataBrowser = "DataBrowser";

	/// <summary>
	/// Set in Start and cleared in Stop, so it is null whenever the applet is not running.
	/// </summary>
	private static DataBrowserApp instance;
	public static DataBrowserApp Instance {
		get { return instance; }
	}

	private DataBrowserPageStackGizmo pageStack;

	private PELVAVEL.BrowserPage top;
	/// <summary>
	/// Detaching uses the same delegate instances created in Start, otherwise -= would remove
	/// nothing. Attaching resets Type to blank, sets Total to the list count, and sets Status to
	/// the model's status, or blank if the model is not an IZDataState.
	/// </summary>
	internal PELVAVEL.BrowserPage Top {
		get { return top;}
		set {
			if (top != null) {
				IZDataList list = top.List.Model;
				top.List.OnFocus -= myFocusDelegate;
				list.OnListUpdate -= myListDelegate;
			}
			top = value;
			if (top != null) {
				IZDataList list = top.List.Model;
				top.List.OnFocus += myFocusDelegate;
				list.OnListUpdate += myListDelegate;
				top.Type.Text = "";
				top.Total.Text = list.Count.ToString();
				IZDataState state = top.List.Model as IZDataState;
				top.Status.Text = (state == null? "" : state.Status.ToString());
			}
		}
	}

	/// <summary>
	/// Set only when PlayPause finds a channel while Setup() returns false. NetworkHandler clears
	/// it on every notification, connected or not.
	/// </summary>
	private ZChannel channel;	// Channel to play when connected

	/// <summary>
	/// Created once and kept, so the same instances can be unsubscribed later.
	/// </summary>
	private ZDataListDelegate myListDelegate;
	private ZDataStateDelegate myStateDelegate;
	private BaseDataListGizmo.FocusDelegate myFocusDelegate;

	/// <summary>
	/// The delegates must exist before Push, because Push assigns Top, and Top subscribes them. The
	/// root page gets path "/".
	/// </summary>
	public override void Start(params object[] args) {
		instance = this;
		myListDelegate = new ZDataListDelegate(UpdateHandler);
		myStateDelegate = new ZDataStateDelegate(StateHandler);
		myFocusDelegate	= new BaseDataListGizmo.FocusDelegate(FocusHandler);
		pageStack = new DataBrowserPageStackGizmo();
		pageStack.Bounds = Valrolio.Gizmos.ValrolioStyles.FullScreen;
		pageStack.AttachTo(ZView.RootView);
		Push(ZData.Root,DataBrowserStrings.TopLevel,"/",null);
		ZView.RootView.Resource = null;
		ZView.RootView.Visible = true;

		// Start listening for network status changes
		ZNetworkManager.OnNetworkConnected += new ZNetworkManager.NetworkConnectedDelegate(NetworkHandler);
		// Register event handler
		ZContext.Context.RegisterEventHandler(this,typeof(ZUIEvent));
	}

	public override void Stop() {
		instance = null;
	}

	/// <summary>
	/// Reflects over the public, readable instance properties of the item. It skips those declared
	/// on ZDataItem, ZObject or object. Each property becomes one row: "prefix+Name=value"; a null
	/// value gets the IsNull string; a getter that throws gets the Failed string. A ZMetaData value
	/// is expanded recursively with the fixed prefix "MetaData.", so a Title of "Song" inside it
	/// shows as "MetaData.Title=Song".
	/// </summary>
	private void AddDetail(ZDataListArray list,object item,string prefix) {
		Type	itemType = item.GetType();
		foreach (PropertyInfo	prop in itemType.GetProperties(BindingFlags.Public|BindingFlags.Instance)) {
			if (prop.CanRead
				&& prop.DeclaringType != typeof(ZDataItem)
				&& prop.DeclaringType != typeof(ZObject)
				&& prop.DeclaringType != typeof(object)) {
				try {
					object value = prop.GetValue(item,null);
					if (value != null) {
						if (prop.PropertyType == typeof(ZMetaData)) {
							AddDetail(list,value,"MetaData.");
						} else {
							list.Add(new ZDataItem(prefix+prop.Name+"="+value));
						}
					} else {
						list.Add(new ZDataItem(prefix+prop.Name+DataBrowserStrings.IsNull));
					}
				} catch (Exception) {
					list.Add( new ZDataItem(prefix+prop.Name+DataBrowserStrings.Failed) );
				}
			}
		}
	}

	/// <summary>
	/// Collects the names of readable public instance properties whose declared type can be
	/// assigned to IZDataList. HandleSelect relies on this to cast the values it reads.
	/// </summary>
	private ZDataListArray GetListProperties(Type itemType) {
		ZDataListArray properties = new ZDataListArray();
		foreach (PropertyInfo	prop in itemType.GetProperties(BindingFlags.Public|BindingFlags.Instance)) {
			if (prop.CanRead && typeof(IZDataList).IsAssignableFrom(prop.PropertyType)) {
				properties.Add(new ZDataItem(prop.Name));
			}
		}
		return properties;
	}

	/// <summary>
	/// The page title is the item's runtime type name, and the item's Label becomes the next path
	/// segment.
	/// </summary>
	private void PushDetails(IZDataItem item) {
		ZDataListArray	data = new ZDataListArray();
		AddDetail(data,item,"");
		Push(data,item.GetType().ToString(),item.Label,null);
	}

	/// <summary>
	/// Builds the new path from the current top path. From "/" with label "Rock" the path is
	/// "/Rock"; with prop "Tracks" it becomes "/Rock.Tracks"; a prop of "Model" adds nothing. On
	/// the first push top is null, so the path stays "/" and the label is ignored.
	/// </summary>
	private void Push(IZDataList list,ZString title,ZString label,ZString prop) {
		ZString path = sSlash;
		// Build path for Top
		if (top != null) {
			path = top.Path.Text;
			// Avoids a double slash when the parent path is the root "/".
			if (!path.EndsWith(sSlash)) {
				path += sSlash;
			}
			path += label.UrlEncode();
			// Build path for Top.List.Current
			if (prop != null && prop != sModel) {
				path += sDot;
				path += prop;
			}
		}
		PELVAVEL.BrowserPage page = new PELVAVEL.BrowserPage();
		page.Header.Text = title;
		page.List.Model = list;
		page.Path.Text = path;
		// Top is assigned before the page is pushed. The state handler added below stays attached
		// until Pop removes this page.
		Top = page;
		pageStack.Push(page);
		IZDataState state = top.List.Model as IZDataState;
		if (state != null) {
			state.OnStateChange += myStateDelegate;
			// A model that is already in Error is refreshed at once if network setup succeeds.
			if (state.Status == ZDataStatus.Error && ZNetworkManager.Instance.Setup()) {
				state.Refresh();
			}
		}
	}

	/// <summary>
	/// Never removes the last page. The order matters: unsubscribe the state handler, detach the
	/// focus and list handlers through Top = null, pop the page, then re-attach them to the page
	/// now on top.
	/// </summary>
	public void Pop() {
		int	count = pageStack.Count;
		if (count > 1) {
			IZDataState model = top.List.Model as IZDataState;
			if (model != null) {
				model.OnStateChange -= myStateDelegate;
			}
			Top = null;
			pageStack.Pop();
			Top = (PELVAVEL.BrowserPage)pageStack.Peek();
		}
	}

	/// <summary>
	/// Subscribed only to the top page's list, so only its total is refreshed.
	/// </summary>
	private void UpdateHandler(IZDataList list,ZDataListUpdate update,int pos,int nitems) {
		top.Total.Text = list.Count.ToString();
	}

	/// <summary>
	/// Every pushed page's model stays subscribed until that page is popped, so this handler can
	/// fire for lower pages too. The status text changes only when the event comes from the top
	/// page's model.
	/// </summary>
	private void StateHandler(IZDataState data,ZDataStatus status) {
		IZDataState model = top.List.Model as IZDataState;
		if (data == model) {
			top.Status.Text = status.ToString();
		}
		switch (status) {
		case ZDataStatus.Ready:
			// On Ready, pages are popped until the top model is the one that changed or only one
			// page is left. Then one more Pop runs, which also removes that page if more than one
			// page remains.
			while (pageStack.Count > 1 && (top.List.Model as IZDataState) != data) {
				Pop();
			}
			Pop();
			break;
		}
	}

	/// <summary>
	/// Type stays blank when nothing is focused or the item is a plain ZDataItem. Focusing a
	/// channel sets its wallpaper as the background, and plays its announcement at system volume
	/// when the URI is non-empty.
	/// </summary>
	private void FocusHandler(BaseDataListGizmo listView,DataItemGizmo oldItem,DataItemGizmo newItem) {
		IZDataItem item = top.List.Current;
		top.Type.Text = (item == null || item.GetType() == typeof(ZDataItem) ? "" : top.List.Current.GetType().ToString());
		ZChannel	chan = item as ZChannel;
		if (chan != null) {
			top.Background.URL = chan.WallpaperURI;
			if (!ZString.IsNullOrEmpty(chan.AnnouncementURI)) {
				ZSound	sound = new ZSound(chan.AnnouncementURI,(int)ZSystemSounds.Volume);
				sound.Play();
			}
		}
	}

	/// <summary>
	/// On connect, each pending action first asks for 300 more seconds of Wi-Fi.
	/// </summary>
	private void NetworkHandler(bool connected) {
		if (connected) {
			// if we have a pending list load it
			IZDataState state = top.List.Model as IZDataState;
			if (state != null && state.Status == ZDataStatus.Error) {
				ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sDataBrowser, 300);
				state.Refresh();
			}
			// if we have a pending channel, play it
			if (channel != null) {
				ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sDataBrowser, 300);
				ZMediaConductorModel.Instance.PlayChannel( channel );
			}
		}
		// Reset the deferred channel
		channel = null;
	}

    /// <summary>
    /// Only OK responses act. A chosen name starting with "&lt;" is ignored. A name that is not
    /// found, or a property whose value is null, produces a message instead of a page. Passing prop
    /// adds the ".prop" suffix to the new page's path.
    /// </summary>
    public void HandlePropertySelect( ZAlertArgs args, ZAlertResult result ) {
        if ( result == ZAlertResult.OK ) {
			PropertyAlertArgs	pargs = (PropertyAlertArgs)args;
			ZString prop = (ZString)pargs.Data;
			if (prop.StartsWith("<")) {
				return;
			}
			IZDataItem item = pargs.Item;
			PropertyInfo	pinfo = item.GetType().GetProperty(prop.ToString());
			if (pinfo == null) {
				ShowMessage(prop+DataBrowserStrings.PropertyNotFoundMessage);
				return;
			}
			object value = pinfo.GetValue(item,null);
			if (value == null) {
				ShowMessage(prop+DataBrowserStrings.PropertyNullMessage);
				return;
			}
			Push((IZDataList)value,item.Label,item.Label,prop);
		}
	}

	/// <summary>
	/// With no list properties the user sees a message. With exactly one, its value is pushed
	/// directly with no path suffix. With several, the None entry is appended and a modal chooser
	/// is shown, which is answered through HandlePropertySelect.
	/// </summary>
	public void HandleSelect(IZDataItem item) {
		ZDataListArray	properties = GetListProperties(item.GetType());
		if (properties.Count == 0) {
			ShowMessage(DataBrowserStrings.NoPropertiesMessage);
			return;
		}
		if (properties.Count == 1) {
			ZDataItem	property = (ZDataItem)properties[0];
			object value = item.GetType().GetProperty((string)property.Label).GetValue(item,null);
			if (value == null) {
				ShowMessage(property.Label+DataBrowserStrings.PropertyNullMessage);
				return;
			}
			if (value is IZDataList) {
				Push((IZDataList)value,item.Label,item.Label,null);
			}
			return;
		}
		properties.Add( new ZDataItem(DataBrowserStrings.None) );
		PropertyAlertArgs	args = new PropertyAlertArgs(item,properties);
		args.OnResponse += new ZAlertArgs.ResponseDelegate(HandlePropertySelect);
		ZAlertManager.Instance.ShowAlert(args);
	}

	public void ShowMessage(ZString text) {
		MessageAlertArgs	args = new MessageAlertArgs(text);
		ZAlertManager.Instance.ShowAlert(args);
	}

	/// <summary>
	/// Registered for ZUIEvent in Start; every UI event extends Wi-Fi by 300 seconds. Returning
	/// true consumes a button; returning false lets it reach the list.
	/// </summary>
	public bool HandleEvent(ZEvent evt) {
		// Prolong Wifi on any UI activity
		if (evt is ZUIEvent) {
			ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sDataBrowser, 300);
		}
		ZButtonEvent buttonEvent = evt as ZButtonEvent;
		if (buttonEvent != null) {
			switch (buttonEvent.Button) {
			case ZButton.Right:
			case ZButton.Options:
				// Show item properties
				IZDataItem item = top.List.Current;
				// Plain ZDataItem rows have no extra properties worth listing, so no details page
				// is pushed for them.
				if (item != null && item.GetType() != typeof(ZDataItem)) {
					PushDetails(item);
				}
				return true;
			case ZButton.PlayPause:
				// Play selected media, channel or collection.
				item = top.List.Current;
				ZChannel chan = item as ZChannel;
				if (chan != null) {
					if (ZNetworkManager.Instance.Setup()) {
						ZMediaConductorModel.Instance.PlayChannel(chan);
					} else {
						// Save the channel for when we're connected
						channel = chan;
					}
					return true;
				}
				ZMediaObject media = item as ZMediaObject;
				if (media != null) {
					ZMediaConductorModel.Instance.PlayMedia(media);
					return true;
				}
				// PlayPause is consumed even when the focused item is neither a channel nor media.
				return true;
			case ZButton.Next:
				// Delete Media
				item = top.List.Current;
				media = item as ZMediaObject;
				if (media != null) {
					media.Delete();
					return true;
				}
				return true;
			case ZButton.Select:
				// Play selected media in its list. This handler sees Select before the list does,
				// so any other row (a collection too; Play plays one) is left to the list, which
				// opens it.
				item = top.List.Current;
				media = item as ZMediaObject;
				if (media != null && !media.IsCollection) {
					// The iterator starts at the focused index, so playback can go on through the
					// rest of the list.
					ZMediaListIterator iter = ZMediaList.IteratorFor(top.List.Model,top.List.Index);
					ZMediaConductorModel.Instance.PlayMedia(iter);
					return true;
				}
				return false;
			case ZButton.Left:
			case ZButton.Back:
				// Close window
				Pop();
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Prefers LongName and falls back to ShortName, which is returned even if it is empty.
	/// </summary>
	public static ZString GetChannelName(ZChannel chan) {
		if (!ZString.IsNullOrEmpty(chan.LongName)) {
			return chan.LongName;
		} else {
			return chan.ShortName;
		}
	}

	public static ZString GetCategoryName(ZCategory cat) {
		if (!ZString.IsNullOrEmpty(cat.LongName)) {
			return cat.LongName;
		} else {
			return cat.ShortName;
		}
	}

	/// <summary>
	/// The explicit interface implementation reports the applet's own Name to the event system.
	/// </summary>
	ZString IZEventHandler.Name {
		get { return base.Name; }
	}
}

/// <summary>
/// Loads the 11 display strings once per process. The enum maps each name to its slot, covering 0
/// to 10 in no particular order.
/// </summary>
public sealed class DataBrowserStrings : ZStringTable {
	public enum Index {
		StartupMessage=9, Message=4, SelectProperty=5, PropertyNotFoundMessage=7,
		TopLevel=0, None=1, IsNull=2, PropertyNullMessage=8, Failed=3, NoPropertiesMessage=6,
		EmptyListMessage=10,
	}

	public static readonly string Source = "asset:/DataBrowser/DataBrowserStrings.zsb";

	public static readonly int Version = 1;

	public static readonly ZString TopLevel;
	public static readonly ZString None;
	public static readonly ZString IsNull;
	public static readonly ZString Failed;
	public static readonly ZString Message;
	public static readonly ZString SelectProperty;
	public static readonly ZString NoPropertiesMessage;
	public static readonly ZString PropertyNotFoundMessage;
	public static readonly ZString PropertyNullMessage;
	public static readonly ZString StartupMessage;
	public static readonly ZString EmptyListMessage;

	/// <summary>
	/// Static field initializers run before the static constructor body, so Strings is already
	/// loaded when the constructor indexes into it.
	/// </summary>
	public static readonly ZString[] Strings
		= ZStringTable.Load(Source,Version,11);

	static DataBrowserStrings() {
		TopLevel = Strings[(int)DataBrowserStrings.Index.TopLevel];
		None = Strings[(int)DataBrowserStrings.Index.None];
		IsNull = Strings[(int)DataBrowserStrings.Index.IsNull];
		Failed = Strings[(int)DataBrowserStrings.Index.Failed];
		Message = Strings[(int)DataBrowserStrings.Index.Message];
		SelectProperty = Strings[(int)DataBrowserStrings.Index.SelectProperty];
		NoPropertiesMessage = Strings[(int)DataBrowserStrings.Index.NoPropertiesMessage];
		PropertyNotFoundMessage = Strings[(int)DataBrowserStrings.Index.PropertyNotFoundMessage];
		PropertyNullMessage = Strings[(int)DataBrowserStrings.Index.PropertyNullMessage];
		StartupMessage = Strings[(int)DataBrowserStrings.Index.StartupMessage];
		EmptyListMessage = Strings[(int)DataBrowserStrings.Index.EmptyListMessage];
	}

	public DataBrowserStrings() {}
}

} // namespace
