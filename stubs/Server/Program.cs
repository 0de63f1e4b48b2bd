// Replacement for the service's servers (registration, groups and survey hosts), which cannot be
// reached from here. An HTTP proxy on 127.0.0.1 only, on the port given on the command line: the
// program's requests for http://<host>/pnw/pnwgate?action=... reach it through the proxy setting, and
// it answers each action as its host does. Its data files lie beside it (or in the folder given
// second). The registration host's trial and expiry check stays in force: it refuses every device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Profile.NET.Server
{
	class Program
	{
		static string data;

		static void Main(string[] args)
		{
			data = (args.Length > 1) ? args[1] : AppDomain.CurrentDomain.BaseDirectory;
			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string request = reader.ReadLine();
					while (!string.IsNullOrEmpty(reader.ReadLine()))
					{
					}
					Console.WriteLine(request);
					int status = 200;
					byte[] body;
					try
					{
						body = Answer(new Uri(request.Split(' ')[1]));
					}
					catch (Exception e)
					{
						status = 404;
						body = Encoding.UTF8.GetBytes(e.Message);
					}
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") +
						"\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
			}
		}

		static byte[] Answer(Uri url)
		{
			if (url.AbsolutePath != "/pnw/pnwgate")
				throw new ArgumentException("No such page: " + url.AbsolutePath);
			Dictionary<string, string> query = new Dictionary<string, string>();
			foreach (string pair in url.Query.TrimStart('?').Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					query[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			string imei;
			query.TryGetValue("imei", out imei);
			string action;
			query.TryGetValue("action", out action);
			switch (action)
			{
				case "get_registration_mode":
				case "registration":
					// One byte, a refusal: 9 registered, 1 subscription expired, 3 no IMEI, 2 not entitled
					// to the free service.
					return new byte[] { Refusal(imei) };
				case "get_groups":
					return Encoding.UTF8.GetBytes(string.Join(";", Lines("groups.txt")));
				case "set_groups":
					return Record("groups", "g", imei, query);
				case "get_questions":
					return File.ReadAllBytes(Path.Combine(data, "questions.xml"));
				case "answers":
					return Record("answers", "a:", imei, query);
			}
			throw new ArgumentException("No such action: " + action);
		}

		static byte Refusal(string imei)
		{
			if (string.IsNullOrEmpty(imei))
				return 3;
			foreach (string line in Lines("devices.txt"))
			{
				string[] device = line.Split(' ');
				if (device[0] == imei)
					return (byte)(device[1] == "registered" ? 9 : 1);
			}
			return 2;
		}

		// Records the values name1..nameN sent for the device and prints them.
		static byte[] Record(string what, string name, string imei, Dictionary<string, string> query)
		{
			List<string> values = new List<string>();
			string value;
			while (query.TryGetValue(name + (values.Count + 1), out value))
				values.Add(value);
			Console.WriteLine("recorded " + what + " of " + imei + ": " + string.Join(",", values.ToArray()));
			return Encoding.UTF8.GetBytes("OK");
		}

		static List<string> Lines(string file)
		{
			List<string> lines = new List<string>();
			foreach (string line in File.ReadAllLines(Path.Combine(data, file), Encoding.UTF8))
				if (line.Trim() != "")
					lines.Add(line.Trim());
			return lines;
		}
	}
}
