using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace ConsoleInterface
{
	/// <summary>
	/// TOC creation and syncing process settings
	/// </summary>
	public class TOCSettings
	{
		private OutputHandlerDelegate mOutputHandler;

		/// <summary>
		/// Specified languages with proper games, if null all language versions will be synced
		/// </summary>
		public string[] Languages;

		/// <summary>
		/// Specified game name to sync with, null indicates game agnostic
		/// </summary>
		public string GameName;

		/// <summary>
		/// Corresponds to the directory name where our targets will share game data from, to allow easy lookup
		/// </summary>
		public string TargetBaseDirectory;

		/// <summary>
		/// For things like {CONFIG} and {PLATFORM} type strings that change from platform to platform
		/// </summary>
		public Dictionary< string, string > GenericVars;

		/// <summary>
		/// Location for our TOCs, will output multiple files when there are multiple paths
		/// </summary>
		public List< string > DestinationPaths;

		/// <summary>
		/// Settings that indicate which files to sync from
		/// </summary>
		public GameSettings GameOptions;

		/// <summary>
		/// List of targets to sync game files to
		/// </summary>
		public List< string > TargetsToSync;

		/// <summary>
		/// Whether this is being cooked for ship purposes
		/// </summary>
		public bool IsForShip;

		/// <summary>
		/// True to create a DVD layout, false to create a sync layout
		/// </summary>
		public bool HasDVDLayout;

		/// <summary>
		/// True to merge existing data into a pre-existing manifest file
		/// </summary>
		public bool MergeExistingCRC;

		/// <summary>
		/// True to compute the file hash before copying, when syncing this will compute the expected CRC
		/// </summary>
		public bool ComputeCRC;

		/// <summary>
		/// Indicates whether or not we can sync during the commandlet execution
		/// </summary>
		public bool NoSync;

		/// <summary>
		/// True to copy from the game to the cooker, false to copy from cooker to the game
		/// </summary>
		public bool bInvertedCopy;

		/// <summary>
		/// True to use CRC verification to verify the copy was successful
		/// </summary>
		public bool VerifyCopy;

		/// <summary>
		/// True if this command should force a copy no matter the current state of the game/cooker filesystem
		/// </summary>
		public bool Force;

		/// <summary>
		/// False to skip generation of the TOC file
		/// </summary>
		public bool GenerateTOC;

		/// <summary>
		/// Enable code development support, sync after each submission mode
		/// </summary>
		public bool CoderMode;

		/// <summary>
		/// True to enabled verbose sync/cooker output logs, false to be quiet
		/// </summary>
		public bool VerboseOutput;
		
		/// <summary>
		/// Forces the target to be rebooted before performing any sync/cook operations.
		/// </summary>
		public bool bRebootBeforeCopy;

		/// <summary>
		/// Disables any prompting during syncing/cooking
		/// </summary>
		public bool bNonInteractive;

		/// <summary>
		/// The delay on the sync side before syncing a file
		/// </summary>
		public int SleepDelay;

		/// <summary>
		/// OutputHandler may be null, in which case every Write and WriteLine call is silently
		/// dropped.
		/// </summary>
		public TOCSettings(OutputHandlerDelegate OutputHandler)
		{
			string CurDirectory;
			int LastSlashIdx;
			mOutputHandler = OutputHandler;
			Languages = null;
			GameName = "ExampleGame";
			// Fallback used if resolving the parent directory throws.
			TargetBaseDirectory = "UE3-" + Environment.MachineName;
			GenericVars = new Dictionary< string,string >();
			DestinationPaths = new List< string >();
			GameOptions = new GameSettings();
			TargetsToSync = new List< string >();
			IsForShip = false;
			HasDVDLayout = false;
			MergeExistingCRC = false;
			ComputeCRC = false;
			NoSync = false;
			bInvertedCopy = false;
			VerifyCopy = false;
			Force = false;
			GenerateTOC = true;
			CoderMode = false;
			VerboseOutput = false;
			bRebootBeforeCopy = false;
			bNonInteractive = false;
			SleepDelay = 0;
			try
			{
				// Compose a useful default base directory name from the parent directory
				CurDirectory = Path.GetFullPath(@"..");
				// The trim removes any trailing separator so LastIndexOf finds the last real
				// directory boundary.
				CurDirectory = CurDirectory.TrimEnd('\\');
				LastSlashIdx = CurDirectory.LastIndexOf('\\');
				if (LastSlashIdx != -1)
				{
					// remove any extraneous text from the directory name
					TargetBaseDirectory = CurDirectory.Substring(LastSlashIdx+1).Replace("UnrealEngine3-", "UE3").Replace("UnrealEngine3", "UE3") + "-" + Environment.MachineName;
				}
				else
				{
					TargetBaseDirectory = "UE3-" + Environment.MachineName;
				}
			}
			catch (Exception SpecException)
			{
				// Failures are only traced to the debug output, and the fallback name set above is
				// kept.
				System.Diagnostics.Debug.WriteLine(SpecException.ToString());
			}
		}

		/// <summary>
		/// Message is a format string, so literal braces must be doubled. Unlike WriteLine, no
		/// newline is added.
		/// </summary>
		public void Write(Color TxtColor, string Message, params object[] Parms)
		{
			if (mOutputHandler != null)
			{
				mOutputHandler(this, new OutputEventArgs(TxtColor, String.Format(Message, Parms)));
			}
		}

		/// <summary>
		/// Takes a packed ARGB value from native callers. Example: 0xFFFF0000 is opaque red, and a
		/// zero alpha byte gives a fully transparent color.
		/// </summary>
		public void WriteLine(uint TxtColor, string Message)
		{
			if (mOutputHandler != null)
			{
				Color FixedTxtColor = Color.FromArgb((int)TxtColor);
				mOutputHandler(this, new OutputEventArgs(FixedTxtColor, Message + System.Environment.NewLine));
			}
		}
		
		/// <summary>
		/// Message is appended as is and is not formatted, so braces are safe here.
		/// </summary>
		public void WriteLine(Color TxtColor, string Message)
		{
			if (mOutputHandler != null)
			{
				mOutputHandler(this, new OutputEventArgs(TxtColor, Message + System.Environment.NewLine));
			}
		}

		public void WriteLine(Color TxtColor, string Message, params object[] Parms)
		{
			if (mOutputHandler != null)
			{
				mOutputHandler(this, new OutputEventArgs(TxtColor, String.Format(Message, Parms) + System.Environment.NewLine));
			}
		}
	}
}
