/*
 * Describes one launcher entry built from an XML config: applet name, label, icon path and
 * presence-only flags. Each entry also owns a view whose image set holds a small and a big
 * rendering of the icon. LoadAllFromConfig parses the config, picks the section for the configured
 * partner and returns the entries in document order. ZircularMenu then takes over the views'
 * bounds and visibility.
 */
using System;
using System.Collections;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Valrolio.Gizmos;

namespace ValrolioZwitcher
{
	class Zwapplet
	{
		#region Constants ================================
		static readonly ZString sName = new ZString("name");
		static readonly ZString sLabel = new ZString("label");
		static readonly ZString sIcon = new ZString("icon");
		static readonly ZString sFirst = new ZString("first");
		static readonly ZString sStart = new ZString("start");
		static readonly ZString sPreload = new ZString("preload");
		static readonly ZString sDebug = new ZString("debug");
		#endregion

		public readonly ZString ZAppletName;

		internal ZString icon;
		internal ZString iconAsset;
		internal ZString label;

		public readonly bool Start;
		public readonly bool First;
		public readonly bool Preload;

		#region Constants ================================
		static readonly ZString sZwitcherAsset = new ZString("asset:/Zwitcher/");
		static readonly ZString sZwitcherUnderscore = new ZString("_");
		static readonly ZString sZwitcherx = new ZString("x");
		static readonly ZString sZwitcherSmall = new ZString(ZircularMenu.SMALL);
		static readonly ZString sZwitcherBig = new ZString(ZircularMenu.BIG);
		static readonly ZString sZwitcherPng = new ZString(".png");
		#endregion

		public readonly ZView View;
		/// <summary>
		/// Visibility lives on the view, so hiding an entry hides its icon too; ZircularMenu skips
		/// invisible entries when moving and laying out.
		/// </summary>
		internal bool Visible
		{
			get { return View.Visible; }
			set { View.SetVisible(value); }
		}

		internal Zwapplet(ZString name, ZString label, ZString icon, bool first, bool start, bool preload)
		{
			ZAppletName = name;
			this.icon = icon;
			this.iconAsset = icon;
			// An icon with no ':' is treated as a bare name under asset:/Zwitcher/; one containing
			// ':' is used as given.
			if (icon.IndexOf(':') < 0)
			{
				this.iconAsset = sZwitcherAsset + icon;
			}
			this.label = label;
			this.First = first;
			this.Start = start;
			this.Preload = preload;
			this.View = CreateView();
		}

		ZView CreateView()
		{
			ZView view = new ZView();
			ZImage[] images = new ZImage[2];
			ZString imageAsset;

			// File names follow iconAsset_SMALLxSMALL.png here and iconAsset_BIGxBIG.png below,
			// using the sizes from ZircularMenu, so both files must exist per icon.
			imageAsset = iconAsset + sZwitcherUnderscore + sZwitcherSmall + sZwitcherx + sZwitcherSmall + sZwitcherPng;
			images[0] = new ZImage(imageAsset);

			imageAsset = iconAsset + sZwitcherUnderscore + sZwitcherBig + sZwitcherx + sZwitcherBig + sZwitcherPng;
			images[1] = new ZImage(imageAsset);

			ZImageSet imageSet = new ZImageSet(images);
			view.SetResource(imageSet, ZAlign.Tile);
			return view;
		}

		internal void Load()
		{
			if (View.Resource as ZImageSet != null)
			{
				(View.Resource as ZImageSet).Load();
			}
		}

		internal static ArrayList LoadAllFromConfig()
		{
			ZRegistry registry = ZRegistry.Instance;
			// Local with the same text as the static sName field.
			ZString sName = "name";
			// Chooses which config section to use, defaulting to ZSI.
			ZString partner = registry.Get("system.partner.config", "ZSI");


			ArrayList applets = new ArrayList();

			ZXML zz = new ZXML();
			ZXMLNode root;

			// When the goodies file exists, it replaces the standard config entirely.
			if (ZUri.Exists("asset:/System/Zwitcher.config-goodies.xml"))
			{
				root = zz.Parse("asset:/System/Zwitcher.config-goodies.xml");
			}
			else
			{
				root = zz.Parse("asset:/System/Zwitcher.config.xml");
			}

			// If a top-level child's name attribute equals partner, that child's children become
			// the entries; otherwise the children of the document root are read directly as
			// entries.
			for (ZXMLNode configNode = root.Child; configNode != null; configNode = configNode.Next)
			{
				if (configNode.GetAttributeValue(sName) == partner)
				{
					root = configNode;
					break;
				}
			}

			for (ZXMLNode node = root.Child; node != null; node = node.Next)
			{
				ZString attrName = node.GetAttributeValue(sName);
				ZString attrLabel = node.GetAttributeValue(sLabel);
				ZString attrIcon = node.GetAttributeValue(sIcon);
				// Each flag depends only on whether the attribute is present, not on its value.
				bool attrFirst = node.GetAttributeValue(sFirst) != null;
				bool attrStart = node.GetAttributeValue(sStart) != null;
				bool attrPreload = node.GetAttributeValue(sPreload) != null;
				bool attrDebug = node.GetAttributeValue(sDebug) != null;

				Zwapplet applet =
					new Zwapplet(attrName, attrLabel, attrIcon, attrFirst, attrStart, attrPreload);
				// Debug entries still get a view built, but they are left out of the returned
				// list.
				if (!attrDebug)
				{
					applets.Add(applet);
				}
			}

			return applets;
		}
	}
}
