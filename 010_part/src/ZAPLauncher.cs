/*
 * Boots the ZAP app by initializing native statics, then starting a ZAPManager with this launcher
 * as its event dispatcher; if the quitzap environment variable exists, it quits ten seconds later
 * and exits the process if Quit throws.
 */
using ZAP.Core;


using System;
using System.Runtime.InteropServices;
using System.Threading;


public class ZAPLauncher : IZEventDispatcher
{
    private ZAPManager mgr;


	[DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZAP_InitStatics")]
	extern static void NZAP_InitStatics();

	public ZAPLauncher(string rootDir)
	{

		// INITIALIZE NATIVE STATICS
		NZAP_InitStatics();


		// START ZAP APP
		
		mgr = new ZAPManager(this, rootDir, (ZString)null);
		mgr.Start();
		
		String quitzap = Environment.GetEnvironmentVariable("quitzap");
		if (quitzap != null)
		{
		    Thread.Sleep(10000);
            try
            {
			    mgr.Quit(false);
            }
            catch (Exception ex)
            {
			    Console.WriteLine("mgr.Quit exception : " + ex.Message);
                Environment.Exit(0);
            }

		}
	}
	

    /// <summary>
    /// Events posted here are discarded.
    /// </summary>
    public void PostEvent(ZEvent evt)
    {
    }

    public static void Main(String[] args)
    {
        // The root directory resolves against the current working directory.
        new ZAPLauncher("..");
    }
}
