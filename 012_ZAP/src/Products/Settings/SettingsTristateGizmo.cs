/*
 * Three-state switch that maps Selected 0 to off, 1 to semi and 2 to on. Setting SemiEnabled to
 * false leaves the state unchanged.
 */
using ZAP.Core;
using ZAP.Gizmos;

namespace Products.Settings
{
	public class SettingsTristateGizmo : SwitchingGizmo
	{
		public SettingsTristateGizmo()
		{
		}

		public bool Enabled
		{
			set
			{
				if (value)
					Selected = 2;
				else
					Selected = 0;
			}
			get
			{
				return Selected == 2;
			}
		}

		public bool SemiEnabled
		{
			set
			{
				if (value)
					Selected = 1;
			}
			get
			{
					return Selected == 1;
			}
		}

		public ImageGizmo OffGizmo;
		public ImageGizmo SemiGizmo;
		public ImageGizmo OnGizmo;
	}
}
