using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	/// <summary>
	/// A directory of data to cook
	/// </summary>
	[Serializable()]
	public class FileSet
	{
		// Path to search for this file
		[XmlAttribute()]
		public string Path;

		// Perform a recursive search.
		[XmlAttribute()]
		public bool bIsRecursive;

		// expected file filters
		[XmlArray()]
		public FileFilter[] FileFilters;

		/// <summary>
		/// A missing Path attribute stays null. The search is non-recursive and has no filters
		/// unless the XML specifies them.
		/// </summary>
		public FileSet()
		{
			Path = null;
			bIsRecursive = false;
			FileFilters = new FileFilter[ 0 ];
		}
	}
}
