using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ConsoleInterface;

/// <summary>
/// A game's folders in a new temporary root, with the working folder in its Binaries folder, as a
/// sync tool runs: Binaries\Windows\WindowsTools.dll (the stand-in), drivers\etc\hosts, and the
/// console targets' folders under Targets. DLLInterface starts afresh, as in a new process.
/// </summary>
public sealed class TestGame : IDisposable
{
	public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	public readonly List<string> Messages = new List<string>();
	readonly string OldWorkingFolder = Directory.GetCurrentDirectory();

	public TestGame(string Manifest, params string[] TargetNames)
	{
		string Binaries = Path.Combine(Root, "Binaries");
		Directory.CreateDirectory(Path.Combine(Binaries, "Windows"));
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Windows", "WindowsTools.dll"), Path.Combine(Binaries, "Windows", "WindowsTools.dll"));
		Write(@"Binaries\drivers\etc\hosts", "# hosts\n127.0.0.2\tdevkit-host other-name\n");
		if (Manifest != null)
		{
			Write(@"Binaries\CookerSync.xml", Manifest);
		}
		foreach (string TargetName in TargetNames)
		{
			Directory.CreateDirectory(Path.Combine(Root, "Targets", TargetName));
		}
		Environment.SetEnvironmentVariable("CONSOLE_TARGETS", Path.Combine(Root, "Targets"));
		Directory.SetCurrentDirectory(Binaries);

		BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(DLLInterface).GetField("mSharedSettings", Statics).SetValue(null, null);
		((IDictionary)typeof(DLLInterface).GetField("mPlatforms", Statics).GetValue(null)).Clear();
	}

	/// <summary>Writes a file below the root; the path may use backslashes.</summary>
	public void Write(string RelativePath, string Text)
	{
		string FullPath = PathOf(RelativePath);
		Directory.CreateDirectory(Path.GetDirectoryName(FullPath));
		File.WriteAllText(FullPath, Text);
	}

	public string PathOf(string RelativePath)
	{
		return Path.Combine(Root, RelativePath.Replace('\\', '/'));
	}

	/// <summary>Loads the manifest and the PC platform, as the library's example does.</summary>
	public Platform LoadPC()
	{
		DLLInterface.LoadCookerSyncManifest();
		DLLInterface.LoadPlatforms(PlatformType.PC);
		Platform PC = null;
		DLLInterface.TryGetPlatform(PlatformType.PC, ref PC);
		return PC;
	}

	/// <summary>Settings for FooGame that collect the library's messages.</summary>
	public TOCSettings Settings()
	{
		TOCSettings BuildSettings = new TOCSettings(delegate(object Sender, OutputEventArgs E) { Messages.Add(E.TextColor.Name + ": " + E.Message); });
		BuildSettings.GameName = "FooGame";
		BuildSettings.Languages = new string[] { "INT" };
		BuildSettings.ComputeCRC = true;
		BuildSettings.TargetBaseDirectory = "Base";
		BuildSettings.DestinationPaths.Add(PathOf("Dest"));
		return BuildSettings;
	}

	public void Dispose()
	{
		Directory.SetCurrentDirectory(OldWorkingFolder);
		Directory.Delete(Root, true);
	}
}
