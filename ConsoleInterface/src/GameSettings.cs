/*
 * Per-game XML settings holding file groups and two string attributes, each empty until the XML
 * sets it.
 */
using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	[Serializable()]
	public class GameSettings
	{
		[XmlArray()]
		public FileGroup[] FileGroups = new FileGroup[0];

		[XmlAttribute()]
		public string XGDFileRelativePath = string.Empty;

		[XmlAttribute()]
		public string PS3TitleID = string.Empty;
	}
}
