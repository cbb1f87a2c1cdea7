/*
 * Connects three generic settings node types to device state. The speaker node maps on and off to
 * the speaker setting strings Auto and Off. The sound effects node reads and writes the system
 * sound volume as a range. The equalizer node lists the presets as choices and takes its selection
 * from the live output preset. It also saves the chosen preset Id in the registry and restores it
 * when the node is built.
 */
using ZAP.Device;
using ZAP.Sounds;
using ZAP.Core;
using ZAP.AudioIOManager;
using Products.Settings;

namespace Valrolio.Settings
{
	public class ValrolioSetSpeaker : ValrolioSettingsNodeOnOffWS
	{
		private static readonly ZString sAuto = new ZString("Auto");

		private static readonly ZString sOff = new ZString("Off");

		public override bool Enabled
		{
			get
			{
				// Any setting other than Off reads as enabled, including values this node never
				// writes. The setter only writes Auto or Off.
				return ZDevice.Device.Speaker.Setting != sOff;
			}
			set
			{
				ZDevice.Device.Speaker.Setting = (!value) ? sOff : sAuto;
			}
		}

		public ValrolioSetSpeaker()
		{
			// Only the true choice is relabelled. The false choice keeps the Off labels from the
			// base class.
			this.Choices.Bracket(this.IndexTrueOnYes).Label = ValrolioSettingsStrings.Automatic;
			this.Choices.Bracket(this.IndexTrueOnYes).Short = ValrolioSettingsStrings.Automatic;
		}
	}

}

namespace Valrolio.Settings
{
	public class ValrolioSetSoundEffects : ValrolioSettingsNodeRangeWS
	{
		public override int Value
		{
			get
			{
				return  ZSystemSounds.Volume;
			}
			set
			{
				// The value is cast to byte, so only values from 0 to 255 are stored unchanged.
				ZSystemSounds.Volume = (byte)value;
			}
		}

		public ValrolioSetSoundEffects()
		{
		}
	}
}

namespace Valrolio.Settings
{
	public class ValrolioSetEqualizer : SettingsNodeChoiceWithStatus
	{
		public enum EqId
		{
			Normal = 0, Bass = 1, Treble = 2, Rock = 3, Jazz = 4, Classical = 5, Pop = 6
		}

		private ZLogicalAudioOutput lao;

		public override  int Chosen
		{
			get
			{
				// The selection read here is the one SyncChoices set to match the live preset.
				return this.Choices.SelectedIndex;
			}
			set
			{
				// The value is a list index, mapped to that choice's Value. The list order differs
				// from EqId because Pop is added before Jazz, so index 4 gives Pop (6).
				SettingsChoice c = (SettingsChoice) this.Choices[value];
				SetEq(c.Value);
			}
		}

		public ValrolioSetEqualizer()
		{
			lao = ZAudioIO.Instance.DefaultLogicalAudioOutput;
			// The stored mode is applied only when it differs from the current preset. If no
			// preset has that Id, SetEq changes nothing.
			int eqnum = ZRegistry.Instance.GetInt(new ZString("OBLAVAN.EqualizerMode"),
				(int) EqId.Normal);
			
			if (lao.EqualizerPreset.Id != eqnum)
			{
				SetEq(eqnum);
			}

			this.Choices.Add(new SettingsChoice(
				ValrolioSettingsStrings.EqNormalLabel,
				ValrolioSettingsStyles.EqNormalIcon, (int)EqId.Normal));

			this.Choices.Add(new SettingsChoice(
				ValrolioSettingsStrings.EqBassLabel,
				ValrolioSettingsStyles.EqBassIcon, (int)EqId.Bass));

			this.Choices.Add(new SettingsChoice(
				ValrolioSettingsStrings.EqTrebleLabel,
				ValrolioSettingsStyles.EqTrebleIcon, (int)EqId.Treble));

			this.Choices.Add(new SettingsChoice(
				ValrolioSettingsStrings.EqRockLabel,
				ValrolioSettingsStyles.EqRockIcon, (int)EqId.Rock));

			this.Choices.Add(new SettingsChoice(
				ValrolioSettingsStrings.EqPopLabel,
				ValrolioSettingsStyles.EqPopIcon, (int)EqId.Pop));

			this.Choices.Add(new SettingsChoice(
				ValrolioSettingsStrings.EqJazzLabel,
				ValrolioSettingsStyles.EqJazzIcon, (int)EqId.Jazz));

			this.Choices.Add(new SettingsChoice(
				ValrolioSettingsStrings.EqClassicalLabel,
				ValrolioSettingsStyles.EqClassicalIcon, (int)EqId.Classical));

			SyncChoices();
		}
		
		/// <summary>
		/// The output and the registry are both updated only when a preset with a matching Id
		/// exists.
		/// </summary>
		private void SetEq(int v)
		{
			ZEqualizerPreset[] l = lao.AllEqualizerPresets;
			foreach (ZEqualizerPreset p in l)
			{
				if (p.Id == v)
				{
					lao.EqualizerPreset = p;
					ZRegistry.Instance.SetInt((ZString) "OBLAVAN.EqualizerMode", v);
					return;
				}
			}
		}


		public override void SyncChoices()
		{
			// The choice whose Value matches the current preset Id is selected. If none matches,
			// the previous selection is kept.
			for (int i = 0; i < this.Choices.Count; i++)
			{
				SettingsChoice c = (SettingsChoice) this.Choices[i];
				if (this.lao.EqualizerPreset.Id == (int) c.Value)
				{
					this.Choices.Select(i);
				}
			}
			// override the given image
			Icon = Choices.SelectedChoice.Icon;
		}

	}
}
