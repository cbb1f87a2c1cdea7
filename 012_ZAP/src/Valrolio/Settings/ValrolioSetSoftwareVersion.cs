/*
 * Shows a device information page: model, a hardware string picked from total storage size, ZAP,
 * OS and boot loader versions, the device ID split over two rows, and the time and date. The
 * constructor only lays out the rows; UpdateInfo fills every value from the device, the storage
 * manager and the system clock, and Status returns StaticStatus.
 */
using System;

using ZAP.Core;
using ZAP.Storage;
using ZAP.Device;

using Products.Settings;

namespace Valrolio.Settings
{
	public class ValrolioSetSoftwareVersion : SettingsNodeInfoWithStatus
	{
        ZString sUnknown = new ZString("Unknown");
        ZString sDortelinConnect = new ZString("Dortelin PMP");
        ZString sHw4Mb = new ZString("SDMX8N-4096K-EA70");
        ZString sHw8Mb = new ZString("SDMX8N-8192K-TA70");

        SettingsInfo ModelName;
        SettingsInfo HardwareVersion;
        SettingsInfo ZapVersion;
        SettingsInfo OsVersion;
        SettingsInfo Bootloader;
        SettingsInfo DeviceIdTitle;
        SettingsInfo DeviceIdOne;
        SettingsInfo DeviceIdTwo;
        SettingsInfo SysTimeOne;
        SettingsInfo SysTimeTwo;

        public ValrolioSetSoftwareVersion()
		{
            ModelName        = new SettingsInfoType3(new ZString("Model:"));
            HardwareVersion  = new SettingsInfoType2(new ZString("Hardware:"));
            ZapVersion       = new SettingsInfoType3(new ZString("ZAP:"));
            OsVersion        = new SettingsInfoType3(new ZString("OS:"));
            Bootloader       = new SettingsInfoType3(new ZString("Boot loader:"));
            DeviceIdTitle    = new SettingsInfoType3(new ZString("Device ID:"));
            DeviceIdOne      = new SettingsInfoType3();
            DeviceIdTwo      = new SettingsInfoType3();
            SysTimeOne       = new SettingsInfoType3(new ZString("System Time:"));
            SysTimeTwo       = new SettingsInfoType3();
             
            SettingsInfo blank = new SettingsInfoType1();

			Info.Add(ModelName);
			Info.Add(HardwareVersion);
			Info.Add(blank);
            Info.Add(ZapVersion);
			Info.Add(OsVersion);
			Info.Add(Bootloader);
			Info.Add(blank);
            Info.Add(DeviceIdTitle);
            Info.Add(DeviceIdOne);
            Info.Add(DeviceIdTwo);
            Info.Add(blank);
            Info.Add(SysTimeOne);
            Info.Add(SysTimeTwo);
		}

		public override ZAP.Core.ZString Status
		{
			get { return StaticStatus; }
		}

        private ZString FormattedZapVersion
        {
            get
            {
                ZString s = ZDevice.Device.ZAPVersion;
                s += (ZString)"r";
                return s;
            }
        }

        private ZString FormattedHardwareVersion
        {
            get
            {
                // Total is divided twice by 1024 to get MB: 4294967296 bytes gives 4096 and picks
                // sHw4Mb, anything above 4096 picks sHw8Mb.
                long mb = ZStorageManager.Instance.Total / 1024 / 1024;
                if (mb <= 4096) { return sHw4Mb; } else { return sHw8Mb; }
            }
        }

        public override void UpdateInfo()
        {
            ModelName.Value       = sDortelinConnect;
            HardwareVersion.Value = FormattedHardwareVersion;
            ZapVersion.Value      = FormattedZapVersion;
            OsVersion.Value       = ZDevice.Device.OSVersion;
            Bootloader.Value      = ZDevice.Device.BootLoaderVersion;
            // The ID string must be at least 32 characters, or Substring throws
            // ArgumentOutOfRangeException; the first 16 characters go to one row and the next 16
            // to the other.
            DeviceIdOne.Value     = Chunkify(ZDevice.Device.ID.ToString().Substring(0,16), "-");
            DeviceIdTwo.Value     = Chunkify(ZDevice.Device.ID.ToString().Substring(16,16), "-");
            // Both rows capture the moment UpdateInfo runs and do not change until it runs again.
            SysTimeOne.Value      = (ZString)DateTime.Now.ToString("h:mm tt");
            SysTimeTwo.Value      = (ZString)DateTime.Now.ToString("M/d/yy");
        }
        
        private ZString Chunkify(string s, string separator)
        {
            // Inserts the separator after every four characters: for a 16-character input, inserts
            // at 4, 9 and 14 give lengths 17, 18 and 19, so the loop ends with
            // "ABCD-EFGH-IJKL-MNOP"; letters are upper-cased.
            for (int i = 4; i < s.Length; i += 5) {
                if (i <= 16) {
                    s = s.ToUpper().Insert(i, separator);
                }
            }
            return new ZString(s);
        }
    }
}
