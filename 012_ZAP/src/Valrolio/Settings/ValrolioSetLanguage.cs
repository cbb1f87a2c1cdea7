using System.Collections;

using ZAP.Core;
using Products.Settings;

namespace Valrolio.Settings
{
	/// <summary>
	/// Language choices are built only for locales that appear both in the device locale list and
	/// in the table below, in device list order.
	/// </summary>
	public class ValrolioSetLanguage : ValrolioSettingsNodeChoiceShortWS
	{
        // Use constant instances for these locale strings for efficiency
        ZString sLocaleEnglishUsa  = new ZString("en-US");
        ZString sLocaleSpanishMexico = new ZString("es-MX");
        ZString sLocaleFrenchCanada  = new ZString("fr-CA");
        ZString sLocaleLatinPig = new ZString("al-IP");

        /// <summary>
        /// Maps locale code to its user-visible label; Hashtable.Add throws on a duplicate key, so
        /// each code may appear once.
        /// </summary>
        Hashtable localCode2localUserVisible = new Hashtable();

        public ValrolioSetLanguage()
        {
            localCode2localUserVisible.Add(sLocaleEnglishUsa, ValrolioSettingsStrings.LocaleEnglishUsa);
            localCode2localUserVisible.Add(sLocaleSpanishMexico, ValrolioSettingsStrings.LocaleSpanishMexico);
            localCode2localUserVisible.Add(sLocaleFrenchCanada, ValrolioSettingsStrings.LocaleFrenchCanada);
            localCode2localUserVisible.Add(sLocaleLatinPig, ValrolioSettingsStrings.LocaleLatinPig);

            // if we have a supported translation for a language code,
            // enable it in our settings menu
            foreach( ZString localCode in ZLocale.Instance.GetLocaleList() )
            {
                // Device locales without an entry here are left out of the menu.
                if(localCode2localUserVisible.ContainsKey(localCode))
                {
                    SettingsChoice newLocale = new SettingsChoice();
                    newLocale.Label = (ZString)localCode2localUserVisible[localCode];
                    // The locale code is kept beside the label so selection and sync can compare
                    // codes rather than display text.
                    newLocale.LabelInternal = localCode;
                    Choices.Add(newLocale);
                }
            }

            SyncChoices();
        }

		// return the array index of the currently active choice
		public override int Chosen
		{
			get { return Choices.SelectedIndex; }
			set
			{
                // grab the locale object pertaining to the user selection
                SettingsChoice localeList = (SettingsChoice)Choices[value];

                // and pass the language code to our locale object
                if( ZLocale.Instance.Locale != localeList.LabelInternal ) {
                    // Assigns only when the locale really changes, so picking the current language
                    // causes no reload.
                    ZLocale.Instance.Locale = localeList.LabelInternal;
                }
			}
		}
        
        /// <summary>
        /// Selects the choice whose code equals the active locale; when none matches, the previous
        /// selection stays as it was.
        /// </summary>
        public override void SyncChoices()
        {
            for (int c= 0; c < Choices.Count; c++)
			{
                SettingsChoice choice = (SettingsChoice)Choices[c];
                if (ZLocale.Instance.Locale == choice.LabelInternal) 
				{
					Choices.Select(c);
					Choices.DataChanged();
					return;
				} 
			}
        }
    }
}
