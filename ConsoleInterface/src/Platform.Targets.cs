using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ConsoleInterface
{
	public partial class Platform
	{
		/// <summary>
		/// Asks the platform's tools library for its available targets and replaces mTargets with
		/// them, keyed by name.
		/// </summary>
		public unsafe void EnumerateAvailableTargets()
		{
			++mTargetEnumerationCount;

			EnumerateAvailableTargetsDelegate GetTargets = Marshal.GetDelegateForFunctionPointer<EnumerateAvailableTargetsDelegate>( ConsoleSupport->EnumerateAvailableTargets );
			TargetHandle[] Handles = new TargetHandle[ GetTargets( null, 0 ) ];
			int NumTargets = GetTargets( Handles, Handles.Length );

			mTargets.Clear();
			for( int Index = 0; Index < NumTargets; ++Index )
			{
				PlatformTarget Target = new PlatformTarget( Handles[ Index ], this );
				mTargets[ Target.Name ] = Target;
			}
		}

		/// <summary>
		/// Ends the platform: its targets are dropped along with its function table.
		/// </summary>
		private unsafe void Teardown()
		{
			mTargets.Clear();
			mConsoleSupport = null;
		}

		/// <summary>
		/// Syncs every TOC entry that is for sync to each of the targets named in TargetsToSync.
		/// </summary>
		/// <param name="BuildSettings">The settings to sync with.</param>
		/// <param name="TOCList">The TOCs to sync.</param>
		/// <returns>False when a named target isn't among the enumerated ones.</returns>
		private bool TargetSync( TOCSettings BuildSettings, List<List<TOCInfo>> TOCList )
		{
			bool Ret = true;

			foreach( String TargetName in BuildSettings.TargetsToSync )
			{
				PlatformTarget Target = null;
				foreach( PlatformTarget Candidate in mTargets.Values )
				{
					if( Candidate.Name.Equals( TargetName, StringComparison.OrdinalIgnoreCase ) )
					{
						Target = Candidate;
						break;
					}
				}

				if( Target == null )
				{
					BuildSettings.WriteLine( Color.Red, "Error: No target named '{0}' was found.", TargetName );
					Ret = false;
					continue;
				}

				Target.InitializeSyncing();
				foreach( List<TOCInfo> TOC in TOCList )
				{
					foreach( TOCInfo Entry in TOC )
					{
						if( Entry.bIsForSync )
						{
							Target.Sync( BuildSettings, Entry );
						}
					}
				}
			}

			return Ret;
		}
	}
}
