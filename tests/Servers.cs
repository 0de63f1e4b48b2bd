using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
	/// <summary>
	/// Runs the replacement of the service's servers (stubs/Server) and sends the program's requests
	/// through it, as the start command does with http_proxy. Keeps what it prints.
	/// </summary>
	class Servers : IDisposable
	{
		readonly Process process = new Process();
		readonly List<string> lines = new List<string>();

		/// <param name="data">the folder of its data files; null for those beside it</param>
		public Servers(string data)
		{
			int port = FreePort();
			process.StartInfo = new ProcessStartInfo("mono", "Server.exe " + port + " " + data);
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
			{
				lock (lines)
					lines.Add(e.Data);
			};
			process.Start();
			process.BeginOutputReadLine();
			Printed("listening");
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
		}

		/// <summary>
		/// Sends the program's requests to a port where nothing listens.
		/// </summary>
		public static void Stopped()
		{
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", FreePort());
		}

		static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// How many lines that hold the text it has printed, waiting up to 10 seconds for the first.
		/// </summary>
		public int Printed(string text)
		{
			for (int wait = 0; wait < 200; wait++)
			{
				lock (lines)
				{
					int count = lines.FindAll(delegate(string l) { return l != null && l.Contains(text); }).Count;
					if (count > 0)
						return count;
				}
				Thread.Sleep(50);
			}
			return 0;
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
		}
	}
}
