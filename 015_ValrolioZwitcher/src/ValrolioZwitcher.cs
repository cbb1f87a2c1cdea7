/* ValrolioZwitcher.cs
 * 
 * ZWITCHER: Zune Switcher.
*/

using System;

using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaPlayer;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.Sounds;
using ZAP.Utils;
using Valrolio.Gizmos;
using Products.Gizmos;

namespace ValrolioZwitcher
{
	public class ValrolioZwitcher : ZApplet, IZEventHandler
	{
		ZircularMenu menu;
		ZView dim;

		ZUITimer inactivityTimer;
		int inactivityDelay;
		int inactivityDelayLong;
		ZString lastRunningAppName;

		public ValrolioZwitcher()
		{
		}

		#region Constants ================================
		static readonly ZString sNowPlaying = "Valrolio.NowPlaying";
		static readonly ZString sToolTime = "ToolTime";
		#endregion

		public override void Start(params object[] args)
		{
			ZView.RootView.Resource = null;
			ZView.RootView.Visible = true;

			ZRegistry registry = ZRegistry.Instance;

			if (inactivityDelay == 0)
			{
				inactivityDelay = registry.GetInt("ZAP.Config.appshorttimeout", 10000);
			}
			if (inactivityDelayLong == 0)
			{
				inactivityDelayLong = registry.GetInt("ZAP.Config.applongtimeout", 22000);
			}

			dim = new ZView();
			dim.Bounds = ZView.RootView.Bounds;
			dim.Resource = new ZColor((uint)ZColors.Black);
			dim.Transparency = 0;
			dim.Name = "Dim";
			dim.AttachTo(ZView.RootView);


			Context.RegisterEventHandler(this, typeof(MenuSelectEvent));
			Context.RegisterEventHandler(this, typeof(ZAppletSuspensionEvent));
			Context.RegisterEventHandler(this, typeof(ZAppletArgsEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZAppletArgsEvent));


			#if true
			// Repair media databases
			if (ZMediaManager.Instance.NeedsRepair)
			{
				ValrolioPleaseWaitOverlayArgs pleaseWaitArgs =
					new ValrolioPleaseWaitOverlayArgs();
				pleaseWaitArgs.Message = ValrolioGizmoStrings.RepairingMedia;
				pleaseWaitArgs.System = true;
				ZAlertManager.Instance.ShowAlert(pleaseWaitArgs);
				ZMediaManager.Instance.RepairMedia();
				ZAlertManager.Instance.DismissAlert(pleaseWaitArgs, ZAlertResult.OK);
			}
			#endif


			inactivityTimer = new ZUITimer(60000);
			inactivityTimer.OnTimerExpire += HideMenuOnTimeout;
			inactivityTimer.Cancel();

			menu = new ZircularMenu(Context);
			menu.TurnTo(0);
			menu.Items = Zwapplet.LoadAllFromConfig();
			menu.Bounds = new ZRectangle(0, ZView.RootView.Height - 50, ZView.RootView.Width, menu.Height);
			menu.AttachTo(ZView.RootView);

			StartFirstApplets();

			ShowMenu(true);
		}

		public void StartFirstApplets()
		{
			for (int i = 0; i < menu.Items.Count; ++i)
			{
				Zwapplet item = (Zwapplet)menu.Items[i];
				if (item.First)
				{
					ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(ZTime.Now - 60000, item.ZAppletName));
					break;
				}
			}

			for (int i = 0; i < menu.Items.Count; ++i)
			{
				Zwapplet item = (Zwapplet)menu.Items[i];
				if (item.Preload && !item.First)
				{
					ZContext.Context.Listener.PostEvent(new ZAppletPreloadEvent(item.ZAppletName));
				}
			}
		}

		public void Zwitch(int index, params object[] args)
		{
			Zwapplet item = (Zwapplet) menu.Items[index];
			ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(item.ZAppletName, args));
		}

		public void UpdateMenu()
		{
			// Handle now playing
			ZMediaPlayerState playerState = ZMediaConductorModel.Instance.State.PlayerState;
			if (playerState.MediaIter != null && !playerState.AtEnd)
			{
				menu.ShowZwapplet(sNowPlaying);
			}
			else
			{
				menu.HideZwapplet(sNowPlaying);
			}

			// Handle updates
			bool showToolTime = false;
			ZStorageCard sc = ZDevice.Device.GetStorageCard();
			if (sc != null && sc.CardPresent)
			{
				if (System.IO.Directory.Exists(sc.Path + "/OBLAVAN/Updates/"))
				{
					showToolTime = true;
				}
				if (System.IO.Directory.Exists(sc.Path + "/oblavan/Updates/"))
				{
					showToolTime = true;
				}
			}

			if (showToolTime)
			{
				menu.ShowZwapplet(sToolTime);
			}
			else
			{
				menu.HideZwapplet(sToolTime);
			}

			// Load items
			menu.Load();
		}

		void HideMenuOnTimeout(ZTimer timer, long time)
		{
			ShowMenu(false);
		}

		public virtual void ShowMenu(bool visible)
		{
			ShowMenu(visible, false);
		}

		public virtual void ShowMenu(bool visible, bool defaultSelection)
		{
			if (menu.Visible == visible)
			{
				return;
			}

			if (visible)
			{
				UpdateMenu();
				inactivityTimer.Reset();

				long now = ZAnimation.Now;
				ZAnimation animation =
					new ZAnimation(now, 250, ZMotion.EASE_OUT);

				if (defaultSelection)
				{
					menu.TurnTo(0);
				}
				else if (lastRunningAppName == null || !menu.TurnToZwapplet(lastRunningAppName))
				{
					menu.TurnTo(0);
				}
				menu.Jiggle(now + 100);
				menu.SetBounds(new ZRectangle(0, ZView.RootView.Height - menu.Height, ZView.RootView.Width, menu.Height), animation);
				menu.SetVisible(true);

				dim.SetTransparency(100);
			}
			else
			{
				inactivityTimer.Cancel();

				ZAnimation up = new ZAnimation(250, ZMotion.EASE_IN);
				ZAnimation down = new ZAnimation(up.EndTime, 1);

				menu.SetBounds(new ZRectangle(0, ZView.RootView.Height - 50, ZView.RootView.Width, menu.Height), up);
				menu.SetVisible(false, down);

				dim.SetTransparency(0, down);
			}
		}

		#region IZEventHandler
		ZString IZEventHandler.Name
		{
			get { return base.Name; }
		}
		public virtual bool HandleEvent(ZEvent evt)
		{
			MenuSelectEvent menuEvt = evt as MenuSelectEvent;
			if (menuEvt != null && menuEvt.Menu == menu)
			{
				Zwitch(menuEvt.Index, "--reset");
				ShowMenu(false);
				return false;
			}

			ZAppletSuspensionEvent suspendEvent = evt as ZAppletSuspensionEvent;
			if (suspendEvent != null && suspendEvent.Context == ZContext.Context)
			{
				if (!suspendEvent.Suspended)
				{
					ShowMenu(true);
				}
				else
				{
					ShowMenu(false);
				}
			}

			ZAppletArgsEvent appArgEvt = evt as ZAppletArgsEvent;
			if (appArgEvt != null && appArgEvt.Args[0] is string)
			{
				string arg = appArgEvt.Args[0] as string;
				if (arg.StartsWith("--lastAppName="))
				{
					int start;
					start = arg.IndexOf('\"') + 1;
					if (start <= 0)
					{
						start = arg.IndexOf('\'') + 1;
					}

					lastRunningAppName = arg.Substring(start, arg.Length - start - 1);
				}
			}

			return false;
		}
		#endregion
	}

	public class MenuSelectEvent : ZEvent
	{
		public readonly ZView Menu;
		public readonly int Index;
		public MenuSelectEvent(ZView menu, int index)
		{
			Menu = menu;
			Index = index;
		}
		public override string ToParamString()
		{
			return string.Format("{0},{1},{2}", base.ToParamString(), Menu, Index);
		}
	}
}
