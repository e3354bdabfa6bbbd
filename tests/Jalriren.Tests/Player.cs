using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xunit;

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

		// What the n-th "screen" command printed (0-based).
		public static string Screen(string output, int n) {
			string[] parts = output.Split("> screen\n");
			Assert.True(parts.Length > n + 1, output);
			int end = parts[n + 1].IndexOf("\n> ");
			return end < 0 ? parts[n + 1] : parts[n + 1].Substring(0, end + 1);
		}

		public static bool Has(string screen, string line) {
			return Regex.IsMatch(screen, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline);
		}

		// From the title to the home screen of a device that holds a player (the first start after a transfer clears
		// the cache, which a ConfirmButton asks for).
		public const string ToHome = "call TapStartSceneController.OnClick\ntap ConfirmButton\n";

		// A new device to which a seeded player (data.json's, by transfer code and password) has been moved; the caller
		// deletes the folder.
		public static string TransferredDevice(int port, string code = "12345678", string password = "pass1234") {
			string device = Directory.CreateTempSubdirectory("device-").FullName;
			string output = Run("call TapStartSceneController.OnClickHangOverButton\ntype HangOverCodeInputField " + code + "\n"
				+ "type HangOverPasswordInputField " + password + "\ntap YesButton\nquit\n", port, device);
			Assert.DoesNotContain("[Exception]", output);
			return device;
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
