/*
 * Runs the ZAPPrecomp tool as a child process and checks its exit codes and the source it writes.
 * Given the built System assets folder, it must emit a ZAPLoader class whose quoted component
 * names list every component after each type in its Dependencies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// ZAPPrecomp writes the ZAPLoader component list for a folder of component assemblies.
	/// </summary>
	public class ZAPPrecompTests
	{
		private static int Run(out string output, params string[] args)
		{
			// DOTNET_HOST_PATH, when set, names the dotnet host running the tests; otherwise
			// dotnet is looked up on the path.
			ProcessStartInfo start=new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory,"ZAPPrecomp.dll"));
			foreach(string arg in args) start.ArgumentList.Add(arg);
			start.RedirectStandardOutput=true;
			Process process=Process.Start(start);
			// Output is read to the end before WaitForExit, so a full pipe cannot stall the child.
			output=process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return process.ExitCode;
		}

		[Fact]
		public void ListsEachComponentAfterItsDependencies()
		{
			string output;
			Assert.Equal(0,Run(out output,Path.Combine(DeviceRun.RepoRoot(),"out","device","assets","System")));
			Assert.Contains("public class ZAPLoader : IZComponentList",output);

			List<string> names=new List<string>();
			// A component name is any line indented eight spaces that holds one quoted string
			// followed by a comma.
			foreach(Match m in Regex.Matches(output,"^        \"(.+)\",$",RegexOptions.Multiline)) names.Add(m.Groups[1].Value);
			Assert.True(names.IndexOf("ZAP.Core.ZRegistry+Component")<names.IndexOf("ZAP.Core.ZAPManager+Component"));
			foreach(string name in names)
			{
				// The type is looked up in the core assembly first, then in
				// Valrolio.LibraryBrowser. Nested types are named with a + as in the output.
				Type type=typeof(ZAP.Core.ZComponent).Assembly.GetType(name) ?? Type.GetType(name+", Valrolio.LibraryBrowser");
				ZAP.Core.ZComponent component=(ZAP.Core.ZComponent)Activator.CreateInstance(type);
				foreach(Type dependency in component.Dependencies)
					Assert.True(names.IndexOf(dependency.FullName)<names.IndexOf(name),dependency+" after "+name);
			}
		}

		[Fact]
		public void UsageAndFailureExitCodes()
		{
			string output;
			// Running with no arguments exits with 1 and prints the usage, and a missing folder
			// exits with 2.
			Assert.Equal(1,Run(out output));
			Assert.Contains("Usage ZAPPrecomp <root_dir>",output);
			Assert.Equal(2,Run(out output,"/no/such/folder"));
		}
	}
}
