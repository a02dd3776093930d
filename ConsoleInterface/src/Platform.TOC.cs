using System;
using System.Collections.Generic;
using System.Xml;

namespace ConsoleInterface
{
	public partial class Platform
	{
		/// <summary>
		/// Adds the files of each group that this platform and the chosen tag set take to a TOC.
		/// </summary>
		/// <param name="TOC">The TOC to add the files to.</param>
		/// <param name="FileGroups">The groups to go through.</param>
		/// <param name="BuildSettings">The settings to build the TOC with.</param>
		/// <param name="SyncTags">The tags of the chosen tag set, null when none was chosen.</param>
		private void ProcessFileGroups( List<TOCInfo> TOC, FileGroup[] FileGroups, TOCSettings BuildSettings, Tag[] SyncTags, List<String> NotPlatforms, List<String> NotLanguages, List<String> NotGames, String Language )
		{
			foreach( FileGroup Group in FileGroups )
			{
				// A chosen tag set takes only the groups tagged with one of its tags.
				if( SyncTags != null && !Array.Exists( SyncTags, SyncTag => String.Equals( SyncTag.Name, Group.Tag, StringComparison.OrdinalIgnoreCase ) ) )
				{
					continue;
				}

				// A group tied to a platform is for that one alone; Xbox360 also answers to "Xenon".
				if( !String.IsNullOrEmpty( Group.Platform ) &&
					!Group.Platform.Equals( mType.ToString(), StringComparison.OrdinalIgnoreCase ) &&
					(mType != PlatformType.Xbox360 || !Group.Platform.Equals( "Xenon", StringComparison.OrdinalIgnoreCase )) )
				{
					continue;
				}

				foreach( FileSet Set in Group.Files )
				{
					String SourceFolder = "";
					String SourcePattern = "";
					GetPathAndPattern( Set.Path, ref SourceFolder, ref SourcePattern );
					TocIncludeFiles( TOC, BuildSettings, SourceFolder, SourcePattern, Set, Group, NotPlatforms, NotLanguages, NotGames, Language );
				}
			}
		}

		/// <summary>
		/// Finds a file's first sector on the disc, from the layout file that
		/// GameOptions.XGDFileRelativePath names: File elements with a Path below the root folder
		/// and a Sector.
		/// </summary>
		/// <returns>The sector, or 0 for a sync layout or a file the layout doesn't list.</returns>
		private int TocFindStartSector( String Directory, String FileName, TOCSettings BuildSettings )
		{
			if( !BuildSettings.HasDVDLayout )
			{
				return 0;
			}

			String FullPath = System.IO.Path.Combine( Directory, FileName ).Replace( '/', '\\' );

			XmlDocument Layout = new XmlDocument();
			Layout.Load( System.IO.Path.GetFullPath( BuildSettings.GameOptions.XGDFileRelativePath ) );
			foreach( XmlElement Entry in Layout.GetElementsByTagName( "File" ) )
			{
				if( FullPath.EndsWith( Entry.GetAttribute( "Path" ).Replace( '/', '\\' ), StringComparison.OrdinalIgnoreCase ) )
				{
					return int.Parse( Entry.GetAttribute( "Sector" ) );
				}
			}

			return 0;
		}
	}
}
