using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Jalriren.Tests
{
	// Runs the game-server stand-in (node stubs/server/server.js, its node_modules installed by `npm ci`) on a free
	// port of 127.0.0.1 until Dispose. Extra arguments go to the server as given (e.g. "--data", FILE or
	// "--maintenance"); relative paths are taken from the repository root. Output holds what it printed.
	public sealed class GameServer : IDisposable
	{
		public readonly int Port;
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();

		public string Url { get { return "http://127.0.0.1:" + Port; } }

		public string Output { get { lock (output) return output.ToString(); } }

		public GameServer(params string[] args) {
			Port = Player.FreePort();
			string root = RepositoryRoot();
			var start = new ProcessStartInfo("node") { WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true };
			start.ArgumentList.Add(Path.Combine(root, "stubs", "server", "server.js"));
			start.ArgumentList.Add("--port");
			start.ArgumentList.Add(Port.ToString());
			foreach (string arg in args) start.ArgumentList.Add(arg);
			process = Process.Start(start);
			DataReceivedEventHandler keep = (sender, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			process.OutputDataReceived += keep;
			process.ErrorDataReceived += keep;
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			var clock = Stopwatch.StartNew();
			while (!Accepts()) {
				if (process.HasExited || clock.Elapsed > TimeSpan.FromSeconds(20)) {
					Dispose();
					throw new InvalidOperationException("the game server did not start:\n" + Output);
				}
				Thread.Sleep(50);
			}
		}

		// The folder holding Jalriren.slnx, above the tests' build folder.
		public static string RepositoryRoot() {
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent) {
				if (File.Exists(Path.Combine(dir.FullName, "Jalriren.slnx"))) return dir.FullName;
			}
			throw new DirectoryNotFoundException("no Jalriren.slnx above " + AppContext.BaseDirectory);
		}

		bool Accepts() {
			try {
				using (var client = new TcpClient()) {
					client.Connect("127.0.0.1", Port);
					return true;
				}
			} catch (SocketException) {
				return false;
			}
		}

		public void Dispose() {
			if (!process.HasExited) process.Kill(true);
			process.WaitForExit();
			process.Dispose();
		}
	}
}
