/*
 * Holds the settings texts as one table of 103 localized strings loaded from an asset. The static
 * constructor loads the table once, before the first use of any static member, and copies each
 * slot into a named static field. The Index enum lists the same 103 names in slot order, so an
 * enum value equals the slot it names. Slots run in groups: shared on/off words, audio, display,
 * language, friends, info, mixes and playback, Wi-Fi, then reset and erase. Adding or moving a
 * string means changing the enum, the count passed to Load, the field and its assignment together.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Valrolio.Settings
{
    public sealed class ValrolioSettingsStrings: ZStringTable
    {
        /// <summary>
        /// Members take the default values 0 to 102 in declaration order, so inserting a name
        /// anywhere shifts every later value by one.
        /// </summary>
        public enum Index
        {
            On, OnCaps, Off, OffCaps, Automatic,
  AudioLabel, EqualizerLabel,
  EqNormalLabel, EqBassLabel, EqTrebleLabel, EqRockLabel,
  EqPopLabel, EqJazzLabel, EqClassicalLabel,
  SoundEffectsLabel, SoundEffectsDetail,
  SpeakerLabel, SpeakerDetail,
  DisplayLabel,
  BacklightTimerLabel, BacklightTimerDetail,
  Seconds5, Seconds10, Seconds30, Seconds60,
  BrightnessLabel, BrightnessDetail,
  LanguageLabel, LanguageDetail,
  LocaleEnglishUsa, LocaleSpanishMexico,
  LocaleFrenchCanada, LocaleLatinPig,
  FriendsLabel,
  YMsgAutoSignInLabel, YMsgAutoSignInDetail,
  ShowMyYId, ShowMyDeviceId, DontAllow,
  YMsgVisibilityLabel, YMsgVisibilityDetail,
  InfoLabel,
  DeviceFeaturesLabel, DeviceFeaturesStatus, DeviceFeaturesDetail,
  NoGoBack, YesShowOverview,
  MemoryLabel, MicroSdLabel, MicroSdDetail, SoftwareVersionsLabel, SoftwareVersionsStatus,
  OblavanServiceLabel,
  CopyrightsLabel, CopyrightsStatus, CopyrightSelletor, CopyrightYahoo, CopyrightOblavan,
  DemoModeLabel, DemoModeDetail,
  MusicMixesLabel, MusicMixesTitle,
  AutoDeleteLabel, AutoDeleteDetail,
  MixesRecommendationsLabel, MixesRecommendationsDetail,
  MixesAlertTitle, MixesAlertMessage, MixesAlertOk, MixesAlertCancel,
  MixesNoMemory, MixesReserve, MixesOfMemory,
  RepeatLabel, RepeatDetail,
  ShuffleLabel, ShuffleDetail,
  WifiLabel,
  WifiOffersLabel, WifiOffersDetail, WifiStatusLabel,
  WifiNoNetworks, WifiNetworkSaved, WifiNetworksSaved,
  WifiAboutNetworksTitle, WifiAboutNetworksDetail,
  FlightModeLabel, FlightModeDetail, FlightModeOn, FlightModeOff,
  PreferredNetworksLabel, PreferredNetworksDetail,
  ResetEraseLabel,
  ResetSettingsLabel, ResetSettingsStatus, ResetSettingsDetail,
  EraseMediaLabel, EraseMediaStatus, EraseMediaDetail,
  FactoryResetLabel, FactoryResetStatus, FactoryResetDetail, FactoryResetConfirm,
        };

        //*====================================================================================================================================
        //* Constructor
        //*====================================================================================================================================
        static ValrolioSettingsStrings()
        {
            // Source and Version come from static field initializers, which run before this body
            // even though they are declared below it. The 103 is the highest slot read here, 102,
            // plus one. If the array comes back shorter, an index below throws, the static
            // constructor fails, and every later access to the type fails too.
            Strings = Load(Source, Version, 103);

            
  // Slots 0 to 4 hold the on and off words in plain and capitalized forms, then the automatic
  // word.
  On = Strings[0];
  OnCaps = Strings[1];
  Off = Strings[2];
  OffCaps = Strings[3];
  Automatic = Strings[4];
            
  // Slots 5 to 17 hold the audio and equalizer labels, the seven equalizer presets at 7 to 13,
  // then label and detail pairs for sound effects and speaker.
  AudioLabel = Strings[5];
  EqualizerLabel = Strings[6];
  EqNormalLabel = Strings[7];
  EqBassLabel = Strings[8];
  EqTrebleLabel = Strings[9];
  EqRockLabel = Strings[10];
  EqPopLabel = Strings[11];
  EqJazzLabel = Strings[12];
  EqClassicalLabel = Strings[13];
  SoundEffectsLabel = Strings[14];
  SoundEffectsDetail = Strings[15];
  SpeakerLabel = Strings[16];
  SpeakerDetail = Strings[17];
            
  // Slots 18 to 26 hold the display texts, with the four backlight timer choices of 5, 10, 30 and
  // 60 seconds at 21 to 24.
  DisplayLabel = Strings[18];
  BacklightTimerLabel = Strings[19];
  BacklightTimerDetail = Strings[20];
  Seconds5 = Strings[21];
  Seconds10 = Strings[22];
  Seconds30 = Strings[23];
  Seconds60 = Strings[24];
  BrightnessLabel = Strings[25];
  BrightnessDetail = Strings[26];
            
  // Slots 27 to 32 hold the language label and detail, then four locale names at 29 to 32.
  LanguageLabel = Strings[27];
  LanguageDetail = Strings[28];
  LocaleEnglishUsa = Strings[29];
  LocaleSpanishMexico = Strings[30];
  LocaleFrenchCanada = Strings[31];
  LocaleLatinPig = Strings[32];
            
  // Slots 33 to 40 hold the friends texts, with three visibility choices at 36 to 38 between the
  // auto sign-in pair and the visibility pair.
  FriendsLabel = Strings[33];
  YMsgAutoSignInLabel = Strings[34];
  YMsgAutoSignInDetail = Strings[35];
  ShowMyYId = Strings[36];
  ShowMyDeviceId = Strings[37];
  DontAllow = Strings[38];
  YMsgVisibilityLabel = Strings[39];
  YMsgVisibilityDetail = Strings[40];
            
  // Slots 41 to 46 hold the info label, the device-features label, status and detail, and the two
  // answers at 45 and 46.
  InfoLabel = Strings[41];
  DeviceFeaturesLabel = Strings[42];
  DeviceFeaturesStatus = Strings[43];
  DeviceFeaturesDetail = Strings[44];
  NoGoBack = Strings[45];
  YesShowOverview = Strings[46];
            
  // Slots 47 to 51 hold the memory, microSD and software-version texts.
  MemoryLabel = Strings[47];
  MicroSdLabel = Strings[48];
  MicroSdDetail = Strings[49];
  SoftwareVersionsLabel = Strings[50];
  SoftwareVersionsStatus = Strings[51];

  OblavanServiceLabel = Strings[52];

  CopyrightsLabel = Strings[53];
  CopyrightsStatus = Strings[54];
  CopyrightSelletor = Strings[55];
  CopyrightYahoo = Strings[56];
  CopyrightOblavan = Strings[57];
            
  // Slots 58 and 59 hold the demo mode label and detail pair.
  DemoModeLabel = Strings[58];
  DemoModeDetail = Strings[59];

  // Slots 60 to 67 hold the music-mix texts, ending with the mix alert's title and message. Its
  // two buttons continue at 68 and 69.
  MusicMixesLabel = Strings[60];
  MusicMixesTitle = Strings[61];
  AutoDeleteLabel = Strings[62];
  AutoDeleteDetail = Strings[63];
  MixesRecommendationsLabel = Strings[64];
  MixesRecommendationsDetail = Strings[65];
  MixesAlertTitle = Strings[66];
  MixesAlertMessage = Strings[67];
            
  // Slots 68 to 76 hold the mix alert buttons, three memory texts at 70 to 72, then the repeat and
  // shuffle label and detail pairs.
  MixesAlertOk = Strings[68];
  MixesAlertCancel = Strings[69];
  MixesNoMemory = Strings[70];
  MixesReserve = Strings[71];
  MixesOfMemory = Strings[72];
  RepeatLabel = Strings[73];
  RepeatDetail = Strings[74];
  ShuffleLabel = Strings[75];
  ShuffleDetail = Strings[76];
            
  // Slots 77 to 91 hold the Wi-Fi texts, including the two saved-network texts at 82 and 83 and
  // the four flight mode texts at 86 to 89.
  WifiLabel = Strings[77];
  WifiOffersLabel = Strings[78];
  WifiOffersDetail = Strings[79];
  WifiStatusLabel = Strings[80];
  WifiNoNetworks = Strings[81];
  WifiNetworkSaved = Strings[82];
  WifiNetworksSaved = Strings[83];
  WifiAboutNetworksTitle = Strings[84];
  WifiAboutNetworksDetail = Strings[85];
  FlightModeLabel = Strings[86];
  FlightModeDetail = Strings[87];
  FlightModeOn = Strings[88];
  FlightModeOff = Strings[89];
  PreferredNetworksLabel = Strings[90];
  PreferredNetworksDetail = Strings[91];
            
  // Slots 92 to 102 hold the reset and erase texts: three label, status and detail triples, with
  // the factory reset confirmation at 102, the last slot.
  ResetEraseLabel = Strings[92];
  ResetSettingsLabel = Strings[93];
  ResetSettingsStatus = Strings[94];
  ResetSettingsDetail = Strings[95];
  EraseMediaLabel = Strings[96];
  EraseMediaStatus = Strings[97];
  EraseMediaDetail = Strings[98];
  FactoryResetLabel = Strings[99];
  FactoryResetStatus = Strings[100];
  FactoryResetDetail = Strings[101];
  FactoryResetConfirm = Strings[102];
        }

        /// <summary>
        /// Instances carry no state of their own; every string lives in the static fields, which
        /// the static constructor fills before the first instance is made.
        /// </summary>
        public ValrolioSettingsStrings()
        {
        }

        //* Strings
        //*====================================================================================================================================
        
        public static readonly ZString On;
        
        /// <summary>
        /// Each named field is read-only and assigned exactly once in the static constructor, from
        /// the slot whose number equals its Index value.
        /// </summary>
        public static readonly ZString OnCaps;
        
        public static readonly ZString Off;
        
        public static readonly ZString OffCaps;
        
        public static readonly ZString Automatic;
        
        public static readonly ZString AudioLabel;
        
        public static readonly ZString EqualizerLabel;
        
        public static readonly ZString EqNormalLabel;
        
        public static readonly ZString EqBassLabel;
        
        public static readonly ZString EqTrebleLabel;
        
        public static readonly ZString EqRockLabel;
        
        public static readonly ZString EqPopLabel;
        
        public static readonly ZString EqJazzLabel;
        
        public static readonly ZString EqClassicalLabel;
        
        public static readonly ZString SoundEffectsLabel;
        
        public static readonly ZString SoundEffectsDetail;
        
        public static readonly ZString SpeakerLabel;
        
        public static readonly ZString SpeakerDetail;
        
        public static readonly ZString DisplayLabel;
        
        public static readonly ZString BacklightTimerLabel;
        
        public static readonly ZString BacklightTimerDetail;
        
        public static readonly ZString Seconds5;
        
        public static readonly ZString Seconds10;
        
        public static readonly ZString Seconds30;
        
        public static readonly ZString Seconds60;
        
        public static readonly ZString BrightnessLabel;
        
        public static readonly ZString BrightnessDetail;
        
        public static readonly ZString LanguageLabel;
        
        public static readonly ZString LanguageDetail;
        
        /// <summary>
        /// The locale fields use slots 29 to 32. A new locale needs a new slot, which shifts every
        /// later slot and raises the count passed to Load.
        /// </summary>
        public static readonly ZString LocaleEnglishUsa;
        
        public static readonly ZString LocaleSpanishMexico;
        
        public static readonly ZString LocaleFrenchCanada;
        
        public static readonly ZString LocaleLatinPig;
        
        public static readonly ZString FriendsLabel;
        
        public static readonly ZString YMsgAutoSignInLabel;
        
        public static readonly ZString YMsgAutoSignInDetail;
        
        public static readonly ZString ShowMyYId;
        
        public static readonly ZString ShowMyDeviceId;
        
        public static readonly ZString DontAllow;
        
        public static readonly ZString YMsgVisibilityLabel;
        
        public static readonly ZString YMsgVisibilityDetail;
        
        public static readonly ZString InfoLabel;
        
        public static readonly ZString DeviceFeaturesLabel;
        
        public static readonly ZString DeviceFeaturesStatus;
        
        public static readonly ZString DeviceFeaturesDetail;
        
        public static readonly ZString NoGoBack;
        
        public static readonly ZString YesShowOverview;
        
        public static readonly ZString MemoryLabel;
        
        public static readonly ZString MicroSdLabel;
        
        public static readonly ZString MicroSdDetail;
        
        public static readonly ZString SoftwareVersionsLabel;
        
        public static readonly ZString SoftwareVersionsStatus;
        
        public static readonly ZString OblavanServiceLabel;
        
        public static readonly ZString CopyrightsLabel;
        
        public static readonly ZString CopyrightsStatus;
        
        public static readonly ZString CopyrightSelletor;
        
        public static readonly ZString CopyrightYahoo;
        
        public static readonly ZString CopyrightOblavan;
        
        public static readonly ZString DemoModeLabel;
        
        public static readonly ZString DemoModeDetail;
        
        public static readonly ZString MusicMixesLabel;
        
        public static readonly ZString MusicMixesTitle;
        
        public static readonly ZString AutoDeleteLabel;
        
        public static readonly ZString AutoDeleteDetail;
        
        public static readonly ZString MixesRecommendationsLabel;
        
        public static readonly ZString MixesRecommendationsDetail;
        
        public static readonly ZString MixesAlertTitle;
        
        public static readonly ZString MixesAlertMessage;
        
        public static readonly ZString MixesAlertOk;
        
        public static readonly ZString MixesAlertCancel;
        
        public static readonly ZString MixesNoMemory;
        
        public static readonly ZString MixesReserve;
        
        public static readonly ZString MixesOfMemory;
        
        public static readonly ZString RepeatLabel;
        
        public static readonly ZString RepeatDetail;
        
        public static readonly ZString ShuffleLabel;
        
        public static readonly ZString ShuffleDetail;
        
        public static readonly ZString WifiLabel;
        
        public static readonly ZString WifiOffersLabel;
        
        public static readonly ZString WifiOffersDetail;
        
        public static readonly ZString WifiStatusLabel;
        
        public static readonly ZString WifiNoNetworks;
        
        public static readonly ZString WifiNetworkSaved;
        
        public static readonly ZString WifiNetworksSaved;
        
        public static readonly ZString WifiAboutNetworksTitle;
        
        public static readonly ZString WifiAboutNetworksDetail;
        
        public static readonly ZString FlightModeLabel;
        
        public static readonly ZString FlightModeDetail;
        
        public static readonly ZString FlightModeOn;
        
        public static readonly ZString FlightModeOff;
        
        public static readonly ZString PreferredNetworksLabel;
        
        public static readonly ZString PreferredNetworksDetail;
        
        public static readonly ZString ResetEraseLabel;
        
        public static readonly ZString ResetSettingsLabel;
        
        public static readonly ZString ResetSettingsStatus;
        
        public static readonly ZString ResetSettingsDetail;
        
        public static readonly ZString EraseMediaLabel;
        
        public static readonly ZString EraseMediaStatus;
        
        public static readonly ZString EraseMediaDetail;
        
        public static readonly ZString FactoryResetLabel;
        
        public static readonly ZString FactoryResetStatus;
        
        public static readonly ZString FactoryResetDetail;
        
        /// <summary>
        /// FactoryResetConfirm is slot 102, the last one, which is why 103 is passed to Load.
        /// </summary>
        public static readonly ZString FactoryResetConfirm;
        
        /// <summary>
        /// readonly fixes only the array reference. Replacing a slot later leaves the named fields
        /// holding the values assigned at load time.
        /// </summary>
        public static readonly ZString[] Strings;

        //* Source
        //*====================================================================================================================================
        public static readonly string Source = "asset:/Valrolio.Gizmos/ValrolioSettingsStrings.zsb";
        public static readonly int Version = 2;
    }
}
