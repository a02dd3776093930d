using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	/// <summary>
	/// XML root for CookerSync.xml. Arrays default to empty so that missing elements do not leave
	/// nulls, except KnownGames.
	/// </summary>
	[Serializable()]
	public class SharedSettings
	{
		[XmlArray()]
		public TagSet[] TagSets = new TagSet[0];

		/// <summary>
		/// No initializer, so this stays null when the manifest has no KnownGames element.
		/// </summary>
		[XmlArray()]
		public Tag[] KnownGames;

		[XmlArray()]
		public Tag[] KnownLanguages = new Tag[0];

		[XmlArray()]
		public Tag[] KnownPlatforms = new Tag[0];
		
		[XmlArray()]
		public FileGroup[] FileGroups = new FileGroup[0];
	}
}
