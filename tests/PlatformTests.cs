/*
 * Runs the platform layer against a TestGame folder: loading platforms by flag, enumerating
 * targets from the folders under Targets, syncing to a named target, disposing a platform and
 * resolving names through the game's hosts file. Each TestGame moves the working folder and clears
 * DLLInterface's statics, so these tests share the DLLInterface collection with TocTests, which
 * keeps xUnit from running them in parallel.
 */
using System;
using System.IO;
using System.Linq;
using ConsoleInterface;
using Xunit;

[Collection("DLLInterface")]
public class PlatformTests
{
	/// <summary>
	/// One untagged group with no platform, whose recursive set takes everything in the game's
	/// cooked folder for the platform, subfolders included.
	/// </summary>
	const string Manifest = @"<SharedSettings>
  <FileGroups>
    <FileGroup>
      <Files>
        <FileSet Path=""%GAME%\Cooked%PLATFORM%\*.*"" bIsRecursive=""true"" />
      </Files>
    </FileGroup>
  </FileGroups>
</SharedSettings>";

	[Fact]
	public void LoadingWithoutAPlatformsLibraryLeavesItsBitOut()
	{
		using (new TestGame(Manifest))
		{
			// Only the PC bit comes back, since the temporary Binaries folder holds a tools
			// library only for Windows; the other requested bit is dropped rather than failing the
			// whole call.
			Assert.Equal(PlatformType.PC, DLLInterface.LoadPlatforms(PlatformType.PC | PlatformType.Xbox360));

			Platform Loaded = null;
			Assert.True(DLLInterface.HasPlatform(PlatformType.PC));
			Assert.True(DLLInterface.TryGetPlatform(PlatformType.PC, ref Loaded));
			Assert.Equal(PlatformType.PC, Loaded.Type);
			Assert.False(DLLInterface.HasPlatform(PlatformType.Xbox360));
			// A failed lookup also sets the ref argument to null, overwriting the PC platform it
			// held before.
			Assert.False(DLLInterface.TryGetPlatform(PlatformType.Xbox360, ref Loaded));
			Assert.Null(Loaded);
			Assert.Equal(1, DLLInterface.NumberOfPlatforms);
		}
	}

	[Fact]
	public void TargetsAreEnumeratedWithTheirNamesAndDefault()
	{
		// The target folders are made out of alphabetical order, so the sorted compare below
		// doesn't rest on creation order.
		using (TestGame Game = new TestGame(Manifest, "beta", "alpha"))
		{
			Platform PC = Game.LoadPC();

			Assert.Equal(new[] { "alpha", "beta" }, PC.Targets.Select(Target => Target.ToString()).OrderBy(Name => Name));
			Assert.Equal("alpha", PC.DefaultTarget.Name);
			// Loading the platform enumerates once, and each EnumerateAvailableTargets call adds
			// one to this count.
			Assert.Equal(1, PC.TargetEnumerationCount);
			Assert.Same(PC, PC.DefaultTarget.ParentPlatform);
		}
	}

	[Fact]
	public void TargetSyncCopiesToTheNamedTargetOnce()
	{
		using (TestGame Game = new TestGame(Manifest, "alpha", "beta"))
		{
			Game.Write(@"FooGame\CookedPC\a.upk", "aaaa");
			Game.Write(@"FooGame\CookedPC\Maps\m.upk", "mm");
			Platform PC = Game.LoadPC();
			TOCSettings BuildSettings = Game.Settings();
			// Destination folders are cleared so the only copies made are to the named target.
			BuildSettings.DestinationPaths.Clear();
			// The name is given in upper case; TargetSync matches names ignoring case, so it finds
			// the beta folder.
			BuildSettings.TargetsToSync.Add("BETA");

			Assert.True(PC.TargetSync(BuildSettings));
			Assert.Equal("aaaa", File.ReadAllText(Game.PathOf(@"Targets\beta\FooGame\CookedPC\a.upk")));
			Assert.Equal("mm", File.ReadAllText(Game.PathOf(@"Targets\beta\FooGame\CookedPC\Maps\m.upk")));
			Assert.True(File.Exists(Game.PathOf(@"Targets\beta\FooGame\PCTOC.txt")));
			// The target that wasn't named gets nothing.
			Assert.False(Directory.Exists(Game.PathOf(@"Targets\alpha\FooGame")));

			// Only the TOC, written anew, is copied again
			Game.Messages.Clear();
			Assert.True(PC.TargetSync(BuildSettings));
			Assert.Equal(1, Game.Messages.Count(Message => Message.Contains("Copying")));
			Assert.Contains(Game.Messages, Message => Message.Contains("Copying") && Message.Contains("PCTOC.txt"));

			BuildSettings.TargetsToSync.Add("gamma");
			// An unknown name is logged in red and makes TargetSync return false, though it goes
			// on to sync the names it does find.
			Assert.False(PC.TargetSync(BuildSettings));
			Assert.Contains(Game.Messages, Message => Message.StartsWith("Red: ") && Message.Contains("gamma"));
		}
	}

	[Fact]
	public void ADisposedPlatformThrowsOnDefaultTarget()
	{
		using (TestGame Game = new TestGame(Manifest, "alpha"))
		{
			Platform PC = Game.LoadPC();
			PC.Dispose();

			// A disposed platform has no targets left, and DefaultTarget throws
			// InvalidOperationException instead of returning null.
			Assert.Throws<InvalidOperationException>(() => PC.DefaultTarget);
			Assert.Empty(PC.Targets);
		}
	}

	[Fact]
	public void HostsFileResolvesListedAddressesOnly()
	{
		using (TestGame Game = new TestGame(Manifest, "alpha"))
		{
			Game.LoadPC();

			// An address listed in the hosts file gives the first name on its line; an address not
			// listed comes back unchanged.
			Assert.Equal("devkit-host", PlatformTarget.ResolveIPFromHostFile("127.0.0.2"));
			Assert.Equal("127.0.0.3", PlatformTarget.ResolveIPFromHostFile("127.0.0.3"));
		}
	}
}
