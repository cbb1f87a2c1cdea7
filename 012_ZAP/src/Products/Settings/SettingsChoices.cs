/*
 * Holds a list of SettingsChoice items and tracks which are selected, in single-select mode (the
 * default) or multi-select mode. Select keeps the current, previous and most recent indices in
 * step with the items' own Selected flags. Any index outside 0..Count-1 reads as no selection, and
 * Bracket returns null for it.
 */
using System;
using ZAP.Core;

namespace Products.Settings
{

	public class SettingsChoices : ZDataListArray
	{
		public static readonly int kNoSelectionIndex = -1;

		public SettingsChoices()
		{
		}

		public bool SingleSelect
		{
			set
			{
				singleSelect = value;
			}

			get
			{
				return singleSelect;
			}
		}

		public int SelectedCount
		{
			get
			{
				return selectedCount;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return selected;
			}
		}

		public int MostRecentlySelectedIndex
		{
			get
			{
				return selectedLast;
			}
		}

		public int PreviouslySelectedIndex
		{
			get
			{
				return selectedPrev;
			}
		}

		public SettingsChoice SelectedChoice
		{
			get
			{
				return Bracket(selected);
			}
		}

		public bool NoneSelected
		{
			get
			{
				return !SelectedIndexValid;
			}
		}

		public bool SelectedIndexValid
		{
			get
			{
				return ValidIndex(selected);
			}
		}

		public bool PreviouslySelectedIndexValid
		{
			get
			{
				return ValidIndex(selectedPrev);
			}
		}

		public bool MostRecentlySelectedIndexValid
		{
			get
			{
				return ValidIndex(selectedLast);
			}
		}

		public void SelectNone()
		{
			selected = -1;
			DataChanged();
		}

		public bool ValidIndex(int index)
		{
			return ((index >= 0) && (index < Count));
		}
		
		public bool NotValidIndex(int index)
		{
			return ((index < 0) || (index >= Count));
		}


		public void Select(int index)
		{
			if (NotValidIndex(index))
				return;

			selectedPrev = selected;

			// Select the new item
			SettingsChoice choice = Bracket(index);

			if (singleSelect)	// Single select is easy
			{
				// The old item is cleared before the new one is set, so selecting the item that is
				// already current leaves it selected.
				if (PreviouslySelectedIndexValid)
					Bracket(selectedPrev).Selected = false;

				choice.Selected = true;

				selectedLast = selected = index;
			}
			else
			{
				// In multi-select mode each call flips the item and moves SelectedCount by one, so
				// selecting index 1 twice takes the count from 0 to 1 and back to 0. The current
				// index stays as it was, and only MostRecentlySelectedIndex follows the call.
				choice.ToggleSelection();
				selectedCount += (!choice.Selected ? -1 : 1);
				selectedLast = index;
			}
		}

		public void DataChanged()
		{
			for (int i = 0; i < Count; i++)
				Bracket(i).DataChanged();
		}

		public SettingsChoice Bracket(int index)
		{
			if (ValidIndex(index))
				return (SettingsChoice)(this[index]);
		
			return null;
		}
			
		private int selectedCount;
		private int selected	    = kNoSelectionIndex;
		private int selectedLast    = kNoSelectionIndex;
		private int selectedPrev    = kNoSelectionIndex;
		private bool singleSelect   = true;
	}
}
