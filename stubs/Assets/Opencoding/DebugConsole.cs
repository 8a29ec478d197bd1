// Stand-in for Opencoding's Debug Console (in-game developer console): the game registers a provider of save files for bug reports; no console runs here to ask for them.
using System;

namespace Opencoding.Console
{
	public static class DebugConsole
	{
		public static event Func<SaveFileData[]> SaveFileProvider;
	}

	public enum SaveFileDataType { Binary }

	public class SaveFileData
	{
		public readonly string FileName;
		public readonly string Data;
		public readonly SaveFileDataType DataType;

		public SaveFileData(string fileName, string data, SaveFileDataType dataType) {
			FileName = fileName;
			Data = data;
			DataType = dataType;
		}
	}
}

// LevelController has `using Opencoding.CommandHandlerSystem;` but uses nothing from it
namespace Opencoding.CommandHandlerSystem
{
}
