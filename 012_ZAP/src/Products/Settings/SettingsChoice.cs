/*
 * A single option in a settings choice list: a labelled data item that can also carry a short
 * label, an internal label, an integer value, an icon and a selected flag. SettingsChoices sets
 * the flag through Selected and ToggleSelection, and LabelStatus picks which label to show as the
 * status text.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace Products.Settings
{
	public class SettingsChoice : ZDataItem
	{
		public SettingsChoice()
		{
		}

		public SettingsChoice(ZString label) : base(label)
		{
		}

		public SettingsChoice(ZString label, ZString s) : base(label)
		{
			Short = s;
		}

		public SettingsChoice(ZString label, int v) : base(label)
		{
			Value = v;
		}

		public SettingsChoice(ZString label, ZImage i, int v) : base(label)
		{
			Icon = i;
			Value = v;
		}

		public bool Selected
		{
			set
			{
				selected = value; 
			}
			get
			{
				return selected;
			}
		}

		public ZString Short
		{
			set
			{
				labelShort = value;
			}

			get
			{
				return labelShort;
			}
		}

		public ZString LabelInternal
		{
			set
			{
				labelInternal = value;
			}

			get
			{
				return labelInternal;
			}
		}

		public int Value
		{
			set
			{
				val = value;
			}
			get
			{
				return val;
			}
		}

		public ZImage Icon
		{
			set
			{
				icon = value;
			}

			get
			{
				return icon;
			}
		}

		/// <summary>
		/// Returns the short label when one is set, and falls back to the inherited Label when
		/// Short is null or equal to ZStrings.Empty.
		/// </summary>
		public ZString LabelStatus
		{
			get 
			{			
                if(labelShort == null || labelShort == ZStrings.Empty)
					return Label;

				return labelShort;
			}
		}

		public void ToggleSelection()
		{
			Selected = !selected;
		}

		private bool selected;
		private ZString labelShort;
		private ZString labelInternal;
		private int val;
		private ZImage icon;
	}

}
