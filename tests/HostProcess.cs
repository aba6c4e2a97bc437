using System;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the built host as a player would: a fresh process fed typed lines, with its own data folder.</summary>
public sealed class HostProcess
{
	public readonly string Data;

	public HostProcess()
	{
		Data = Path.Combine(Path.GetTempPath(), "dropper-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
	}

	/// <summary>Feeds the lines to a new host process on this data folder and returns all it printed.</summary>
	public string Run(int rings, params string[] lines)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(Data);
		info.ArgumentList.Add("--rings");
		info.ArgumentList.Add(rings.ToString());
		using (Process process = Process.Start(info))
		{
			process.StandardInput.Write(string.Join("\n", lines) + "\n");
			process.StandardInput.Close();
			string error = process.StandardError.ReadToEndAsync().Result;
			string output = process.StandardOutput.ReadToEnd();
			if (!process.WaitForExit(120000))
				process.Kill();
			return output + error;
		}
	}

	public string Run(params string[] lines) { return Run(1000, lines); }
}
