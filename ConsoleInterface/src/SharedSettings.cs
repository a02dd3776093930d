using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	/// <summary>
	/// XML root for CookerSync.xml. Arrays default to empty so that missing elements do not leave
	/// nulls.
	/// </summary>
	[Serializable()]
	public class SharedSettings
	{
		[XmlArray()]
		public TagSet[] TagSets = new TagSet[0];

		[XmlArray()]
		public Tag[] KnownGames = new Tag[0];

		[XmlArray()]
		public Tag[] KnownLanguages = new Tag[0];

		[XmlArray()]
		public Tag[] KnownPlatforms = new Tag[0];
		
		[XmlArray()]
		public FileGroup[] FileGroups = new FileGroup[0];
	}
}
