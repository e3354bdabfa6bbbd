using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Jalriren.Tests
{
	// Runs the built player (stubs/UnityPlayer, built beside the tests) as a user runs the game: a fresh data folder,
	// every server name mapped to 127.0.0.1:port, the user's commands on standard input. Returns what it printed
	// (standard output, then standard error). Given a data folder, it uses and keeps that one (a later start of the
	// game on the same device).
	public static class Player
	{
		public static string Run(string commands, int port, string dataFolder = null) {
			string data = dataFolder ?? Directory.CreateTempSubdirectory("player-").FullName;
			try {
				var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "UnityPlayer.dll")) {
					RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
				};
				start.Environment["UNITY_DATA_DIR"] = data;
				start.Environment["UNITY_HOST_MAP"] = "*=127.0.0.1:" + port;
				using (Process p = Process.Start(start)) {
					Task<string> output = p.StandardOutput.ReadToEndAsync(), errors = p.StandardError.ReadToEndAsync();
					p.StandardInput.Write(commands);
					p.StandardInput.Close();
					if (!p.WaitForExit(120000)) p.Kill(true);
					return output.Result + errors.Result;
				}
			} finally {
				if (dataFolder == null) Directory.Delete(data, true);
			}
		}

		// A port nothing listens on (until a test starts a server there).
		public static int FreePort() {
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
