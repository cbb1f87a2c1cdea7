/*
 * Valrolio page that implements ISettingsPage, holding the node and child gizmos that
 * SettingsNavigation reads and fills: title, footer, detail, icon, slider and slider text. Those
 * gizmos are assigned from outside. When the page is deactivated non-deeper and its node was
 * pushed externally, it finishes the node, commits the registry and dismisses the Valrolio
 * settings navigation.
 */
using ZAP.Device;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaPlayer;

using Products.Settings;
using Valrolio.Gizmos;

namespace Valrolio.Settings {
	public class ValrolioSettingsPageGizmo : ValrolioPageGizmo, Products.Settings.ISettingsPage, IDataListProvider {
		private Products.Settings.SettingsNode node = null;

		private Products.Settings.SettingsSwitchingGizmo switcher = null;

		private ZAP.Gizmos.TextGizmo  title  = null;
		private ZAP.Gizmos.TextGizmo  footer = null;
		private ZAP.Gizmos.TextGizmo  detail = null;
		private ZAP.Gizmos.ImageGizmo icon   = null;

		private SettingsSliderGizmo     slider     = null;
		private ZAP.Gizmos.DataItemGizmo sliderText = null;

		private bool isLeafPage = false;

		
		public ValrolioSettingsPageGizmo() {
		}

		public SettingsNode Node {
			get { return this.node; }
			set { this.node = value; }
		}

		public SettingsSwitchingGizmo Switcher {
			get { return this.switcher; }
			// Also points the switcher back at this page, so the value must not be null.
			set { this.switcher = value; this.switcher.Page = this; }
		}

		public TextGizmo Title2 {
			get { return this.title; }
			set { this.title = value; }
		}

		public TextGizmo Footer2 {
			get { return this.footer; }
			set { this.footer = value; }
		}

		public TextGizmo Detail {
			get { return this.detail; }
			set { this.detail = value; }
		}

		public ImageGizmo Icon {
			get { return this.icon; }
			set { this.icon = value; }
		}

		public SettingsSliderGizmo Slider {
			get { return this.slider; }
			set { this.slider = value; }
		}

		public DataItemGizmo SliderText {
			get { return this.sliderText; }
			set { this.sliderText = value; }
		}

		public bool IsLeafPage {
			get { return this.isLeafPage; }
			set { this.isLeafPage = value; }
		}


		//
		// PageGizmo overrides
		//
		public override void Deactivate(bool deeper) {
			// Runs only when deeper is false and the node was marked UnhookAfterPop by
			// SettingsNavigation's external push methods; the base deactivation runs in every
			// case, after this block.
			if (!deeper && this.node != (SettingsNode)null && this.node.UnhookAfterPop) {
				this.node.NodeDeactivated();

				ZRegistry.Instance.Commit();

				ValrolioSettingsNavigation.Dismiss();
			}
			base.Deactivate(deeper);
		}
	}
}
