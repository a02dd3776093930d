using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	/// <summary>
	/// Settings to only grab files limited to the filter set
	/// </summary>
	[Serializable()]
	public class FileFilter
	{
		// Name of file/directory to filter on
		[XmlAttribute()]
		public string Name;

		// TRUE if this filter looks at file names instead of path, FALSE implies directory filter name
		[XmlAttribute()]
		public bool bIsForFilename;

		// TRUE if this filter looks at directory names instead of filename, FALSE if this is not a directory filter
		[XmlAttribute()]
		public bool bIsForDirectory;

		/// <summary>
		/// Defaults give a file-name filter with an empty name. Deserialization overwrites these
		/// defaults only for attributes that are present.
		/// </summary>
		public FileFilter()
		{
			Name = string.Empty;
			bIsForFilename = true;
			bIsForDirectory = false;
		}
	}
}
