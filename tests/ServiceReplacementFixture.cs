using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceTests
{
	/// <summary>
	/// Starts the service replacement (stubs/services) on a free loopback port for a test class,
	/// keeps its request log, and stops it afterwards.
	/// </summary>
	public sealed class ServiceReplacementFixture : IDisposable
	{
		private Process _server;
		private StringBuilder _log=new StringBuilder();

		public ServiceReplacementFixture()
		{
			TcpListener probe=new TcpListener(IPAddress.Loopback,0);
			probe.Start();
			int port=((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			BaseURL="http://127.0.0.1:" + port + "/";

			_server=Start("ServiceReplacement.dll",port.ToString());
			string line=_server.StandardOutput.ReadLine();
			if (line==null || !line.StartsWith("listening"))
			{
				Dispose();
				throw new InvalidOperationException("The service replacement did not start: " + line);
			}
			Thread reader=new Thread(() => { while((line=_server.StandardOutput.ReadLine())!=null) lock(_log) _log.AppendLine(line); });
			reader.IsBackground=true;
			reader.Start();
		}

		public string BaseURL { get; private set; }

		/// <value>The requests the replacement has answered, one a line.</value>
		public string Log
		{
			get { lock(_log) return _log.ToString(); }
		}

		/// <summary>Runs a program built beside the tests, as its users run it, and returns its stdout.</summary>
		public static string Run(string dll,params string[] args)
		{
			Process process=Start(dll,args);
			string output=process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}

		private static Process Start(string dll,params string[] args)
		{
			ProcessStartInfo start=new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory,dll));
			foreach(string arg in args) start.ArgumentList.Add(arg);
			start.RedirectStandardOutput=true;
			return Process.Start(start);
		}

		public void Dispose()
		{
			_server.Kill();
			_server.WaitForExit();
		}
	}
}
