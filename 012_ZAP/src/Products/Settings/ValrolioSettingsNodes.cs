using System;

using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Device;

using ZAP.Sounds;
using ZAP.AudioIOManager;

using Products.Settings;

namespace Products.Settings
{
#if DUPLICATE // these four interfaces have fuller files of their own (ISettings*Provider.cs)
	public interface ISettingsActionProvider
	{
		bool PopAfterAction {get; set;}
		void Action();
	}

	public interface ISettingsChoiceProvider
	{
		SettingsChoices Choices {get; set;}
		void SyncChoices();
	}

	public interface ISettingsRangeProvider
	{
		SettingsRange Range {get; set;}
	}

	public interface ISettingsStatusProvider
	{
		ZString Status {get;}
		void UpdateStatus();
		ZImage Icon {get; set;}
	}
#endif

	public class SettingsNode : ZDataItem, IZEventHandler
	{
		private ISettingsPage page;

		private ZString pageTitle;

		private ZString pageFooter;

		private Type pageType;

		private Type nodeType;

		private IZDataList dataList;

		private ZString detail;

		private ZString staticStatus;

		private ZImage icon;

		private SettingsNode altNode;

		private SwitchingGizmo switcher;

		private ZString appName;

		public bool NeedsDock;

		public bool NeedsFmDock;

		public bool NeedsCard;

		public bool NeedsPassword;

		public bool NeedsStatusSync;

		public bool UnhookAfterPop;

		public bool UseAltNodeIfSimulator;

		public int SyncTimerInterval;

		public int AppIdleTimeout;

		public bool NeedsDockAndDockNotFound
		{
			get
			{
				// An FM dock requirement fails either when no dock is present or when the dock has
				// no FM transmitter.
				return (NeedsDock && ZDock.Dock == null) || (NeedsFmDock && (ZDock.Dock == null || ZDock.Dock.FMTransmitter == null));
			}
		}

		public ISettingsPage Page
		{
			get
			{
				return page;
			}
			set
			{
				page = value;
			}
		}

		public ZString PageTitle
		{
			get
			{
				return pageTitle;
			}
			set
			{
				pageTitle = value;
			}
		}

		public ZString PageFooter
		{
			get
			{
				return pageFooter;
			}
			set
			{
				pageFooter = value;
			}
		}

		public Type PageType
		{
			get
			{
				return pageType;
			}
			set
			{
				pageType = value;
			}
		}

		public Type NodeType
		{
			get
			{
				return nodeType;
			}
			set
			{
				nodeType = value;
			}
		}

		public IZDataList DataList
		{
			get
			{
				return dataList;
			}
			set
			{
				dataList = value;
			}
		}

		public ZString Detail
		{
			get
			{
				return detail;
			}
			set
			{
				detail = value;
			}
		}

		public ZString StaticStatus
		{
			get
			{
				return staticStatus;
			}
			set
			{
				staticStatus = value;
			}
		}

		public ZImage Icon
		{
			get
			{
				return icon;
			}
			set
			{
				icon = value;
			}
		}

		public SettingsNode AltNode
		{
			get
			{
				return altNode;
			}
			set
			{
				altNode = value;
			}
		}

		public SwitchingGizmo Switcher
		{
			get
			{
				return switcher;
			}
			set
			{
				switcher = value;
			}
		}

		public ZString AppName
		{
			get
			{
				return appName;
			}
			set
			{
				appName = value;
			}
		}

		public virtual bool UseAltNode
		{
			get
			{
			    return false;
			}
		}

		public virtual ZString Name
		{
			get
			{
				return new ZString("SettingsNode");
			}
		}

		/// <summary>
		/// Copies configuration fields and the label only. dataList and icon are not copied.
		/// </summary>
		public void CloneSome(SettingsNode n)
		{
			this.NeedsDock              =        n.NeedsDock;
			this.NeedsFmDock            =        n.NeedsFmDock;
			this.NeedsCard              =        n.NeedsCard;
			this.NeedsPassword          =        n.NeedsPassword;
			this.NeedsStatusSync        =        n.NeedsStatusSync;
			this.UnhookAfterPop         =        n.UnhookAfterPop;
			this.UseAltNodeIfSimulator  =        n.UseAltNodeIfSimulator;
			this.SyncTimerInterval      =        n.SyncTimerInterval;
			this.AppIdleTimeout         =        n.AppIdleTimeout;
			this.page                   =        n.page;
			this.pageTitle              =        n.pageTitle;
			this.pageFooter             =        n.pageFooter;
			this.pageType               =        n.pageType;
			this.nodeType               =        n.nodeType;
			this.detail                 =        n.detail;
			this.staticStatus           =        n.staticStatus;
			this.altNode                =        n.altNode;
			this.switcher               =        n.switcher;
			this.appName                =        n.appName;
			this.Label                  =        n.Label;
		}

		public virtual void NodeActivated()
		{
		}

		public virtual void NodeDeactivated()
		{
		}

		public virtual bool HandleEvent(ZEvent evt)
		{
			return false;
		}
	}

	public class SettingsNodeWithAction : SettingsNode, ISettingsActionProvider
	{
		private bool popAfterAction = true;

		public virtual bool PopAfterAction
		{
			get
			{
				return popAfterAction;
			}
			set
			{
				popAfterAction = value;
			}
		}

		public virtual void Action()
		{
		}
	}

	public class SettingsNodeBool : SettingsNodeChoice, ISettingsEnabledProvider
	{
		protected int indexTrueOnYes;

		/// <summary>
		/// With the defaults, choice 0 means true/on and choice 1 means false/off. Both entries are
		/// added in the constructor.
		/// </summary>
		protected int indexFalseOffNo = 1;

		public int IndexTrueOnYes
		{
			get
			{
				return indexTrueOnYes;
			}
			set
			{
				indexTrueOnYes = value;
			}
		}

		public int IndexFalseOffNo
		{
			get
			{
				return indexFalseOffNo;
			}
			set
			{
				indexFalseOffNo = value;
			}
		}

		public virtual bool Enabled
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public SettingsNodeBool()
		{
			AutoSizeChoices = true;
			choices.Add(new SettingsChoice());
			choices.Add(new SettingsChoice());
		}

		public override void SyncChoices()
		{
			choices.Select((!Enabled) ? indexFalseOffNo : indexTrueOnYes);
			choices.DataChanged();
		}

		public override void Action()
		{
			// Reads the user's selection back as the new Enabled value, then re-syncs so the
			// display shows what the setter actually kept.
			Enabled = choices.Bracket(IndexTrueOnYes).Selected;
			SyncChoices();
		}
	}

	public class SettingsNodeBoolWithStatus : SettingsNodeBool, ISettingsStatusProvider, IZDataItem
	{
		public virtual ZString Status
		{
			get
			{
				if (NeedsDockAndDockNotFound)
				{
					return null;
				}
				if (Enabled)
				{
					return choices.Bracket(indexTrueOnYes).LabelStatus;
				}
				return choices.Bracket(indexFalseOffNo).LabelStatus;
			}
		}

		public void UpdateStatus()
		{
			DataChanged();
		}

		ZImage ISettingsStatusProvider.Icon
		{
			get
			{
				return Icon;
			}
			set
			{
				Icon = value;
			}
		}
	}

	public class SettingsNodeChoice : SettingsNodeWithAction, ISettingsChoiceProvider
	{
		public bool AutoSizeChoices;

		protected SettingsChoices choices = new SettingsChoices();

		public SettingsChoices Choices
		{
			get
			{
				return choices;
			}
			set
			{
				choices = value;
			}
		}

		public virtual int Chosen
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public virtual void SyncChoices()
		{
			if (choices.SingleSelect)
			{
				choices.Select(Chosen);
			}
			choices.DataChanged();
		}

		public override void Action()
		{
			// Chosen is written only when a valid selection exists. The sync afterwards always
			// runs, which resets the display to the stored value.
			if (choices.MostRecentlySelectedIndexValid)
			{
				Chosen = choices.MostRecentlySelectedIndex;
			}
			SyncChoices();
		}
	}

	public class SettingsNodeChoiceWithStatus : SettingsNodeChoice, ISettingsStatusProvider, IZDataItem
	{
		public virtual ZString Status
		{
			get
			{
			    if (NeedsDockAndDockNotFound)
			    {
			        return null;
			    }

			    if (choices.SingleSelect)
			    {
			        // Reading the status also moves the selection to Chosen, as a side effect.
			        choices.Select(Chosen);
			        return choices.NoneSelected ? ZStrings.Empty : choices.SelectedChoice.LabelStatus;
			    }

			    // In multi-select mode the status is the number of selected choices.
			    return new ZString(choices.SelectedCount);
			}
		}

		public void UpdateStatus()
		{
			DataChanged();
		}

		ZImage ISettingsStatusProvider.Icon
		{
			get
			{
				return Icon;
			}
			set
			{
				Icon = value;
			}
		}
	}

	public class SettingsNodeRange : SettingsNodeWithAction, ISettingsRangeProvider
	{
		public bool ImmediateAction = true;

		protected SettingsRange range = new SettingsRange();

		public SettingsRange Range
		{
			get
			{
				return range;
			}
			set
			{
				range = value;
			}
		}

		public virtual int Value
		{
			get
			{
				return 50;
			}
			set
			{
			}
		}

		public SettingsNodeRange()
		{
			// This virtual call runs in the base constructor, before derived constructors have
			// run, so any override must not depend on state set in them.
			range.Value = this.Value;
		}

		public override void Action()
		{
			this.Value = range.Value;
		}
	}

	public class SettingsNodeRangeWithStatus : SettingsNodeRange, ISettingsStatusProvider, IZDataItem
	{
		public bool ShowPercentSign;

		public ZString OffText
		{
			get
			{
				return offText;
			}
			set
			{
				offText = value;
			}
		}

		private ZString offText = new ZString("Off");

		public virtual ZString Status
		{
			get
			{
				// Reloads the live value before formatting. A value of 0 shows OffText, and for
				// example 35 shows as "35%" when ShowPercentSign is set.
				range.Value = this.Value;
				if (range.Value == 0)
				{
					return OffText;
				}
				if (ShowPercentSign)
				{
					return new ZString(range.Value + "%");
				}
				return new ZString(range.Value);
			}
		}

		public virtual void UpdateStatus()
		{
			DataChanged();
		}

		ZImage ISettingsStatusProvider.Icon
		{
			get
			{
				return Icon;
			}
			set
			{
				Icon = value;
			}
		}

	}
}

namespace Valrolio.Settings
{
	public class ValrolioSettingsNodeOnOffWS : SettingsNodeBoolWithStatus
	{
		public ValrolioSettingsNodeOnOffWS()
		{
			this.AutoSizeChoices = true;
			this.Choices.Bracket(this.IndexTrueOnYes ).Label = ValrolioSettingsStrings.OnCaps;
			this.Choices.Bracket(this.IndexTrueOnYes ).Short = ValrolioSettingsStrings.On;
			this.Choices.Bracket(this.IndexFalseOffNo).Label = ValrolioSettingsStrings.OffCaps;
			this.Choices.Bracket(this.IndexFalseOffNo).Short = ValrolioSettingsStrings.Off;
		}
	}
}

namespace Valrolio.Settings
{
	public class ValrolioSettingsNodeChoiceShortWS : SettingsNodeChoiceWithStatus
	{
		public ValrolioSettingsNodeChoiceShortWS()
		{
			this.AutoSizeChoices = true;
		}
	}
}

namespace Valrolio.Settings
{
	public class ValrolioSettingsNodeRangeWS : SettingsNodeRangeWithStatus
	{
		public ValrolioSettingsNodeRangeWS()
		{
			ShowPercentSign = true;
			OffText = ValrolioSettingsStrings.Off;
			// The slider moves in steps of 5.
			Range.Step = 5;
		}
	}
}
