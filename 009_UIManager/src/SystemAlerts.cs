/*
 * Owns the listeners that raise system alerts, creating them in two phases and disposing them all
 * together. MTPListener and PowerListener start listening in their own constructors, so creating
 * them is what turns them on.
 */
using ZAP.Core;
using ZAP.MediaConductor;
using ZAP.Utils;
using ValrolioControls = Valrolio.Gizmos.ValrolioStyles;

using Products.Gizmos;
using Valrolio.Toolbox;

namespace UIManager
{
	public class SystemAlerts
	{
		private SDListener sdListener;
		private MTPListener mtpListener;
		private NetworkSetupListener networkSetupListener;
		private VolumeChangeListener volumeListener;
		private UpgradeListener upgradeListener;
		private UserAlertListener userAlertListener;
		private ServiceLoginListener serviceLoginListener;
		private PowerListener powerListener;

		public SystemAlerts()
		{
		}

		public void StartEarly()
		{
			sdListener = new SDListener();
			mtpListener = new MTPListener();
			networkSetupListener = new ValrolioNetworkSetupListener();
			upgradeListener = new UpgradeListener();
			userAlertListener = new UserAlertListener();
			powerListener = new PowerListener();
		}

		public void StartLate()
		{
			volumeListener = new VolumeChangeListener();
			serviceLoginListener = new ServiceLoginListener();
		}

		/// <summary>
		/// Disposes all eight listeners, so both StartEarly and StartLate must have run first;
		/// otherwise a field is still null and the call throws.
		/// </summary>
		public void Stop()
		{
			sdListener.Dispose();
			mtpListener.Dispose();
			networkSetupListener.Dispose();
			volumeListener.Dispose();
			upgradeListener.Dispose();
			userAlertListener.Dispose();
			serviceLoginListener.Dispose();
			powerListener.Dispose();
		}
	}
}
