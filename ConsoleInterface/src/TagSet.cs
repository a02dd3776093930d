/*
 * A named group of tags read from XML, both starting empty.
 */
using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	[Serializable()]
	public class TagSet
	{
		[XmlAttribute()]
		public string Name = string.Empty;
		
		[XmlArray()]
		public Tag[] Tags = new Tag[0];
	}
}
