using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Host
{
	// The Unity player's part: data folder, scene, player loop, typed lines.
	public static class Program
	{
		public static int Main(string[] args)
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			string data = "data", script = null;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--data" && i + 1 < args.Length) {
					data = args[++i];
				} else {
					script = args[i];
				}
			}
			Shell.Start(data);
			TextReader input = script != null ? new StreamReader(script) : Console.In;
			string line;
			while (!Shell.Quit && (line = input.ReadLine()) != null) {
				Console.Out.Write(Shell.Run(line));
				Console.Out.Flush();
			}
			return 0;
		}

		// The folder holding Game.sln, found from the current directory, the program's folder or this source file's folder.
		public static string RepoRoot([CallerFilePath] string source = "")
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(source) }) {
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
					if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) {
						return d.FullName;
					}
				}
			}
			throw new DirectoryNotFoundException("no Game.sln above " + Directory.GetCurrentDirectory());
		}
	}
}
