/*
 * List gizmo whose row selection only runs the referring node's action, if one is set. Unlike
 * SettingsChoicesGizmo, it neither changes a selection nor pops the page.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;

namespace Products.Settings
{
	public class SettingsDataListGizmo : DataListGizmo, ISettingsReferringNodeProvider
	{
		public SettingsDataListGizmo()
		{
		}

		public ISettingsActionProvider ReferringNode
		{
			get
			{
				return referringNode;
			}

			set
			{
				referringNode = value;
			}
		}

		public override void HandleSelect()
		{
			if (ReferringNode != null)
				ReferringNode.Action();
		}
		private ISettingsActionProvider referringNode;
	}
}
