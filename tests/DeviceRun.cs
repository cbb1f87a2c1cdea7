using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace DeviceTests
{
	/// <summary>
	/// Runs the device software as the README's start command does, on a fresh copy of the
	/// device root out/device, with a button script on standard input.
	/// </summary>
	public sealed class DeviceRun
	{
		public int ExitCode;
		public string Output;

		/// <value>What each `screen` line of the script printed, in order.</value>
		public string[] Screens
		{
			get
			{
				System.Collections.Generic.List<string> screens=new System.Collections.Generic.List<string>();
				for (int at=Output.IndexOf("--- screen"); at>=0; at=Output.IndexOf("--- screen",at+1))
					screens.Add(Output.Substring(at,Output.IndexOf("--- end",at)-at));
				return screens.ToArray();
			}
		}

		public static string RepoRoot()
		{
			string dir=AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir,"ZAPDevice.slnx"))) dir=Path.GetDirectoryName(dir);
			return dir;
		}

		/// <param name="registry">registry changes (key=value lines) kept on the device before the start</param>
		/// <param name="newDevice">a new device shows its welcome tour; else it was shown, as on a used one</param>
		/// <param name="quit">with quitzap the program ends itself after 10 s; without, it is ended
		/// once every `screen` of the script has printed</param>
		/// <param name="prepare">called with the device root before the start</param>
		/// <param name="inspect">called with the device root after the end</param>
		/// <param name="restart">a script for a second start, on the state the first one left</param>
		public static DeviceRun Start(string script,string registry=null,bool quit=true,int timeoutMs=60000,bool newDevice=false,Action<string> prepare=null,Action<string> inspect=null,string restart=null)
		{
			string root=Directory.CreateTempSubdirectory("device").FullName;
			Copy(Path.Combine(RepoRoot(),"out","device"),root);
			// the device's state starts as the build laid it out: none
			Directory.Delete(Path.Combine(root,"zsm"),true);
			Directory.CreateDirectory(Path.Combine(root,"zsm"));
			if (!newDevice) registry="OBLAVAN.WelcomeShown=true\n"+registry;
			File.WriteAllText(Path.Combine(root,"zsm","registry.txt"),registry ?? "");
			prepare?.Invoke(root);
			StringBuilder output=new StringBuilder();
			Process process=null;
			int screens=0;
			foreach (string part in restart==null ? new[] { script } : new[] { script,restart })
			{
				ProcessStartInfo start=new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet","ZAPLauncher.dll");
				start.WorkingDirectory=Path.Combine(root,"bin");
				start.Environment["MEDIAROOT"]=root;
				if (quit) start.Environment["quitzap"]="1";
				start.RedirectStandardInput=true;
				start.RedirectStandardOutput=true;
				start.RedirectStandardError=true;
				process=new Process { StartInfo=start };
				process.OutputDataReceived+=(s,e) => { if (e.Data!=null) lock(output) output.AppendLine(e.Data); };
				process.ErrorDataReceived+=(s,e) => { if (e.Data!=null) lock(output) output.AppendLine(e.Data); };
				process.Start();
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				process.StandardInput.Write(part);
				process.StandardInput.Close();
				screens+=part.Split('\n').Count(line => line=="screen");
				Stopwatch clock=Stopwatch.StartNew();
				while (!quit && clock.ElapsedMilliseconds<timeoutMs && !process.HasExited)
				{
					lock(output) if (Regex.Matches(output.ToString(),"^--- end$",RegexOptions.Multiline).Count>=screens) break;
					Thread.Sleep(100);
				}
				if (!process.WaitForExit(quit ? timeoutMs : 0)) process.Kill(true);
				process.WaitForExit();
			}
			inspect?.Invoke(root);
			Directory.Delete(root,true);
			lock(output) return new DeviceRun { ExitCode=process.HasExited ? process.ExitCode : -1, Output=output.ToString() };
		}

		private static void Copy(string from,string to)
		{
			foreach (string dir in Directory.GetDirectories(from,"*",SearchOption.AllDirectories))
				Directory.CreateDirectory(dir.Replace(from,to));
			foreach (string file in Directory.GetFiles(from,"*",SearchOption.AllDirectories))
				File.Copy(file,file.Replace(from,to));
		}
	}
}
