using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

// The game as the README starts it: the example in a child process (a real start, fresh static state),
// its data folders under Folder, pointed at a server; commands go to its player, screens come back.
public sealed class GameProcess : IDisposable
{
	public const string MasterKey = "quavoto-test-key";
	static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);

	readonly Process process;
	readonly BlockingCollection<string> lines = new BlockingCollection<string>();
	readonly StringBuilder errors = new StringBuilder();

	public string Folder { get; }
	// The screen printed once the start settled.
	public string Screen { get; }
	// The game's log so far (stderr).
	public string Errors { get { lock (errors) return errors.ToString(); } }

	public GameProcess(int serverPort, string folder = null, IDictionary<string, string> env = null)
	{
		Folder = folder ?? NewFolder();
		var start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			StandardInputEncoding = new UTF8Encoding(false), StandardOutputEncoding = Encoding.UTF8,
		};
		start.ArgumentList.Add(typeof(QuavoTo.Example.Scenes).Assembly.Location);
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Folder, "persistent");
		start.Environment["UNITY_TEMPORARY_CACHE_PATH"] = Path.Combine(Folder, "cache");
		start.Environment["QUAVOTO_SERVER_URL"] = "http://localhost:" + serverPort + "/";
		start.Environment["QUAVOTO_MASTER_KEY"] = MasterKey;
		if (env != null) foreach (var kv in env) start.Environment[kv.Key] = kv.Value;
		process = Process.Start(start);
		process.OutputDataReceived += (s, e) => { if (e.Data == null) lines.CompleteAdding(); else lines.Add(e.Data); };
		process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		Screen = ReadScreen(null);
	}

	public static string NewFolder()
	{
		return Path.Combine(Path.GetTempPath(), "QuavoTo.Game", Guid.NewGuid().ToString("N"));
	}

	// Sends one player command; returns what it printed (device lines, then the screen), or its "! error" ("quit": "").
	public string Send(string command)
	{
		process.StandardInput.WriteLine(command);
		process.StandardInput.Flush();
		return ReadScreen("> " + command.Trim());
	}

	// The player ends each screen with an empty line; a refused command prints "! ..." and no screen.
	string ReadScreen(string echo)
	{
		var sb = new StringBuilder();
		bool echoed = echo == null;
		while (true)
		{
			if (!lines.TryTake(out var line, Timeout))
			{
				if (echo != null && echoed && lines.IsCompleted) break;
				throw new TimeoutException((lines.IsCompleted ? "the game ended" : "no screen") + " after " + (echo ?? "the start") + "\n" + sb + "\n" + Errors);
			}
			if (!echoed) { echoed = line == echo; continue; }
			if (line.Length == 0) break;
			bool refused = sb.Length == 0 && line.StartsWith("! ");
			sb.AppendLine(line);
			if (refused) break;
		}
		return sb.ToString();
	}

	public void Dispose()
	{
		try { if (!process.HasExited) process.Kill(true); } catch (InvalidOperationException) { }
		process.WaitForExit();
		process.Dispose();
	}
}
