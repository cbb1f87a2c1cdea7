/*
 * Integer setting with bounds and a step, defaulting to 0..100 in steps of 1. Value is stored as
 * given, without reference to Min, Max or Step, and each assignment calls DataChanged.
 */
using ZAP.Core;

namespace Products.Settings
{
	public class SettingsRange : ZDataItem
	{
		public SettingsRange()
		{
		}

		public int Min
		{
			set
			{
				min = value;
			}
			get
			{
				return min;
			}
		}

		public int Max
		{
			set
			{
				max = value;
			}
			get
			{
				return max;
			}
		}

		public int Step
		{
			set
			{
				step = value;
			}
			get
			{
				return step;
			}
		}

		public int Value
		{
			set
			{
				val = value;
				DataChanged();
			}
			get
			{
				return val;
			}
		}

		private int min;
		private int val;
		private int max  = 100;
		private int step = 1;
	}
}
