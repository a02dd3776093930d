/*
 * An XML-serialized tag with a name and an alternate, each null unless the XML sets it.
 */
using System;
using System.Xml.Serialization;

namespace ConsoleInterface
{
	[Serializable()]
	public class Tag
	{
		[XmlAttribute()]
		public string Name;

		[XmlAttribute()]
		public string Alt;

		public Tag()
		{
			this.Name = null;
			this.Alt = null;
		}
	}
}
