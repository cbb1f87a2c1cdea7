/*
 * Builds a read-only page of dock diagnostics. The constructor creates twelve labelled rows in a
 * fixed display order. UpdateInfo refills their values from the current ZDock each time it runs
 * and then calls DataChanged so the view redraws. Rows that do not apply to the attached dock stay
 * empty.
 */
using System;
using ZAP.Core;
using ZAP.Device;

namespace Products.Settings
{
    public class SetDockInfo : SettingsNodeInfo
    {
        private SettingsInfo Docked;
        private SettingsInfo DockID;
        private SettingsInfo DockVersion;
        private SettingsInfo DockType;
        private SettingsInfo LightLvlSensor;
        private SettingsInfo LightLvlSensorMax;
        private SettingsInfo LEDsExistOnDock;
        private SettingsInfo LEDsMaxLevel;
        private SettingsInfo LEDCount;
        private SettingsInfo LED0Status;
        private SettingsInfo SavedVolume;
        private SettingsInfo externalAmp;

        public SetDockInfo()
        {
            // Create the node data
            Docked = new SettingsInfo(new ZString("Docked:"));
            DockID = new SettingsInfo(new ZString("Dock ID:"));
            DockVersion = new SettingsInfo(new ZString("Dock Version:"));
            DockType = new SettingsInfo(new ZString("Dock Type:"));
            LightLvlSensor = new SettingsInfo(new ZString("Light Lvl:"));
            LightLvlSensorMax = new SettingsInfo(new ZString("Light Lvl Max:"));
            LEDsExistOnDock = new SettingsInfo(new ZString("LEDs On Dock:"));
            LEDsMaxLevel = new SettingsInfo(new ZString("LED Max Lvl:"));
            LEDCount = new SettingsInfo(new ZString("LED Count:"));
            LED0Status = new SettingsInfo(new ZString("LED 0 Status:"));
            SavedVolume = new SettingsInfo(new ZString("Saved Vol:"));
            externalAmp = new SettingsInfo(new ZString("Ext Amp:"));
            
            // The order of these Add calls sets the order the rows appear in. Each row is also
            // kept in a field so UpdateInfo can replace its Value in place.
            Info.Add(Docked);
            Info.Add(DockID);
            Info.Add(DockVersion);
            Info.Add(DockType);
            Info.Add(LightLvlSensor);
            Info.Add(LightLvlSensorMax);
            Info.Add(LEDsExistOnDock);
            Info.Add(LEDsMaxLevel);
            Info.Add(LEDCount);
            Info.Add(LED0Status);
            Info.Add(SavedVolume);
            Info.Add(externalAmp);
            
        }

        public override void UpdateInfo()
        {
            // Every row except Docked is blanked first, so values from an earlier dock never
            // survive a refresh where the dock is gone or a read throws.
            DockID.Value = ZStrings.Empty;
            DockVersion.Value = ZStrings.Empty;
            DockType.Value = ZStrings.Empty;
            LightLvlSensor.Value = ZStrings.Empty;
            LEDsExistOnDock.Value = ZStrings.Empty;
            LEDsMaxLevel.Value = ZStrings.Empty;
            LEDCount.Value = ZStrings.Empty;
            LED0Status.Value = ZStrings.Empty;
            SavedVolume.Value = ZStrings.Empty;
            LightLvlSensorMax.Value = ZStrings.Empty;
            externalAmp.Value = ZStrings.Empty;

            ZDock dock = null;
            // The Docked row depends only on whether a dock object came back, while the detail
            // rows below are filled only when Docked returns true.
            bool ret = ZDock.Docked(out dock);
            Docked.Value = dock != null ? new ZString("Yes") : new ZString("No");

            // An exception while reading the dock is swallowed: rows already written keep their
            // values, the rest stay empty, and DataChanged still runs.
            try
            {
                if (ret)
                {
                    DockID.Value = dock.ID;
                    DockVersion.Value = dock.Version;
                    // A null version or ID is shown as a read-failure text rather than as a blank
                    // row.
                    if (DockVersion.Value == null) 
                    {
                        DockVersion.Value = "Fail To Read";
                    }
                    if (DockID.Value == null)
                    {
                        DockID.Value = "Fail To Read";
                    }
                    
                    DockType.Value = new ZString(dock.Kind.ToString());
                    // Without a sensor, only the light level row reads None and the max row stays
                    // empty.
                    if (dock.LightLevelSensor != null)
                    {
                        LightLvlSensor.Value = new ZString(dock.LightLevelSensor.LightLevel.ToString());
                        LightLvlSensorMax.Value = new ZString(dock.LightLevelSensor.MaxLightLevel.ToString());
                    }
                    else
                    {
                        LightLvlSensor.Value = new ZString("None");
                    }

                    // The saved volume is looked up under a per-dock key: ID A1 gives Volume.A1,
                    // and a failed ID read gives Volume.Fail To Read. When the key is absent, the
                    // row shows the 1234 fallback.
                    ZString volkey = ZString.Format("Volume.{0}", DockID.Value);
                    int vol = ZRegistry.Instance.GetInt(volkey, 1234);
                    SavedVolume.Value = new ZString(vol.ToString());

                    ZLEDSet ledSet = dock.LEDSet;
                    if (ledSet != null)
                    {
                        LEDsExistOnDock.Value = new ZString("Yes");
                        LEDsMaxLevel.Value = new ZString(ledSet.MaxLevel.ToString());
                        LEDCount.Value = new ZString(ledSet.Count.ToString());
                        // Only the status of LED index 0 is reported.
                        LED0Status.Value = new ZString(ledSet.GetLEDStatus(0).ToString());
                    }
                    else
                    {
                        LEDsExistOnDock.Value = new ZString("No");
                        LEDsMaxLevel.Value = ZStrings.Empty;
                        LEDCount.Value = ZStrings.Empty;
                        LED0Status.Value = ZStrings.Empty;
                    }

                    ZExternalAmp ampZap = dock.ExternalAmp;
                    if (ampZap != null)
                    {
                        int max = ampZap.AmpMaxLevel;
                        int min = ampZap.AmpMinLevel;
                        int amp = ampZap.AmpLevel;
                        // Written as min<level<max, so limits 0 and 10 with level 4 give 0<4<10.
                        // With no amplifier, the row stays empty.
                        externalAmp.Value = new ZString(String.Format("{0}<{1}<{2}", min, amp, max));
                    }
                }
            }
            catch (Exception)
            {
            }

            DataChanged();
        }
    }
}
