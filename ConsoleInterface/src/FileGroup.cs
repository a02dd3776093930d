using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	/// <summary>
	/// Settings for a given bundle of files participating in syncing/cooking
	/// </summary>
	[Serializable()]
	public class FileGroup
	{
		// Participates in syncing
		[XmlAttribute()]
		public bool bIsForSync;

		// Participates in calculating pack file table of contents
		[XmlAttribute()]
		public bool bIsForTOC;

		// Tag this FileGroup is tied to
		[XmlAttribute()]
		public string Tag;

		// Platform this FileGroup is tied to
		[XmlAttribute()]
		public string Platform;

		// Files associated with this group
		[XmlArray()]
		public FileSet[] Files;

		/// <summary>
		/// Defaults let a group sync and count toward the TOC unless the XML turns it off. A
		/// missing Platform attribute stays null, while a missing Tag becomes empty.
		/// </summary>
		public FileGroup()
		{
			bIsForSync = true;
			bIsForTOC = true;
			
			this.Tag = string.Empty;
			this.Platform = null;
			
			Files = new FileSet[ 0 ];
		}
	}
}
