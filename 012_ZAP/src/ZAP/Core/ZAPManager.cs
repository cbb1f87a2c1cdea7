using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
   public class ZAPManager : IZEventDispatcher
   {
      [DllImport ("__Internal", CharSet = CharSet.Ansi)]
      public extern static void NZ_Load();

      [DllImport("__Internal", CharSet = CharSet.Ansi)]
      public extern static void NZAP_Exit(int rebootDevice);

      [DllImport("__Internal", CharSet = CharSet.Ansi)]
      public extern static void NZAP_GetTime(int id,
                                             out int min,
                                             out int max,
                                             out int avg,
                                             out int count);

      [DllImport("__Internal", CharSet = CharSet.Ansi)]
      private extern static void NZContext_SetPriority(int priority);

      [DllImport("__Internal", CharSet = CharSet.Ansi)]
      public extern static void NZAP_LogStartupInfo();

      private static ZAPManager instance;
      public static ZAPManager Instance { get { return(instance);} }

      private bool runEventThread = true;
      private Thread nativeEventDispatcher;

      private Thread zapRunner;
      private ZMonitor zapMonitor;
      private bool zapRunning;
      private bool quitRequested;
      private static bool rebootOS;

      private System.ResolveEventHandler resolveHandler;

      private static readonly ZString sDllStr = new ZString(".dll");
      private static readonly ZString sAssetsStr = new ZString("/assets/");
      private static readonly ZString sSlashStr = new ZString("/");
      private static readonly ZString sZAPPrefix = new ZString("ZAP.");
      private static readonly ZString sCommaStr = new ZString(",");
      private static readonly Assembly ZAPAssembly = typeof(ZAPManager).Assembly;

      private ArrayList zAppletFiles;

      private IZEventDispatcher shell;
      private ZString rootDir;
      public ZContext RootContext {
         get {
            return(rootContext);
         }
         set {
            rootContext = value;
         }
      }
      private ZContext rootContext;
      private ZString startZapplet;
      private string startZappletArgs;

      public ZAPManager(IZEventDispatcher shell, ZString rootDir, ZString startZapplet)
      {
         this.rootDir = rootDir;
         this.shell = shell;
         this.startZapplet = startZapplet;
      }

      //////////////////////////////
      // called by main thread to kick off the ZAP framework
      public void Start()
      {
         quitRequested = false;
         zapRunner = new Thread(new ThreadStart(RunZAP));
         zapRunner.Start();
      }

      //////////////////////////////
      // called by any thread to request system shutdown
      public void Quit(bool rebootOS)
      {
         quitRequested = true;
         if (rebootOS == true) {
            ZAPManager.rebootOS = true;
         }
         zapMonitor.Enter();
         zapRunning = false;
         zapMonitor.Pulse();
         zapMonitor.Exit();
      }

      //////////////////////////////
      // This is the main loop of the ZAP framework!
      // It executes in its own thread and drives the
      // system.  When it exits back to C++, the system
      // shuts down, exits the process, and returns back
      // to the boot loader.
      private void RunZAP()
      {
         NZ_Load();

         ZComponent.InitAllNative();

         ZPerfLog zl = new ZPerfLog();
         NZAP_LogStartupInfo();

         // Published only here, on the runner thread, and before ZComponent.InitAll below, because
         // Component.Init calls ZAPManager.Instance.Init() and would fail on a null instance.
         instance = this;

         ////////////////////////////////
         // Set up the global assembly resolver so that
         // we aren't packaging a million dll's all over the place.
         // We package assemblies in their own subdirectories under /assets.
         ZPerfLog.Log("ZAPManager.RunZAP() creating global assembly resolver");
         quitRequested = false;
         resolveHandler = new System.ResolveEventHandler(AssemblyResolve);
         // The resolver is hooked before components are searched and initialised so that
         // assemblies they reference can be found under the assets tree.
         AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;

         // Find all .dll files in the /assets/System/ directory
         string dir = Environment.GetEnvironmentVariable("MEDIAROOT") + "/assets/System/";
         ZComponent.FindAllComponents(dir, "*.dll");
         ZComponent.SortAll();

         ////////////////////////////////
         // Start the managers
         ZPerfLog.Log("ZAPManager.RunZAP() calling ZComponent.InitAll");
         ZComponent.InitAll();
         NZAP_LogStartupInfo();

         ////////////////////////////////
         // Start the threads
         ZPerfLog.Log("ZAPManager.RunZAP() creating the event thread");
         // Created but not started here; PostEvent starts it when the root context reports
         // Started, so native events flow only once the root applet is up.
         nativeEventDispatcher = new Thread(new ThreadStart(DispatchNativeEvents));
         nativeEventDispatcher.Name = "M:Native Event Dispatcher";

         ////////////////////////////////
         // start creating all the zapplets
         ZPerfLog.Log ("ZAPManager.RunZAP() calling RootContext.Start");
         // Quit pulses this monitor, so it exists before the root applet can request a quit.
         zapMonitor = new ZMonitor((ZString)"zapRunner");
         zapRunning = true;
         RootContext.Start();
         ZEventQueue.ResetKeyDownEvents();

         Thread checkBlocked = new Thread(new ThreadStart(CheckBlockedProc));
         checkBlocked.Name = "M:Check Blocking Thread";
         checkBlocked.Start();

         ////////////////////////////////
         // wait until we are asked to shutdown
         zapMonitor.Enter();
         ZPerfLog.Log ("ZAPManager.RunZAP() calling zapMonitor.Wait()");
         // Looping on the flag means a wakeup is honoured only after Quit has cleared zapRunning.
         while (zapRunning) {
            zapMonitor.Wait();
         }
         // Cleared before the queue is stopped so that when the dispatcher's wait returns it
         // leaves its loop instead of waiting again; the checker thread also ends on this flag.
         runEventThread = false;
         ZEventQueue.Stop();
         zapMonitor.Exit();

         try {
            ////////////////////////////////
            // tell all the threads to stop
            System.AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler;

            rootContext.Stop();

            //////////////////////////////
            // charge them full price.
            rootContext.Exterminate(0);
            rootContext.Join();

            rootContext = null;

            ZComponent.ShutdownAll();

            //////////////////////////////
            // collect all the garbage to make sure all the finalizers get called
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

            //////////////////////////////
            // all done.
            ZComponent.ShutdownAllNative();

            instance = null;
            // Wakes the dispatcher's timed wait, which otherwise calls NZAP_Exit(1) after 15
            // seconds.
            zapMonitor.Pulse();
            nativeEventDispatcher.Join();
            nativeEventDispatcher = null;

            // rebootOS is static and only ever set to true, so one reboot request holds for the
            // whole run.
            NZAP_Exit(rebootOS ? 1 : 0);

         } catch (Exception) {
            // Any failure during teardown exits with 1 rather than rebooting per rebootOS.
            NZAP_Exit(1);
         }
      }

      //////////////////////////////
      // Dependent on the registry, sets up the root context
      private void Init()
      {
         // With no applet given, the registry names it and the extra arguments are dropped.
         if (startZapplet == null) {
            ZRegistry registry = ZRegistry.Instance;
            startZapplet = registry.Get((ZString)"ZAP.Config.uimanager", null);
            startZappletArgs = null;
         }

         char[] sep = { ' ', '\t' };

         string[] commandLineArgs = Environment.GetCommandLineArgs();
         string[] startArgs;
         if (startZappletArgs != null) {
            string[] appArgs = (startZappletArgs.Length > 0) ? startZappletArgs.Split(sep) : null;
            startArgs = new string[commandLineArgs.Length + appArgs.Length];
            commandLineArgs.CopyTo(startArgs, 0);
            appArgs.CopyTo(startArgs, commandLineArgs.Length);
         } else {
            startArgs = commandLineArgs;
         }

         // The root context has no parent and receives its status events through this dispatcher.
         RootContext = new ZContext(null, this, startZapplet, false, startArgs);
         ZContext.SetContext(RootContext);
      }

      /// <summary>
      /// Calls are removed unless DEBUG is defined, including evaluation of their arguments.
      /// </summary>
      [System.Diagnostics.Conditional("DEBUG")]
      public void WriteLine(string format, params object[] args)
      {
      }

      //////////////////////////////
      // called after all other managers
      // have been shutdown
      private void Shutdown()
      {
         ZEventDistributor.Instance.UnrequestAll(ZContext.Context);
         ZContext.SetContext(null);
      }

      ~ZAPManager()
      {
      }

      public class Component : ZComponent
      {
         /// <summary>
         /// Listing ZRegistry ensures the registry is ready before Init reads it.
         /// </summary>
         private static readonly Type[] dependencies = new Type[] {
            typeof(ZRegistry.Component),
            typeof(ZEventDistributor.Component)
         };

         public override Type[] Dependencies {
            get {
               return(dependencies);
            }
         }

         //////////////////////////////
         // called in the Bootstrap context
         // only after all components that this
         // one are dependent on have been inited
         public override void Init()
         {
            ZAPManager.Instance.Init();
         }

         //////////////////////////////
         // called in the Bootstrap context
         // after all applets have been shut down
         public override void Shutdown()
         {
            ZAPManager.Instance.Shutdown();
         }
      }

      /// <summary>
      /// Names starting with "ZAP." map to this assembly. Otherwise the text before ".dll" is used:
      /// "Widgets.dll" resolves to rootDir + "/assets/Widgets/Widgets.dll". A missing file still
      /// returns this assembly, never null.
      /// </summary>
      private Assembly AssemblyResolve(object sender, ResolveEventArgs args)
      {
         ZString name = new ZString(args.Name);
         ZString dll = name;
         int comma = dll.IndexOf(sCommaStr);
         if (comma >= 0) {
            dll = dll.Substring(0, comma);
         }
         if (dll.StartsWith(sZAPPrefix)) {
            return(ZAPManager.ZAPAssembly);
         }
         int idx = dll.IndexOf(sDllStr);
         if (idx >= 0) {
            dll = dll.Substring(0, idx);
         }
         string p = (string)ZString.Concat(rootDir, sAssetsStr, dll, sSlashStr, dll, sDllStr);

         if (File.Exists(p)) {
            return(Assembly.LoadFrom(p));
         } else {
            return(ZAPManager.ZAPAssembly);
         }
      }

      public enum ZAppletOrder
      {
         Config,
         Name,
         Time
      }

      /// <summary>
      /// Each applet lives in assets/&lt;name&gt;/&lt;name&gt;&lt;suffix&gt;; the System folder
      /// holds components and is skipped. The index is the discovery order, counting only folders
      /// that contain the file.
      /// </summary>
      private ArrayList FindZApplets (string directory, string suffix)
      {
         ArrayList res = new ArrayList();

         DirectoryInfo di = new DirectoryInfo (directory);
         DirectoryInfo[] dis = di.GetDirectories();

         int cnt = 0;
         foreach (DirectoryInfo zappDir in dis) {
            if (zappDir.Name == "System") {
               continue;
            }
            FileInfo fi = new FileInfo (zappDir.FullName + "/" + zappDir.Name + suffix);
            if (fi.Exists) {
               res.Add (new ZAppletFile (cnt, fi.Name, fi.LastWriteTime));
               ++cnt;
            }
         }
         return(res);
      }

      //////////////////////////////
      // returns an array of the names of available zapplets
      public ZString[] ZAppletNames (ZAppletOrder sort)
      {
         // Scanned once and cached, so applets added later are not listed.
         if (zAppletFiles == null) {
            zAppletFiles = FindZApplets ((string)(rootDir + (ZString)"/assets"), ".dll");
         }

         // Sorts the cached list in place; any value other than Config or Time sorts by name.
         if (sort == ZAppletOrder.Config) {
            zAppletFiles.Sort (new ZAppletFile.SortByConfigClass());
         } else if (sort == ZAppletOrder.Time) {
            zAppletFiles.Sort (new ZAppletFile.SortByTimeClass());
         } else {
            zAppletFiles.Sort (new ZAppletFile.SortByNameClass());
         }

         ZString[] names = new ZString[zAppletFiles.Count];
         int i = 0;
         foreach (ZAppletFile zapp in zAppletFiles) {
            names[i++] = ZString.Create (zapp.BaseName);
         }

         return(names);
      }

      //////////////////////////////
      // when we get ZAppletStatusEvents for the root context,
      //    STARTED:    if we're in exception handling mode, then handle it,
      //    otherwise, ignore
      //    STOPPED:    post a quit request
      //    ERROR:      route it through to our exception handler zapplet
      // post it onto the shell to whomever else when
      public void PostEvent(ZEvent evt)
      {
         ZAppletStatusEvent appEvent = evt as ZAppletStatusEvent;
         if (appEvent != null) {
            if (appEvent.Context == rootContext) {
               switch (appEvent.Status) {
               case ZAppletStatus.Started:
                  // Thread.Start throws if called twice, so this relies on Started arriving once
                  // for the root context.
                  nativeEventDispatcher.Start();
                  ZUri.Remove(new ZString("zsm:/state/STARTING"));
                  break;
               case ZAppletStatus.Stopped:
                  // Skipped when a quit is already under way, because the root context stops as
                  // part of that shutdown.
                  if (!quitRequested)
                     Instance.Quit(false);
                  break;
               }
            }
            // Errors from any context, not only the root, go to the root context.
            switch (appEvent.Status) {
            case ZAppletStatus.Error:
               // post an exception event to the root context to handle the error
               RootContext.PostEvent(new ZAPExceptionEvent(appEvent.Context, appEvent.Exception));
               break;
            }
         }

         // Every event, handled or not, is also forwarded to the shell.
         shell.PostEvent(evt);
      }

      //////////////////////////////
      // execution of the thread that
      // reads events from the native event queue
      // and distributes them
      private void DispatchNativeEvents()
      {
         NZContext_SetPriority (4);
         while (runEventThread) {
            try {
               // Wait for native events
               IntPtr nativeEvent = ZEventQueue.GetEvent(uint.MaxValue);
               if(nativeEvent != IntPtr.Zero)
               {
                  ZEvent eventObject = (ZEvent)ZObject.Inflate(nativeEvent);
                  try
                  {
                     // Check the eventObject for a context,
                     // if yes, then post it directly
                     if (eventObject.Context != null) {
                        eventObject.Context.PostEvent(eventObject);
                     } else if (ZEventDistributor.Instance.DistributeEvent(eventObject) == false) {
                        // If the event fell through, dispose of it
                        eventObject.Dispose();
                     }
                  }
                  catch (Exception ex)
                  {
                     rootContext.ReportException (ex);
                  }
                  // Event is processed; now check if shutdown is necessary
                  if (eventObject is ZShutdownEvent) {
                     Instance.Quit (((ZShutdownEvent)eventObject).RebootOS);
                  }
               }
            } catch (Exception ex) {
               rootContext.ReportException (ex);
            }
         }

         // Wait for the main thread to exit
         zapMonitor.Enter();
         // Waits up to 15 seconds for the runner's final pulse and otherwise forces exit.
         if(zapMonitor.Wait(15000) == false)
            NZAP_Exit(1);
         zapMonitor.Exit();

      }

      //////////////////////////////
      // execution of the thread that
      // checks that zapplets all stay alive
      // and get to their suspend points periodically
      private void CheckBlockedProc()
      {
         NZContext_SetPriority (1);
         while (runEventThread) {
            // Sleeping first means the first check comes 10 seconds after start; the interval
            // equals the threshold passed to CheckBlocked.
            Thread.Sleep (10000);
            try {
               // rootContext becomes null during teardown.
               if (rootContext != null) {
                  rootContext.CheckBlocked (10000);
               }
            } catch (Exception) {
               // suppress exceptions in the checker thread
            }
         }
      }
   }
}
