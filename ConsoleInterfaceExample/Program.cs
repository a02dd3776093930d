using System;
using ConsoleInterface;

namespace ConsoleInterfaceExample
{
	/// <summary>
	/// Syncs a game's files the way a sync tool does with ConsoleInterface. It runs from the game's
	/// Binaries folder, beside CookerSync.xml:
	/// ConsoleSync GameName DestinationFolder [TargetName...]
	/// </summary>
	class Program
	{
		static int Main(string[] Args)
		{
			if (Args.Length < 2)
			{
				Console.WriteLine("Usage: ConsoleSync GameName DestinationFolder [TargetName...]");
				return 1;
			}

			Platform PC = null;
			if (!DLLInterface.LoadCookerSyncManifest() || DLLInterface.LoadPlatforms(PlatformType.PC) == PlatformType.None || !DLLInterface.TryGetPlatform(PlatformType.PC, ref PC))
			{
				Console.WriteLine("Couldn't load CookerSync.xml or the PC platform.");
				return 1;
			}

			TOCSettings BuildSettings = new TOCSettings(delegate(object Sender, OutputEventArgs E) { Console.Write(E.Message); });
			BuildSettings.GameName = Args[0];
			BuildSettings.Languages = new string[] { "INT" };
			BuildSettings.ComputeCRC = true;
			BuildSettings.DestinationPaths.Add(Args[1]);
			for (int Index = 2; Index < Args.Length; ++Index)
			{
				BuildSettings.TargetsToSync.Add(Args[Index]);
			}

			return PC.TargetSync(BuildSettings) ? 0 : 1;
		}
	}
}
