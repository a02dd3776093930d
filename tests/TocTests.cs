/*
 * Builds TOCs for the PC platform from the files FooGame lays out and checks each line, CRC
 * merging, DVD start sectors, manifests with parts left out and syncing to a folder. The manifest
 * ties the Sync tag set to the Content groups and knows two games, two languages and two
 * platforms, which the %NOT...% filters turn into names to leave out. GenerateTOC writes
 * FooGame\PCTOC.txt, which TocLines reads back.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ConsoleInterface;
using Xunit;

[Collection("DLLInterface")]
public class TocTests
{
	/// <summary>
	/// Only Content groups belong to Sync, so log.txt stays out, and the PS3 group is for another
	/// platform. In the recursive set %EXT% comes from GenericVars, *_%NOTLANGUAGE%.upk drops
	/// b_DEU.upk, Temp* drops Temp.upk but not MapTemp.upk, and %NOTGAME% as a folder filter drops
	/// the BarGame folder; the second set names a.upk again.
	/// </summary>
	const string Manifest = @"<SharedSettings>
  <TagSets>
    <TagSet Name=""Sync""><Tags><Tag Name=""Content"" /></Tags></TagSet>
  </TagSets>
  <KnownGames><Tag Name=""Foo"" /><Tag Name=""Bar"" /></KnownGames>
  <KnownLanguages><Tag Name=""INT"" /><Tag Name=""DEU"" /></KnownLanguages>
  <KnownPlatforms><Tag Name=""PC"" /><Tag Name=""PS3"" /></KnownPlatforms>
  <FileGroups>
    <FileGroup Tag=""Content"">
      <Files>
        <FileSet Path=""%GAME%\Cooked%PLATFORM%\*.%EXT%"" bIsRecursive=""true"">
          <FileFilters>
            <FileFilter Name=""*_%NOTLANGUAGE%.upk"" />
            <FileFilter Name=""Temp*"" />
            <FileFilter Name=""%NOTGAME%"" bIsForFilename=""false"" bIsForDirectory=""true"" />
          </FileFilters>
        </FileSet>
        <FileSet Path=""%GAME%\CookedPC\a.upk"" />
      </Files>
    </FileGroup>
    <FileGroup Tag=""Logs""><Files><FileSet Path=""%GAME%\Logs\*.*"" /></Files></FileGroup>
    <FileGroup Tag=""Content"" Platform=""PS3""><Files><FileSet Path=""%GAME%\CookedPS3\*.*"" /></Files></FileGroup>
  </FileGroups>
</SharedSettings>";

	static string MD5Of(string Text)
	{
		using (MD5 Hash = MD5.Create())
		{
			// The TOC's CRC column is expected as the lower-case hex MD5 of the file's content.
			return string.Concat(Hash.ComputeHash(Encoding.UTF8.GetBytes(Text)).Select(Byte => Byte.ToString("x2")));
		}
	}

	static TestGame FooGame(string Manifest)
	{
		TestGame Game = new TestGame(Manifest);
		Game.Write(@"FooGame\CookedPC\a.upk", "aaaa");
		Game.Write(@"FooGame\CookedPC\b_INT.upk", "bbb");
		Game.Write(@"FooGame\CookedPC\b_DEU.upk", "ddd");
		Game.Write(@"FooGame\CookedPC\Maps\m.upk", "m");
		Game.Write(@"FooGame\CookedPC\Temp.upk", "t");
		Game.Write(@"FooGame\CookedPC\Maps\MapTemp.upk", "mt");
		Game.Write(@"FooGame\CookedPC\BarGame\c.upk", "c");
		Game.Write(@"FooGame\Logs\log.txt", "log");
		Game.Write(@"FooGame\CookedPS3\e.upk", "e");
		return Game;
	}

	static TOCSettings Settings(TestGame Game)
	{
		TOCSettings BuildSettings = Game.Settings();
		BuildSettings.GenericVars["Ext"] = "upk";
		return BuildSettings;
	}

	static string[] TocLines(TestGame Game)
	{
		return File.ReadAllLines(Game.PathOf(@"FooGame\PCTOC.txt"));
	}

	[Fact]
	public void TocListsTheTaggedFilesOfThisPlatformWithSizesAndCRCs()
	{
		using (TestGame Game = FooGame(Manifest))
		{
			Game.LoadPC().GenerateTOC("Sync", Settings(Game), "INT");

			string[] Lines = TocLines(Game);
			// Each line holds the size, a 0, the start sector, the path from Binaries and the MD5:
			// m.upk is 1 byte and a.upk 4. The file lines are sorted before comparing, since their
			// order isn't asserted.
			Assert.Equal(new[]
			{
				@"1 0 0 ..\FooGame\CookedPC\Maps\m.upk " + MD5Of("m"),
				@"2 0 0 ..\FooGame\CookedPC\Maps\MapTemp.upk " + MD5Of("mt"),
				@"3 0 0 ..\FooGame\CookedPC\b_INT.upk " + MD5Of("bbb"),
				@"4 0 0 ..\FooGame\CookedPC\a.upk " + MD5Of("aaaa"),
			}, Lines.Take(Lines.Length - 1).OrderBy(Line => Line, StringComparer.Ordinal));
			// The TOC lists itself last, with size, sector and CRC all 0.
			Assert.Equal(@"0 0 0 ..\FooGame\PCTOC.txt 0", Lines.Last());
			// The a.upk file, matched by both file sets, gets an orange message.
			Assert.Contains(Game.Messages, Message => Message.StartsWith("Orange: ") && Message.Contains("a.upk"));
		}
	}

	[Fact]
	public void MergeKeepsTheCRCsOfUnchangedFiles()
	{
		using (TestGame Game = FooGame(Manifest))
		{
			Platform PC = Game.LoadPC();
			PC.GenerateTOC("Sync", Settings(Game), "INT");
			// The old TOC gets a.upk's CRC replaced by kept and b_INT's by stale, under an extra
			// first line, and is dated a minute ahead so it is newer than the files.
			string[] OldLines = TocLines(Game).Select(Line => Line.Replace(MD5Of("aaaa"), "kept").Replace(MD5Of("bbb"), "stale")).ToArray();
			File.WriteAllLines(Game.PathOf(@"FooGame\PCTOC.txt"), new[] { "1 2 3" }.Concat(OldLines));
			File.SetLastWriteTimeUtc(Game.PathOf(@"FooGame\PCTOC.txt"), DateTime.UtcNow.AddMinutes(1));
			// b_INT.upk grows from 3 to 4 bytes, so its size no longer matches and its CRC is
			// computed anew, while a.upk's kept value is carried over.
			Game.Write(@"FooGame\CookedPC\b_INT.upk", "bbbb");

			TOCSettings BuildSettings = Settings(Game);
			BuildSettings.MergeExistingCRC = true;
			PC.GenerateTOC("Sync", BuildSettings, "INT");

			string[] Lines = TocLines(Game);
			Assert.Contains(@"4 0 0 ..\FooGame\CookedPC\a.upk kept", Lines);
			Assert.Contains(@"4 0 0 ..\FooGame\CookedPC\b_INT.upk " + MD5Of("bbbb"), Lines);
		}
	}

	[Fact]
	public void DVDLayoutGivesStartSectors()
	{
		using (TestGame Game = FooGame(Manifest))
		{
			// The layout path uses forward slashes; TocFindStartSector swaps them for backslashes
			// and matches on the end of the full path.
			Game.Write(@"Binaries\Layout.xml", @"<Layout><File Path=""FooGame/CookedPC/a.upk"" Sector=""17"" /></Layout>");
			TOCSettings BuildSettings = Settings(Game);
			BuildSettings.HasDVDLayout = true;
			// The relative path resolves against the working folder, which TestGame set to
			// Binaries.
			BuildSettings.GameOptions.XGDFileRelativePath = "Layout.xml";
			Game.LoadPC().GenerateTOC("Sync", BuildSettings, "INT");

			string[] Lines = TocLines(Game);
			// Only a.upk gets sector 17; b_INT.upk, which the layout doesn't list, gets 0.
			Assert.Contains(@"4 0 17 ..\FooGame\CookedPC\a.upk " + MD5Of("aaaa"), Lines);
			Assert.Contains(@"3 0 0 ..\FooGame\CookedPC\b_INT.upk " + MD5Of("bbb"), Lines);
		}
	}

	[Fact]
	public void AManifestWithoutKnownGamesOrNoManifestStillBuilds()
	{
		using (TestGame Game = FooGame(Manifest.Replace(@"<KnownGames><Tag Name=""Foo"" /><Tag Name=""Bar"" /></KnownGames>", "")))
		{
			Game.LoadPC().GenerateTOC("Sync", Settings(Game), "INT");

			// With no games known, nothing is left out as another game's
			Assert.Contains(@"1 0 0 ..\FooGame\CookedPC\BarGame\c.upk " + MD5Of("c"), TocLines(Game));
		}
		using (TestGame Game = FooGame(null))
		{
			// With no CookerSync.xml the load returns false, yet PC still loads, and GenerateTOC
			// with no tag set writes a TOC holding only itself.
			Assert.False(DLLInterface.LoadCookerSyncManifest());
			Game.LoadPC().GenerateTOC(null, Settings(Game), "INT");

			Assert.Equal(new[] { @"0 0 0 ..\FooGame\PCTOC.txt 0" }, TocLines(Game));
		}
	}

	[Fact]
	public void FolderSyncCopiesOnceAndNoSyncCopiesNothing()
	{
		using (TestGame Game = FooGame(Manifest))
		{
			Platform PC = Game.LoadPC();
			TOCSettings BuildSettings = Settings(Game);

			// TargetBaseDirectory is Base, so files land under Dest\Base; b_DEU.upk, a language
			// not built, isn't copied.
			Assert.True(PC.TargetSync(BuildSettings, "Sync"));
			Assert.Equal("aaaa", File.ReadAllText(Game.PathOf(@"Dest\Base\FooGame\CookedPC\a.upk")));
			Assert.Equal("m", File.ReadAllText(Game.PathOf(@"Dest\Base\FooGame\CookedPC\Maps\m.upk")));
			Assert.Equal(File.ReadAllText(Game.PathOf(@"FooGame\PCTOC.txt")), File.ReadAllText(Game.PathOf(@"Dest\Base\FooGame\PCTOC.txt")));
			Assert.False(File.Exists(Game.PathOf(@"Dest\Base\FooGame\CookedPC\b_DEU.upk")));

			// Only the TOC, written anew, is copied again
			Game.Messages.Clear();
			Assert.True(PC.TargetSync(BuildSettings, "Sync"));
			// Each copy message ends with the path, so its part after the last backslash is the
			// file name.
			Assert.Equal(new[] { "PCTOC.txt" }, Game.Messages.Where(Message => Message.Contains("Copying")).Select(Message => Message.Trim().Split('\\').Last()));

			// With NoSync a fresh destination stays untouched and the sync only logs, in black,
			// what it would copy.
			BuildSettings.NoSync = true;
			BuildSettings.DestinationPaths[0] = Game.PathOf("Dest2");
			Assert.True(PC.TargetSync(BuildSettings, "Sync"));
			Assert.False(Directory.Exists(Game.PathOf("Dest2")));
			Assert.Contains(Game.Messages, Message => Message.StartsWith("Black: Would copy") && Message.Contains("a.upk"));
		}
	}
}
