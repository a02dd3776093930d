using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ConsoleInterface
{
	/// <summary>
	/// Represents a platform and the associated console support structure.
	/// </summary>
	public partial class Platform : IDisposable
	{
		#region Private constants
		/// <summary>
		/// Constant for the file extension that contains the uncompressed size of a compressed file.
		/// </summary>
		private const string MANIFEST_EXTENSION = ".uncompressed_size";
		#endregion

		#region Private member variables
		/// <summary>
		/// The console support function table for this platform.
		/// </summary>
		private unsafe FConsoleSupport* mConsoleSupport;

		/// <summary>
		/// The list of console targets associated with this platform.
		/// </summary>
		private Dictionary<String, PlatformTarget> mTargets;

		/// <summary>
		/// The arrays of important shared settings passed down to us from the caller
		/// </summary>
		private SharedSettings mSharedSettings;

		/// <summary>
		/// Enumerated type for the original platform type.
		/// </summary>
		private PlatformType mType;

		/// <summary>
		/// Integer that counts how many times enumeration has been called.  This is used to determine whether or
		/// not a target must be reenumerated.  
		/// </summary>
		private int mTargetEnumerationCount;
		#endregion

		#region Private static variables
		/// <summary>
		/// A list of valid expansion variables.
		/// </summary>
		private static String[] ValidExpansions =
		{
			"%GAME%",
			"%NOTGAME%",
			"%NOTROOTGAME%",
			"%LANGUAGE%",
			"%NOTLANGUAGE%",
			"%PLATFORM%",
			"%NOTPLATFORM%",
		};
		#endregion

		/// <summary>
		/// An IWin32Window implementation to wrap window handles
		/// </summary>
		private class HwndWrapper : System.Windows.Forms.IWin32Window
		{
			private IntPtr mHandle;

			public virtual IntPtr Handle
			{
				get
				{
					return mHandle;	// return our internal window handle
				}
			}

			public HwndWrapper(IntPtr hWnd)
			{
				mHandle = hWnd;
			}
		}

		#region Public object properties
		/// <summary>
		/// Gets the several different target variants associated with this platform.
		/// </summary>
		public PlatformTarget[] Targets
		{
			get
			{
				// Copy out the Platform target values into an array
				PlatformTarget[] Ret = new PlatformTarget[mTargets.Count];
				mTargets.Values.CopyTo( Ret, 0 ); // Copy the values into the array at index 0

				return Ret;
			}
		}

		/// <summary>
		/// Gets the name of this platform.
		/// </summary>
		public String Name
		{
			get
			{
				return mType.ToString();
			}
		}

		/// <summary>
		/// Gets the enumerated value of this platform.
		/// </summary>
		public PlatformType Type
		{
			get
			{
				return mType;
			}
		}

		/// <summary>
		/// Gets the 'primary' console target, the target that is generally used to represent the Platform.
		/// </summary>
		public unsafe PlatformTarget DefaultTarget
		{
			get
			{
				PlatformTarget Ret = null;

				if( mConsoleSupport == null )
				{
					throw new System.InvalidOperationException( "Invalid platform!" );
				}

				foreach( PlatformTarget T in mTargets.Values )
				{
					if( T.IsDefault )
					{
						Ret = T;
						break;
					}
				}

				return Ret;
			}
		}

		/// <summary>
		/// Gets the number of times enumeration has been (or is being) called.  If this equals zero, a target many not be
		/// valid.
		/// </summary>
		public int TargetEnumerationCount
		{
			get
			{
				return mTargetEnumerationCount;
			}
		}
		#endregion

		#region Private object properties
		/// <summary>
		/// Gets the underlying support structure allocated for this platform.
		/// </summary>
		internal unsafe FConsoleSupport* ConsoleSupport
		{
			get
			{
				if( mConsoleSupport == null )
				{
					throw new System.InvalidOperationException( "Invalid platform!" );
				}

				return mConsoleSupport;
			}
		}
		#endregion
		
		#region Constructor/Destructor
		/// <summary>
		/// Initializes a new instance of the Platform class.
		/// </summary>
		/// <param name="PlatType">The type of platform.</param>
		/// <param name="Support">The function table associated with this platform.</param>
		/// <param name="Shared">The shared settings passed down from the caller.</param>
		internal unsafe Platform( PlatformType PlatType, FConsoleSupport* Support, SharedSettings Shared )
		{
			mTargetEnumerationCount = 0;

			if( Support == null )
			{
				throw new System.ArgumentNullException( "Support" );
			}

			mSharedSettings = Shared;

			mType = PlatType;
			mConsoleSupport = Support;

			mTargets = new Dictionary<String, PlatformTarget>();
		}
		#endregion

		#region Platform Private Methods

		/// <summary>
		/// Given an file search pattern, splits out the direcotry path from the pattern and leaves or returns just the pattern.
		/// </summary>
		/// <param name="FullName"></param>
		/// <param name="Path"></param>
		/// <param name="Pattern"></param>
		private void GetPathAndPattern( String FullName, ref String Path, ref String Pattern )
		{
			char[] PathSeparators = new char[2] { '/', '\\' };

			// Find the last slash, as the filename comes afterwards.
			int LastSlashLocation = FullName.LastIndexOfAny( PathSeparators );

			// If no file was specified, treat the string as just a pattern.
			if( LastSlashLocation == -1 )
			{
				// A pattern with no slash leaves Path as the caller passed it; only Pattern is
				// assigned.
				Pattern = FullName;
			}
			else
			{
				// Copy the path, including the ending slash because Path.Combine will treat the the last block as a file if there's no ending 
				Path = FullName.Substring( 0, LastSlashLocation + 1 );

				// Now we get the final pattern.
				Pattern = FullName.Substring( LastSlashLocation + 1 );
			}
		}

		/// <summary>
		/// Builds a table of contents.
		/// </summary>
		/// <param name="TOCName">The name of the TOC.</param>
		/// <param name="BuildSettings">The settings to build the TOC with.</param>
		/// <param name="SyncTags"></param>
		/// <param name="Language"></param>
		/// <returns>The table of contents that it generates.</returns>
		private List<TOCInfo> TocBuild( String TOCName, TOCSettings BuildSettings, Tag[] SyncTags, String Language )
		{
			// Output
			{
				if( BuildSettings == null )
				{
					throw new System.ArgumentNullException( "BuildSettings" );
				}

				object[] Params = new object[]{ TOCName };
				BuildSettings.WriteLine( Color.Black, "Generating {0}...", Params );
			}

			// Start the TOC
			List<TOCInfo> Ret = new List<TOCInfo>();

			String TOCPlatform = mType.ToString();

			int StartTime = System.Environment.TickCount;

			// tagged skipping platforms
			List<String> NotPlatforms = new List<String>();
			foreach( Tag Pla in mSharedSettings.KnownPlatforms )
			{
				// For Xbox360, "Xenon" is left out as well, so files tagged with either name are
				// never filtered away on that platform.
				if( !Pla.Name.Equals( TOCPlatform, StringComparison.OrdinalIgnoreCase ) &&
					(mType != PlatformType.Xbox360 || !Pla.Name.Equals( "Xenon", StringComparison.OrdinalIgnoreCase )))
				{
					NotPlatforms.Add( Pla.Name );
					// Both the name and any alternate name are skipped, so a filter like
					// "%NOTPLATFORM%" expands once for each of them.
					if (Pla.Alt != null && Pla.Alt.Length > 0)
					{
						NotPlatforms.Add( Pla.Alt );
					}
				}
			}

			// Tagged skipping languages
			List<String> NotLanguages = new List<String>();
			foreach ( Tag La in mSharedSettings.KnownLanguages )
			{
				if ( String.Compare( La.Name, Language, StringComparison.OrdinalIgnoreCase ) != 0 )
				{
					NotLanguages.Add(La.Name);
				}
			}

			// tagged skipping games
			List<String> NotGames = new List<String>();
			foreach ( Tag Game in mSharedSettings.KnownGames )
			{
				// Games are matched as Name + "Game". Example: a known game "Foo" counts as the
				// current one when GameName is "FooGame"; every other game goes into NotGames
				// without the suffix.
				if ( String.Compare( Game.Name + "Game", BuildSettings.GameName, StringComparison.OrdinalIgnoreCase ) != 0 )
				{
					NotGames.Add(Game.Name);
				}
			}

			// Go through the file groups.
			if (mSharedSettings != null && mSharedSettings.FileGroups != null)
			{
				// Shared file groups are processed before game-specific ones, so the first entry
				// wins when a file is found twice and the later copy only draws a duplicate
				// warning.
				ProcessFileGroups(Ret, mSharedSettings.FileGroups, BuildSettings, SyncTags, NotPlatforms, NotLanguages, NotGames, Language);
			}
            if (BuildSettings.GameOptions != null && BuildSettings.GameOptions.FileGroups != null)
            {
                ProcessFileGroups(Ret, BuildSettings.GameOptions.FileGroups, BuildSettings, SyncTags, NotPlatforms, NotLanguages, NotGames, Language);
            }

			String GamePath = String.Format(@"{0}\", BuildSettings.GameName);
			String RootFolder = System.IO.Path.GetFullPath(@"..").Replace('/', '\\');
			String BDir = System.IO.Path.Combine(RootFolder, GamePath);

            // Add the TOC to the file, for good measure.
            try
            {
                // An empty TOCName skips the self entry; the TOC file itself is added last, with
                // both sync and TOC flags set, so it is copied along with the content.
                if (TOCName.Length > 0)
                {
                    String TocFullPath = System.IO.Path.Combine(BDir, TOCName);
                    TocAddFile(Ret, BuildSettings, new FileInfo(TocFullPath), RootFolder, true, true);
                }
            }
            catch (Exception E)
            {
                // Increase the robustness of the TOC generation system by
                // catching exceptions.  Emit them to the debugger so that
                // the exception isn't missed.
                String ExceptionStr = E.ToString();
                System.Diagnostics.Debug.WriteLine(ExceptionStr);
                Console.WriteLine(ExceptionStr);
            }

			// TickCount is in milliseconds and wraps about every 24.9 days; the subtraction still
			// gives the right interval unless the run itself exceeds that span.
			float ElapsedTime = (float)((System.Environment.TickCount - StartTime) / 1000.0);
			BuildSettings.WriteLine(Color.Black, "Generating {0} took {1} seconds.", new object[] { TOCName, ElapsedTime.ToString() });

			return Ret;
		}

		/// <summary>
		/// Adds a file to a TOC.
		/// </summary>
		/// <param name="TOC">The reference to a TOC to add the file to.</param>
		/// <param name="BuildSettings">The settings to generate the TOC under.</param>
		/// <param name="SrcFile">The source file to evaluate.</param>
		/// <param name="RootFolder">The root folder that is being added - used to calculate which folders to add.</param>
		/// <param name="bIsForSync"></param>
		/// <param name="bIsForTOC"></param>
		private void TocAddFile( List<TOCInfo> TOC, TOCSettings BuildSettings, FileInfo SrcFile, String RootFolder, bool bIsForSync, bool bIsForTOC )
		{
			if( RootFolder == null )
			{
				throw new System.ArgumentNullException( "RootFolder" );
			}

			// Get the project relative characters. The \ is REQUIRED.
			String PCPath = SrcFile.FullName.Replace('/', '\\');
			// Removing RootFolder makes the path relative and "..", prefixed, gives the console
			// form. Example: root "C:\Dev" and file "C:\Dev\FooGame\a.upk" give
			// "..\FooGame\a.upk". Replace removes every occurrence, not only the prefix.
			String ConsolePath = @".." + PCPath.Replace(RootFolder, @"");

			// Duplicate check!
			foreach( TOCInfo DupCheck in TOC )
			{
				// The duplicate check is a linear, case-insensitive scan, so building a TOC of n
				// files costs O(n^2) comparisons.
				if(string.Compare( DupCheck.FileName, ConsolePath, true) == 0 )
				{
					BuildSettings.WriteLine(Color.Orange, "WARNING: Attempted to add duplicate file to TOC '" + ConsolePath + "'");
					return;
				}
			}

			int UncompressedSize = 0;
			String ManifestName = PCPath + MANIFEST_EXTENSION;
			// The sidecar file holds the uncompressed size on its first line; int.Parse throws on
			// an empty or non-numeric line, and that exception reaches the caller.
			if ( File.Exists(ManifestName) )
			{
				using ( StreamReader Sr = File.OpenText(ManifestName) )
				{
					String Txt = Sr.ReadLine();
					UncompressedSize = int.Parse(Txt);
					Sr.Close();
				}
			}

			int StartSector = TocFindStartSector(SrcFile.Directory.ToString(), SrcFile.Name, BuildSettings);

			// Add this file, and we're done. Technically this will add even missing files to the TOC as well (length 0 and default date).
			if( SrcFile.Exists )
			{
				DateTime WriteTime = SrcFile.LastWriteTimeUtc;
				// The size is cast to int, so files of 2 GB or more get a wrong size.
				TOC.Add(new TOCInfo(ConsolePath, "0", WriteTime, (int)SrcFile.Length, UncompressedSize, StartSector, bIsForSync, bIsForTOC));
			}
			else
			{
				DateTime WriteTime = DateTime.UtcNow;
				TOC.Add(new TOCInfo(ConsolePath, "0", WriteTime, 0, UncompressedSize, StartSector, bIsForSync, bIsForTOC));
			}
		}

		/// <summary>
		/// Given a directory and a file path, we add the appropriate lines to the TOC.
		/// </summary>
		/// <remarks>
		/// It is REQUIRED that SourceFolder use backslashes to seperate paths, as that is what the original one is using.
		/// </remarks>
		/// <param name="TOC">The reference to the TOC.</param>
		/// <param name="BuildSettings">The settings we're building with.</param>
		/// <param name="SourceFolder">The directory with no trailing slash.</param>
		/// <param name="SourcePattern">The pattern to grab with.</param>
		/// <param name="CurSet">The FileSet that we're including</param>
		/// <param name="Group">The group that this FileSet is in</param>
		/// <param name="NotPlatforms">The platforms to skip files from e.g. (Xbox360, PS3, PC)</param>
		/// <param name="NotLanguages">The languages to exclude e.g. (INT, NOR, ITA, DAN)</param>
		/// <param name="NotGames">The games we're excluding</param>
		/// <param name="Language"></param>
		private void TocIncludeFiles(List<TOCInfo> TOC, TOCSettings BuildSettings, String SourceFolder, String SourcePattern, FileSet CurSet, FileGroup Group, List<String> NotPlatforms, List<String> NotLanguages, List<String> NotGames, String Language)
		{
			// For Xbox360 a "%PLATFORM%" in the folder or the pattern is expanded twice, once as
			// "Xbox360" and once as "Xenon", and each variant is searched by recursion. The folder
			// is checked first, so a pattern token is handled in the recursive calls.
			if (mType == PlatformType.Xbox360)
			{
				// Do both Xbox360/Xenon
				if (SourceFolder.Contains("%PLATFORM%"))
				{
					TocIncludeFiles(TOC, BuildSettings, SourceFolder.Replace("%PLATFORM%", "Xbox360"), SourcePattern, CurSet, Group, NotPlatforms, NotLanguages, NotGames, Language);
					TocIncludeFiles(TOC, BuildSettings, SourceFolder.Replace("%PLATFORM%", "Xenon"), SourcePattern, CurSet, Group, NotPlatforms, NotLanguages, NotGames, Language);
					return;
				}

				if (SourcePattern.Contains("%PLATFORM%"))
				{
					TocIncludeFiles(TOC, BuildSettings, SourceFolder, SourcePattern.Replace("%PLATFORM%", "Xbox360"), CurSet, Group, NotPlatforms, NotLanguages, NotGames, Language);
					TocIncludeFiles(TOC, BuildSettings, SourceFolder, SourcePattern.Replace("%PLATFORM%", "Xenon"), CurSet, Group, NotPlatforms, NotLanguages, NotGames, Language);
					return;
				}
			}

			// "%CODERMODE%" becomes "_Coder" in coder mode and disappears otherwise. Example:
			// "Binaries%CODERMODE%" becomes "Binaries_Coder" or "Binaries".
			if (SourceFolder.Contains("%CODERMODE%"))
			{
				if (BuildSettings.CoderMode == true)
				{
					SourceFolder = SourceFolder.Replace("%CODERMODE%", "_Coder");
				}
				else
				{
					SourceFolder = SourceFolder.Replace("%CODERMODE%", "");
				}
			}

			String RootFolder = "";

			// Replace the %GAME%, %PLATFORM%, %LANGUAGE% and generic variables.
			FixString(ref SourceFolder, BuildSettings, Language);
			FixString(ref SourcePattern, BuildSettings, Language);

			// Combine all paths.
			if (BuildSettings.bInvertedCopy)
			{
				// When using InvertedCopy, tags are relative to the destination path, so prepend that before Path.Combine.

				RootFolder = System.IO.Path.Combine(BuildSettings.DestinationPaths[0], BuildSettings.TargetBaseDirectory);
				SourceFolder = System.IO.Path.Combine(RootFolder, SourceFolder);
			}
			else
			{
				// Relative to the parent of the working folder
				RootFolder = System.IO.Path.GetFullPath(@"..");
				SourceFolder = System.IO.Path.Combine(RootFolder, SourceFolder);
			}

			// Now, convert all slashes to PC format (backslash "\")... c# likes forward slashes which will return bad results below.
			RootFolder = RootFolder.Replace('/', '\\');
			SourceFolder = SourceFolder.Replace('/', '\\');

			try
			{
				// Open the directory to get the files that are in it.
				DirectoryInfo SourceDir = new DirectoryInfo(SourceFolder);
				// A folder that does not exist adds nothing and is not an error.
				if (!SourceDir.Exists)
				{
					return;
				}

				// Add all the files from the directory grab.
				SearchOption SearchType;
				if (CurSet.bIsRecursive == true)
				{
					SearchType = SearchOption.AllDirectories;
				}
				else
				{
					SearchType = SearchOption.TopDirectoryOnly;
				}

				FileInfo[] FilesToAdd = SourceDir.GetFiles( SourcePattern, SearchType );

				// Build out a list of skip filters.
				// Non directory filters
				List<String> SkipList = null;

				// directory filters
				List<String> SkipDirectoryList = null;

				if (CurSet.FileFilters != null)
				{
					foreach (FileFilter Filter in CurSet.FileFilters)
					{
						// Pass 0 builds the file-name skip list and pass 1 the directory skip
						// list. A filter marked for file names goes only into pass 0, one marked
						// for directories only into pass 1, and one with neither flag goes into
						// both.
						for (int Pass = 0; Pass < 2; ++Pass)
						{
							if ((Filter.bIsForFilename == true && Pass != 0) ||
								(Filter.bIsForDirectory == true && Pass != 1))
							{
								continue;
							}

							List<String> FilterList = null;

							// Grab the correct filter list
							if (Pass == 0)
							{
								if (SkipList == null)
								{
									SkipList = new List<String>();
								}
								FilterList = SkipList;
							}
							else
							{
								if (SkipDirectoryList == null)
								{
									SkipDirectoryList = new List<String>();
								}
								FilterList = SkipDirectoryList;
							}

							int ExpansionIndex = 0;

							// Check for which expansions are used
							bool bSawExpansion = false;

							// ExpansionIndex becomes -1 when two different tokens appear in one
							// filter. Such a filter is logged and dropped, not applied.
							for (int iExpansion = 0; iExpansion < ValidExpansions.Length; ++iExpansion)
							{
								if (Filter.Name.Contains(ValidExpansions[iExpansion]))
								{
									if (bSawExpansion == false)
									{
										ExpansionIndex = iExpansion;
										bSawExpansion = true;
									}
									else
									{
										ExpansionIndex = -1;
									}
								}
							}

							if (ExpansionIndex < 0)
							{
								String Msg = String.Format("Only one %var% is currently allowed in FileFilters in [{0}]", Filter.Name);
								System.Diagnostics.Debug.WriteLine(Msg);
								Console.WriteLine(Msg);
								continue;
							}

							if (bSawExpansion == false)
							{
								FilterList.Add(Filter.Name);
							}
							else
							{
								switch (ExpansionIndex)
								{
									case 0:
										{
											// Game filter
											String GameFilter = Filter.Name.Replace("%GAME%", "{0}");
											FilterList.Add(String.Format(GameFilter, BuildSettings.GameName));
										}
										break;

									case 1:
										{
											// Not game
											String GameFilter = Filter.Name.Replace("%NOTGAME%", "{0}Game");
											foreach (String TempGame in NotGames)
											{
												FilterList.Add(String.Format(GameFilter, TempGame));
											}
										}
										break;

									case 2:
										{
											// Not root game
											String GameFilter = Filter.Name.Replace("%NOTROOTGAME%", "{0}");
											foreach (String TempGame in NotGames)
											{
												FilterList.Add(String.Format(GameFilter, TempGame));
											}
										}
										break;

									case 3:
										{
											// Language
											String LanguageFilter = Filter.Name.Replace("%LANGUAGE%", "{0}");
											FilterList.Add(String.Format(LanguageFilter, Language));
										}
										break;

									case 4:
										{
											// Not Language
											String LanguageFilter = Filter.Name.Replace("%NOTLANGUAGE%", "{0}");
											foreach (String TempLanguage in NotLanguages)
											{
												FilterList.Add(String.Format(LanguageFilter, TempLanguage));
											}
										}
										break;

									case 5:
										{
											// Platform filter
											String PlatformFilter = Filter.Name.Replace("%PLATFORM%", "{0}");
											FilterList.Add(String.Format(PlatformFilter, mType.ToString()));
										}
										break;

									case 6:
										{
											// Not Platform
											String PlatformFilter = Filter.Name.Replace("%NOTPLATFORM%", "{0}");
											foreach (String TempPlatform in NotPlatforms)
											{
												FilterList.Add(String.Format(PlatformFilter, TempPlatform));
											}
										}
										break;
								}
							}
						}
					}
				}

				// A file is dropped if its name matches any file filter or any folder in its full
				// path matches a directory filter.
				foreach( FileInfo OneFile in FilesToAdd )
				{
					bool bIsSkipping = false;

					if (SkipList != null)
					{
						foreach( String Skip in SkipList )
						{
							if( FilterFileName( OneFile.Name, Skip ) )
							{
								bIsSkipping = true;
								break;
							}
						}
					}

					if (SkipDirectoryList != null)
					{
						foreach( String Skip in SkipDirectoryList )
						{
							if( FilterDirectory( OneFile.FullName, Skip ) )
							{
								bIsSkipping = true;
								break;
							}
						}
					}

					if( !bIsSkipping )
					{
						TocAddFile( TOC, BuildSettings, OneFile, RootFolder, Group.bIsForSync, Group.bIsForTOC );

						if( BuildSettings.VerboseOutput )
						{
							BuildSettings.WriteLine(Color.Green, "    Added:     " + OneFile.ToString());
						}

					}
					else if( BuildSettings.VerboseOutput )
					{
						BuildSettings.WriteLine(Color.Red, "    Filtered: " + OneFile.ToString());
					}
				}
			}
			catch( DirectoryNotFoundException )
			{
			}
		}

		/// <summary>
		/// Applies TagSets to the input paths and calculates the %MACRO% % values.
		/// </summary>
		/// <remarks>
		/// If the string contains the path, we'll catch the platform at least.
		/// </remarks>
		/// <param name="Str">The string to process.</param>
		/// <param name="BuildSettings">The build settings for processing.</param>
		private void FixString( ref String Str, TOCSettings BuildSettings, String Language )
		{
			if (Str != null)
			{
				// Go through and replace all the variables with a little help of a dictionary
				Str = Str.Replace( "%GAME%", BuildSettings.GameName );
				Str = Str.Replace( "%PLATFORM%", mType.ToString( ) );
				Str = Str.Replace( "%LANGUAGE%", Language );

				// Apply the generic TagSet's %MACRO%'s
				if (BuildSettings.GenericVars != null)
				{
					foreach (KeyValuePair<String, String> TheVar in BuildSettings.GenericVars)
					{
						String Var = String.Format("%{0}%", TheVar.Key.ToUpper());
						Str = Str.Replace(Var, TheVar.Value);
					}
				}
			}
		}

		/// <summary>
		/// Merges the previous table of contents with the current one, which helps speed up subsequent runs of the
		/// build tool when CRCs are generated.
		/// </summary>
		/// <param name="CurrentTOC">The current table of contents which is generated.</param>
		/// <param name="OldTOC">The old table of contents which was generated at some earlier time.</param>
		/// <param name="TocLastWriteTime"></param>
		private void TocMerge(List<TOCInfo> CurrentTOC, List<TOCInfo> OldTOC, DateTime TocLastWriteTime)
		{
			foreach(TOCInfo Proposed in CurrentTOC)
			{
				// Entries are matched by console path ignoring case; every entry is found with a
				// linear search, so the merge is O(n*m).
				TOCInfo Old = TocFindInfoFromConsoleName( OldTOC, Proposed.FileName );
				if( Old == null )
				{
					continue;
				}

				// If the file was written after the old TOC, its old CRC is out of date.
				if (DateTime.Compare(TocLastWriteTime, Proposed.LastWriteTime) < 0)
				{
					continue;
				}

				// If the size doesn't match, the file changed and the CRC is no longer valid
				if (Proposed.Size != Old.Size ||
					Proposed.CompressedSize != Old.CompressedSize)
				{
					continue;
				}

				// Otherwise the old CRC is still valid, so copy it.
				Proposed.CRC = Old.CRC;
			}
		}

		/// <summary>
		/// Reads the data from a text file loaded into a list of TOCInfos.
		/// </summary>
		/// <param name="TOCPath">The path to the table of contents.</param>
		/// <returns>A list of the table of contents data.</returns>
		private List<TOCInfo> TocRead(String TOCPath)
		{
			List<TOCInfo> Ret = new List<TOCInfo>();
			try
			{
				String[] Txt = File.ReadAllLines(TOCPath);

				// Go through each line of the file.
				foreach( String Line in Txt )
				{
					if( Line.Length == 0 )
					{
						continue;
					}

					// A line reads "size uncompressedSize startSector path [crc]", separated by
					// spaces, so paths containing spaces will not parse correctly.
					String[] Data = Line.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );

					if( Data.Length < 4 )
					{
						continue;
					}

					int Size = int.Parse( Data[ 0 ] );
					int UncompressedSize = int.Parse(Data[1]);
					int StartSector = int.Parse(Data[2]);
					String PlatName = Data[ 3 ];
					// A missing CRC field becomes "0", the value that marks a CRC as still needing
					// to be computed.
					String PlatCRC = (Data.Length > 4) ? Data[ 4 ] : @"0";

					// Do the console paths already have ../ to them?
					DateTime WriteTime = new DateTime();

					Ret.Add( new TOCInfo( PlatName, PlatCRC, WriteTime, Size, UncompressedSize, StartSector, true, true ) );
				}
			}
			catch (Exception)
			{
				// In this case ANY exception means that we can't open the file... so we'll just assume it's out of date!
				return new List<TOCInfo>();
			}

			return Ret;
		}

		/// <summary>
		/// Generates CRC values for each file in a table of contents.
		/// </summary>
		/// <param name="TOC">The reference to the table of contents to create.</param>
		/// <param name="TOCFilename">The TOC filename.</param>
		/// <param name="BuildSettings">The settings to build with.</param>
		private void TocGenerateCRC(List<TOCInfo> TOC, String TOCFilename, TOCSettings BuildSettings )
		{
			String SourcePath = null;
			FileInfo FileCur = null;
			String BinaryDirectory = null;

			// Set up
			BuildSettings.WriteLine(Color.Green, "[GENERATING CRC STARTED]");
			DateTime CRCStart = DateTime.UtcNow;

			foreach(TOCInfo TOCCur in TOC)
			{
				// Only files in the TOC that don't have a CRC yet.
				if( !TOCCur.bIsForTOC || !TOCCur.CRC.Equals( "0" ) )
				{
					continue;
				}

				// Pull out the filename.
				SourcePath = TOCCur.FileName;
				if( BuildSettings.bInvertedCopy )
				{
					// Substring(3) removes the leading "..\" from the console path before it is
					// combined with the binary folder. Without an inverted copy the "..\" path is
					// resolved against the current directory.
					BinaryDirectory = System.IO.Path.Combine( BuildSettings.DestinationPaths[0], BuildSettings.TargetBaseDirectory );
					SourcePath = System.IO.Path.Combine( BinaryDirectory, SourcePath.Substring( 3 ) );
				}
				
				FileCur = new FileInfo( SourcePath );

				// Ignore the TOC file name (generally that's not going to generate until AFTER this CRC has been built.
				if( FileCur.Name.Equals( TOCFilename ) )
				{
					TOCCur.CRC = "0";
				}
				else
				{
					BuildSettings.WriteLine(Color.Black, SourcePath);

					// Set the CRC for this current file
					if( FileCur.Exists )
					{
						TOCCur.CRC = CreateCRC( FileCur );
					}
					else
					{
						TOCCur.CRC = @"0";
					}

					// Write out the filename and CRC to the console.
					{
						object[] Params = new object[] { TOCCur.CRC };
						BuildSettings.WriteLine(Color.Black, "\t... {0}", Params);
					}
				}
			}

			// Write output time
			{
				DateTime CRCFinish = DateTime.UtcNow;

				TimeSpan ElapsedCRC = CRCFinish.Subtract(CRCStart);

				// Only minutes and seconds are printed, so runs of an hour or more lose their
				// hours. Example: 75 seconds prints "1:15".
				object[] Params = new object[] { ElapsedCRC.Minutes.ToString(), ElapsedCRC.Seconds.ToString( "D2" ) };
				BuildSettings.WriteLine(Color.Green, "Operation took {0}:{1}", Params);

				BuildSettings.WriteLine(Color.Green, "[GENERATING CRC FINISHED]");
			}
		}

		/// <summary>
		/// Writes a table of contents to a text file.
		/// </summary>
		/// <param name="TOC">The reference to the table of contents to write out.</param>
		/// <param name="TOCPath">The path to save the table of contents to.</param>
		private void TocWrite( List<TOCInfo> TOC, String TOCPath )
		{
			try
			{
				FileInfo CheckReadOnly = new FileInfo( TOCPath );
				if( CheckReadOnly.Exists )
				{
					// The read-only attribute is cleared first, because File.Delete fails on
					// read-only files.
					CheckReadOnly.Attributes = FileAttributes.Normal;
				}

				File.Delete( TOCPath );

				using( StreamWriter Writer = new StreamWriter( TOCPath, false ) )
				{
					foreach(TOCInfo TOCItem in TOC)
					{
						// Entries marked sync-only are copied but never written to the TOC file.
						if( !TOCItem.bIsForTOC )
						{
							continue;
						}

						if( TOCItem.CRC != null )
						{
							Writer.WriteLine( "{0} {1} {2} {3} {4}", TOCItem.Size, TOCItem.CompressedSize, TOCItem.StartSector, TOCItem.FileName, TOCItem.CRC );
						}
						else
						{
							Writer.WriteLine( "{0} {1} {2} {3} 0", TOCItem.Size, TOCItem.CompressedSize, TOCItem.StartSector, TOCItem.FileName );
						}
					}

					Writer.Close( );
				}
			}
			catch (Exception E)
			{
				// This is to increase robustness in the TOC generation system.
				// If something goes wrong (ie. no permission to write the TOC
				// or something like that, it will dump the exception message out to
				// the Visual Studio debugger as well as the console so it doesn't get
				// missed.
				String ExceptionStr = E.ToString();
				System.Console.WriteLine(ExceptionStr);
				System.Diagnostics.Debug.WriteLine(ExceptionStr);
			}
		}

		/// <summary>
		/// Searches a table of contents for the file with the given console path.
		/// </summary>
		/// <param name="TOC">The reference to the TOC to search through.</param>
		/// <param name="ConsoleName">The console path to find.</param>
		/// <returns>The TOCInfo which was found, or null if it was not found.</returns>
		private TOCInfo TocFindInfoFromConsoleName(List<TOCInfo> TOC, String ConsoleName)
		{
			foreach(TOCInfo Info in TOC )
			{
				if(Info.FileName.Equals(ConsoleName, StringComparison.OrdinalIgnoreCase))
				{
					return Info;
				}
			}

			// Not found.
			return null;
		}


		/// <summary>
		/// Initializes the given platform and checks it's integrity to a point where you can synchronize to it.
		/// </summary>
		/// <param name="BuildSettings">The settings to generate the TOC under.</param>
		/// <param name="TargetPaths">The list of target paths it will write out.</param>
		private bool PcInit(TOCSettings BuildSettings, List<String> TargetPaths)
		{
			String Path;
			DirectoryInfo DirInfo;

			bool Ret = false;


			TargetPaths.Clear( );

			foreach (String DestinationPath in BuildSettings.DestinationPaths)
			{
				Path = DestinationPath;
				DirInfo = new DirectoryInfo( Path );
				if( !DirInfo.Exists )
				{
					// Create the directory if needed.
					if (BuildSettings.NoSync)
					{
						object[] Params = new object[] { Path };
						BuildSettings.WriteLine(Color.Black, "Would create directory: '{0}'", Params);
						Ret = true;
					}
					else
					{
						object[] Params = new object[] { Path };
						BuildSettings.WriteLine(Color.Black, "Creating directory: '{0}'", Params);

						try
						{
							DirInfo.Create( );
						}
						catch ( Exception E )
						{
							BuildSettings.WriteLine(Color.Red, "Error: " + E.Message );
						}

						DirInfo.Refresh( );
					}
				}
				
				if( DirInfo.Exists || Ret == true )
				{
					// Dos paths must end with a \ in order to be saved to the TargetsToSync list.
					Path = DestinationPath;
					if( !Path.EndsWith( @"\" ) )
					{
						Path += @"\";
					}

					TargetPaths.Add( Path );
				}
			}

			if (TargetPaths.Count > 0)
			{
				return true;
			}

			BuildSettings.WriteLine(Color.Red, "Error: Failed to find any valid target paths.");
			return false;
		}

		/// <summary>
		/// Performs a table of contents synchronization with a console.
		/// </summary>
		/// <param name="TOCList">An array of table of contents to sync.</param>
		/// <param name="BuildSettings">The settings to build the TOC with.</param>
		/// <returns>True if sync is successful.</returns>
		private bool PcSync(List<List<TOCInfo>> TOCList, TOCSettings BuildSettings )
		{
			List<String> CRCMismatchedFiles = new List<String>( );

			List<String> TargetPaths = new List<String>( );

			if (PcInit(BuildSettings, TargetPaths) == false)
			{
				return false;
			}

			BuildSettings.WriteLine(Color.Green, "[SYNCING WITH FOLDERS STARTED]");
			DateTime Start = DateTime.UtcNow;

			// The same target file can come up in several language TOCs or target paths; each is
			// copied only once across the whole sync.
			Dictionary<String, String> UsedPaths = new Dictionary<string, string>();

			foreach (String TargetPath in TargetPaths)
			{
				foreach(List<TOCInfo> TOC in TOCList)
				{
					foreach(TOCInfo CurInfo in TOC)
					{
						String FilePath = CurInfo.FileName;
						if (FilePath.StartsWith(@"..\"))
						{
							FilePath = FilePath.Substring(3);
						}

						String Path = System.IO.Path.Combine( TargetPath, System.IO.Path.Combine( BuildSettings.TargetBaseDirectory, FilePath ) );

						if (UsedPaths.ContainsKey( Path ) == true)
						{
							continue;
						}

						UsedPaths[Path] = Path;

						// With an inverted copy the roles swap: the target folder is the source,
						// and the console path, resolved from the current directory, is the
						// destination.
						if( BuildSettings.bInvertedCopy )
						{
							if( !PcCopyFile(BuildSettings, CRCMismatchedFiles, Path, CurInfo.FileName, CurInfo.CRC) )
							{
								// A failed copy ends the whole sync at once. CRC mismatches are
								// collected instead and reported at the end.
								return false;
							}
						}
						else if( !PcCopyFile(BuildSettings, CRCMismatchedFiles, CurInfo.FileName, Path, CurInfo.CRC) )
						{
							return false;
						}

					}
				}
			}

			if( CRCMismatchedFiles.Count > 0 )
			{
				BuildSettings.WriteLine(Color.Red, "[CRC MISMATCHED FILES]");
				foreach( String Text in CRCMismatchedFiles )
				{
					BuildSettings.WriteLine(Color.Red, Text);
				}
			}

			// Write output time
			{
				DateTime Finish = DateTime.UtcNow;
				TimeSpan Elapsed = Finish.Subtract(Start);

				object[] Params = new object[] { Elapsed.Minutes.ToString(), Elapsed.Seconds.ToString( "D2" ) };
				BuildSettings.WriteLine(Color.Green, "Operation took {0}:{1}", Params);

				BuildSettings.WriteLine(Color.Green, "[SYNCING WITH FOLDERS FINISHED]");
			}

			// The sync succeeds only when no file had a CRC mismatch or was missing at
			// verification.
			return CRCMismatchedFiles.Count == 0;
		}

		/// <summary>
		/// This function determines if the files should be synchronized by comparing the information in the TOC table with the one that is calculated.
		/// </summary>
		/// <param name="BuildSettings">The settings to build the TOC with.</param>
		/// <param name="SrcFile">The source file that is the information.</param>
		/// <param name="DstFile">The destination file to compare against.</param>
		/// <returns>TRUE if the files should be synchronized.</returns>
		private bool PcRequireCopy(TOCSettings BuildSettings, FileInfo SrcFile, FileInfo DstFile )
		{
			bool Ret = false;

			// if the original doesn't exist, don't copy it.
			if (!SrcFile.Exists)
			{
				if (BuildSettings.VerboseOutput)
				{
					String OutputStr = "Source file: '" + SrcFile.ToString() + "' does not exist (do not copy)";
					BuildSettings.WriteLine(Color.Green, OutputStr);
				}
				Ret = false;
			}
			// if force copy is enabled, return true right away if the source file exists.
			else if (BuildSettings.Force)
			{
				if ( BuildSettings.VerboseOutput )
				{
					String OutputStr = "'" + DstFile.ToString() + "' force copying (copy)";
					BuildSettings.WriteLine(Color.Green, OutputStr);
				}
				Ret = true;
			}
			// If it doesn't exist on the destination, definitely copy it to the destination.
			else if (!DstFile.Exists)
			{
				if ( BuildSettings.VerboseOutput )
				{
					String OutputStr = "Dest file: '" + DstFile.ToString() + " does not exist (copy)";
					BuildSettings.WriteLine(Color.Green, OutputStr);
				}
				Ret = true;
			}
			// if they're different sizes, copy it.
			else if (DstFile.Length != SrcFile.Length)
			{
				if ( BuildSettings.VerboseOutput )
				{
					String OutputStr = "'" + DstFile.ToString() + "' is a different size (copy)";
					BuildSettings.WriteLine(Color.Green, OutputStr);
				}
				Ret = true;
			}
			// if the timestamps are different, copy it.
			else
			{
				DateTime TimeStamp = SrcFile.LastWriteTimeUtc;

				// if the dat is older, replace it.
				if ( DateTime.Compare( DstFile.LastWriteTimeUtc, TimeStamp ) < 0 )
				{
					if ( BuildSettings.VerboseOutput )
					{
						String OutputStr = "'" + DstFile.ToString() + "' is older (copy)";
						BuildSettings.WriteLine(Color.Green, OutputStr);
					}
					Ret = true;
				}

				// Yeah, this is a bit redundant, but we want to leave this in, so that we can see that it has passed all the tests.
				else
				{
					if ( BuildSettings.VerboseOutput )
					{
						String OutputStr = "'" + DstFile.ToString() + "' == '" + SrcFile.ToString() + "' (do not copy)";
						BuildSettings.WriteLine(Color.Green, OutputStr);
					}
					Ret = false;
				}
			}

			return Ret;
		}

		/// <summary>
		/// Copies a file.
		/// </summary>
		/// <param name="BuildSettings">The settings to build the TOC with.</param>
		/// <param name="CRCMismatchedFiles">A list of files that mismatched their CRCs.</param>
		/// <param name="SourcePath">The source file to copy.</param>
		/// <param name="DestPath">The destination path to copy to.</param>
		/// <param name="SrcCRC">The CRC of the source file.</param>
		/// <returns>If the copy was successful.</returns>
		private bool PcCopyFile(TOCSettings BuildSettings, List<String> CRCMismatchedFiles, String SourcePath, String DestPath, String SrcCRC )
		{
			int Retries = 0;
			FileInfo SourceFile = new FileInfo( SourcePath );
			FileInfo DestFile   = new FileInfo( DestPath );

			bool Ret = true;
			bool Copied = false;
			Exception LastError = null;
			const int MaxRetries = 10;
			String ErrorCause = null;

			// Determine if we need to copy the file.
			if( !PcRequireCopy( BuildSettings, SourceFile, DestFile ) )
			{
				return Ret;
			}

			// Copy the file to the file system. If there are issues, retry a few times before giving up.
			if ( !BuildSettings.NoSync )
			{
				// Report the copy
				{
					object[] Params = new object[] { SourcePath, DestPath };
					BuildSettings.WriteLine(Color.Black, "Copying {0} to {1}", Params);
				}

				Retries = 0;

				// Up to 10 attempts, with 60 seconds between them, so a file that fails every time
				// takes about 10 minutes before it is given up.
				while( Copied == false && Retries < MaxRetries )
				{
					try
					{
						// Make surethe directory exists.
						if (!DestFile.Directory.Exists)
						{
							DestFile.Directory.Create( );
							DestFile.Directory.Refresh( );
						}

						// Set the file to normal before trying to overwrite it.
						if (DestFile.Exists)
						{
							// The read-only attribute is cleared, because CopyTo with overwrite
							// fails on a read-only destination.
							DestFile.Attributes = FileAttributes.Normal;
							DestFile.Refresh();
						}

						// Do the copy.
						SourceFile.CopyTo( DestPath, true );

						// CopyTo was successful, we're done here.
						Copied = true;
						Ret = true;
					}
					catch (Exception E)
					{
						LastError = E;

						// Return that we failed here, go back and retry the file.
						Ret = false;
						++Retries;

						// Figure out if we have a message.
						ErrorCause = "Unspecified";

						try
						{
							if( LastError.Message != null )
							{
								ErrorCause = LastError.Message;
							}
						}
						catch ( Exception )
						{
						}

						{
							object[] Params = new object[] { ErrorCause };
							BuildSettings.WriteLine(Color.Orange, "=> NETWORK WRITE ERROR: {0}", Params);
						}
						// Sleep 60 seconds (network hiccup retry fix)
						System.Threading.Thread.Sleep(60000);
					}
				}

				// If the copy failed, report it to the user.
				if ( Copied == false )
				{
					object[] Params = new object[] { SourceFile.Name, Retries };
					BuildSettings.WriteLine(Color.Red, "==> NETWORK WRITE ERROR: Failed to copy '{0}' after {1} retries 60 seconds apart.", Params);
				}

				// Sleep after each copy (network hiccup fix)
				System.Threading.Thread.Sleep(BuildSettings.SleepDelay);
			}
			else if( !BuildSettings.VerifyCopy )
			{
				object[] Params = new object[]{ SourcePath, DestPath };
				BuildSettings.WriteLine(Color.Black, "Would copy {0} to {1}", Params);
			}
			else
			{
				object[] Params = new object[] { DestPath };
				BuildSettings.WriteLine(Color.Black, "Verifying {0}", Params);
			}

			// Verification runs in NoSync mode as well; there it checks the existing destination
			// without copying.
			if( BuildSettings.VerifyCopy && Ret == true )
			{
				// Verify that the file copied correctly by calculating the params to the file again.
				{
					String DestCRC = null;

					// refresh before opening the file to verify, since it's been externally modified
					DestFile.Refresh();

					// If we couldn't open the file, don't retry, give it a few tries before giving up.
					bool Done = false;
					Retries = 0;

					// A missing file is checked up to 10 times, 60 seconds apart.
					while( Done == false && Retries < MaxRetries )
					{
						if( DestFile.Exists )
						{
							// A source CRC of "0" means no hash was computed, so the destination
							// is reported but not compared.
							if( !SrcCRC.Equals( @"0" ) )
							{
								DestCRC = CreateCRC( DestFile );

								if( !SrcCRC.Equals( DestCRC ) )
								{
									BuildSettings.WriteLine(Color.Red, "==> ERROR: CRC Mismatch");
									
									CRCMismatchedFiles.Add( "Error: CRC Mismatch for '" + DestPath + "'" );
								}
							}
							else
							{
								object[] Params = new object[] { DestPath };
								BuildSettings.WriteLine(Color.Red, "Note: No CRC available for '{0}'", Params);
							}

							Done = true;
						}
						else
						{
							++Retries;

							if ( BuildSettings.NoSync )
							{
								BuildSettings.WriteLine(Color.Orange, "=> NETWORK READ ERROR\r\n");
							}
							System.Threading.Thread.Sleep(60000);
							DestFile.Refresh();
						}
					}

					if (!Done)
					{
						CRCMismatchedFiles.Add(String.Format("Error: Missing file '{0}'", DestPath));

						// Report the failure.
						{
							object[] Params = new object[] { DestFile.Name, Retries };
							BuildSettings.WriteLine(Color.Red, "==> NETWORK READ ERROR: Failed to read '{0}' after {1} retries 60 seconds apart.", Params);
						}

					}

					// Sleep after each copy/verify
					System.Threading.Thread.Sleep(BuildSettings.SleepDelay);
				}
			}

			return Ret;
		}

		/// <summary>
		/// Creates a CRC string from a file.
		/// </summary>
		/// <param name="SrcFile"></param>
		/// <returns></returns>
		private String CreateCRC(FileInfo SrcFile)
		{
			MD5CryptoServiceProvider Provider = null;
			FileStream DatFileStream = null;
			byte[] Buffer = null;
			StringBuilder DatCRC = null;

			Provider = new MD5CryptoServiceProvider( );

			// FileShare.Read lets other processes read the file while it is being hashed, but not
			// write to it.
			using( DatFileStream = SrcFile.Open( FileMode.Open, FileAccess.Read, FileShare.Read ) )
			{
				Buffer = Provider.ComputeHash( DatFileStream );

				DatFileStream.Close( );
			}

			// MD5 gives 16 bytes, which become 32 lowercase hex characters.
			DatCRC = new StringBuilder( Buffer.Length * 2 );

			// Convert the bytes into hex format
			for(int i = 0;i < Buffer.Length;++i)
			{
				byte b = Buffer[i];

				DatCRC.Append( b.ToString( "x2" ) );
			}

			// hexbinary
			return DatCRC.ToString( );
		}

		/// <summary>
		/// Returns if the given filename matches the given wildcard expression
		/// </summary>
		/// <param name="FileName">The filename to match.</param>
		/// <param name="Filter">The filter to test with.</param>
		/// <returns></returns>
		private bool FilterFileName( String FileName, String Filter )
		{
			// This char array has only one element, and it's the delimiter.
			char[] Delimiter = null;

			// The split array for the splitting on the asterisk.
			String[] Parts = null;

			// Indexes to loop with
			int CurrentChar = 0;
			int CurrentPartIndex = 0;

			// No wildcards? Compare the whole filename.
			if (Filter.Contains("*") == false)
			{
                // return equals or not
                return FileName.Equals(Filter, StringComparison.OrdinalIgnoreCase);
			}

			// Set up the delimiter
			Delimiter = new char[1] { '*' };

			// Okay, split up the string based on the asterisks.
			Parts = Filter.Split( Delimiter, StringSplitOptions.None );

			bool StartsWithStar = ( Parts[ 0 ].Length == 0 );
			bool EndsWithStar = ( Parts[ Parts.Length - 1 ].Length == 0 );

			// How long the file name is.
			int FileNameLength = FileName.Length;

			int CheckLength = EndsWithStar ? Parts.Length - 1 : Parts.Length;
            CurrentPartIndex = (StartsWithStar == true) ? 1 : 0;

			// Loop through both strings, testing them all
			for (CurrentChar = 0; CurrentChar < FileNameLength && CurrentPartIndex < CheckLength; ++CurrentChar)
			{
				// If we match, skip onto the next character. A part before the first asterisk matches
				// only at the start of the name, and a part after the last one only at its end.
				if ((CurrentPartIndex > 0 || CurrentChar == 0) &&
					(EndsWithStar || CurrentPartIndex < CheckLength - 1 || CurrentChar == FileNameLength - Parts[CurrentPartIndex].Length) &&
					Char.ToLowerInvariant(FileName[CurrentChar]) == Char.ToLowerInvariant(Parts[CurrentPartIndex][0]) &&
					FileName.IndexOf(Parts[CurrentPartIndex], CurrentChar, StringComparison.OrdinalIgnoreCase) == CurrentChar)
				{
					CurrentChar += Parts[CurrentPartIndex].Length - 1;

					// Next index.
					++CurrentPartIndex;
				}
			}

			// If we ran out, make sure we did BEFORE too, and that we read until the end...
			// CurrentPartIndex is just past the check length because no checks happen when we're at the same index... so 1 past
			if ((CurrentPartIndex == CheckLength) &&
				(EndsWithStar || CurrentChar == FileNameLength))
			{
				return true;
			}

			// If we ran out of string then return false. If we ran all out of checks, return false.
			return false;
		}

		private bool FilterDirectory(String FullPath, String Filter)
		{
			String[] DelimitedString = FullPath.Split(new char[] { '/', '\\' }, StringSplitOptions.None);
			// The last path segment, the file name, is left out, so only folder names are tested
			// against the filter.
			for (int Offset = 0; Offset < DelimitedString.Length - 1; ++Offset)
			{
				if (FilterFileName(DelimitedString[Offset], Filter) == true)
				{
					return true;
				}
			}

			return false;
		}

		#endregion // private void PC platform

		#region IDisposable Members

		/// <summary>
		/// This method should cleanup allocated references when your object was constructed.
		/// </summary>
		private void DisposeManaged()
		{
			Teardown();
	
			// Tell the GC that the Finalize process no longer needs to be run for this object
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Object Method Overrides

		/// <summary>
		/// Returns object as a string
		/// </summary>
		/// <returns></returns>
		public override String ToString()
		{
			return mType.ToString();
		}

		#endregion


		#region Public Methods
		/// <summary>
		/// Generates a table of contents for this platform.
		/// </summary>
		/// <param name="TagSetName">The TagSetName to use, null to choose none.</param>
		/// <param name="BuildSettings">The settings to generate the TOC under.</param>
		/// <param name="Language">The language code to use with the filename, any language filling is the caller's job</param>
		/// <returns>The list of items to generate for the table of contents.</returns>
		public List<TOCInfo> GenerateTOC( String TagSetName, TOCSettings BuildSettings, String Language )
		{
			String TOCName = null;
			List<TOCInfo> TOC = null;
			String TOCPath = null;
			Tag[] SyncTags = null;
            FileInfo TOCFileInfo = null;

			TagSet[] TagSets = null;


			// Validate the arguments.
			if( BuildSettings == null )
			{
				throw new System.ArgumentNullException( "BuildSettings" );
			}

			if( Language == null )
			{
				throw new System.ArgumentNullException( "Language" );
			}

			// We need to ensure that the language list has at least one member otherwise we dont know what language to sync to.
			if( BuildSettings.Languages == null || BuildSettings.Languages.Length == 0 )
			{
				// An empty language list is set to "INT" on the settings object itself, so the
				// caller sees the change.
				BuildSettings.Languages = new String[1] { "INT" };
			}

			// Languages must be 3 characters.
			if( Language.Length != 3 )
			{
				throw new System.ArgumentException( "Languages must be 3 characters long i.e. \"INT\".", "Language" );
			}

			// Languages are always uppercase.
			Language = Language.ToUpper( );

			// Create the TOCName %PLATFORM%TOC.txt
			if (Language.Equals("INT"))
			{
				if (!BuildSettings.CoderMode)
				{
					TOCName = String.Format("{0}TOC.txt", mType.ToString());
				}
				else
				{
					TOCName = String.Format("{0}TOC_CC.txt", mType.ToString());
				}
			}
			else
			{
				if (!BuildSettings.CoderMode)
				{
					TOCName = String.Format("{0}TOC_{1}.txt", mType.ToString(), Language);
				}
				else
				{
					TOCName = String.Format("{0}TOC_CC_{1}.txt", mType.ToString(), Language);
				}
			}

			// Path of the old TOC file.
			TOCPath = Path.Combine(Directory.GetCurrentDirectory(), String.Format(@"..\{0}\{1}", BuildSettings.GameName, TOCName));

			// Replay detail
			{
				object[] Params = new object[] { TOCPath };
				BuildSettings.WriteLine(Color.Black, "Using TOC: {0}", Params);
			}

			SyncTags = null;

			if (TagSetName != null)
			{
				// Collect the tags that map to the given name
				TagSets = mSharedSettings.TagSets;

				// An unknown TagSetName is only logged; the build goes on with SyncTags null.
				foreach (TagSet Iter in TagSets)
				{
					if (TagSetName.Equals(Iter.Name, StringComparison.OrdinalIgnoreCase))
					{
						SyncTags = Iter.Tags;

						// Replay detail
						{
							object[] Params = new object[] { Iter.Name };
							BuildSettings.WriteLine(Color.Black, "Using tagset: {0}", Params);
						}

						break;
					}
				}

				if (SyncTags == null)
				{
					object[] Params = new object[] { TagSetName };
					BuildSettings.WriteLine(Color.Black, "No tagset found matching: {0}", Params);
				}
			}

			// Generate the table of contents.
			TOC = TocBuild(TOCName, BuildSettings, SyncTags, Language);

			// Merge this table of contents with the previous one, that way we don't need to recalculate any CRCs.
			if( BuildSettings.MergeExistingCRC )
			{
                TOCFileInfo = new FileInfo(TOCPath);
				if( TOCFileInfo.Exists )
				{

					// Read the old table of contents.
					List<TOCInfo> TOCOld = TocRead(TOCPath);

                    DateTime TocLastWriteTime = TOCFileInfo.LastWriteTimeUtc;

					TocMerge(TOC, TOCOld, TocLastWriteTime);
				}
			}

			// Generate the CRCs of all the files in the table of contents.
			
			if( BuildSettings.ComputeCRC )
			{
				TocGenerateCRC( TOC, TOCName, BuildSettings );
			}


			// Write the table of contents.
			if( BuildSettings.GenerateTOC )
			{
				TocWrite( TOC, TOCPath );
			}

			return TOC;
		}

		/// <summary>
		/// This method synchronizes the console target to a PC file structure. The method behind this is purely
		/// dependent on the target platform, however, this call is extremely functional and will work for virtually
		/// any platform.
		/// </summary>
		/// <param name="BuildSettings">The settings to generate the TOC with</param>
		/// <returns>TRUE if successful, otherwise FALSE</returns>
		public bool TargetSync( TOCSettings BuildSettings )
		{
			return TargetSync(BuildSettings, (String)null);
		}

		public bool TargetSync(TOCSettings BuildSettings, String TagSetName)
		{
			bool Ret = true;

			// Build an array of TOCs
			List<List<TOCInfo>> TOCList = new List<List<TOCInfo>>();
            // One TOC is generated per language before any sync starts, so a failure in a later
            // language happens before anything has been copied.
            foreach (String Language in BuildSettings.Languages)
			{
				TOCList.Add(GenerateTOC(TagSetName, BuildSettings, Language));
			}

			// Synchronize to target.
			if (BuildSettings.TargetsToSync.Count > 0 && !TargetSync(BuildSettings, TOCList) )
			{
				Ret = false;
			}

			//Sync to PC targets
			if (BuildSettings.DestinationPaths.Count > 0 && !PcSync(TOCList, BuildSettings))
			{
				Ret = false;
			}

			return Ret;
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Allows you to cleanup your resources.
		/// </summary>
		/// <param name="Disposing">See above</param>
		protected virtual void Dispose( bool Disposing )
		{
			// Both branches call Teardown(); the managed branch also suppresses finalization.
			if( Disposing == true )
			{
				DisposeManaged();
			}
			else
			{
				Teardown();
			}
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Frees the Platform.
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
			System.GC.SuppressFinalize( this );
		}

		#endregion
	} // Platform
} // ConsoleInterface
