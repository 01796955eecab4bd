/*
 * Builds one map element from an XML node's class, type, offset and value attributes. Title,
 * description and image are not stored: each read looks them up through ElementInfo by type.
 */
using System;
using System.Xml;
using System.Drawing;

namespace Cartographer
{
	public class Element
	{
		private ElementClass elementClass;
		private	ElementType	elementType;
		private int elementOffset;
		private int elementValue;

		internal Element(XmlNode ElementNode)
		{
			Load(ElementNode);
		}

		/// <summary>
		/// Class and type are optional, so a missing attribute or an unknown name leaves the enum
		/// at its default. Offset and value must exist and be bare hex: "1A" gives 26 and
		/// "FFFFFFFF" gives -1. Anything else throws out of the constructor.
		/// </summary>
		private void Load(XmlNode ElementNode)
		{
			try
			{
				string t = ElementNode.Attributes["class"].InnerText;
				elementClass = (ElementClass)Enum.Parse(typeof(ElementClass),t,true);
			}
			catch {}

			try
			{
				string t = ElementNode.Attributes["type"].InnerText;
				elementType = (ElementType)Enum.Parse(typeof(ElementType),t,true);
			}
			catch {}

			string s = ElementNode.Attributes["offset"].InnerText;
			elementOffset = int.Parse(s,System.Globalization.NumberStyles.AllowHexSpecifier);

			string v = ElementNode.Attributes["value"].InnerText;
			elementValue = int.Parse(v,System.Globalization.NumberStyles.AllowHexSpecifier);
		}

		/// <summary>
		/// Returning Title lets grids and list controls that show an Element display its title.
		/// </summary>
		public override string ToString()
		{
			return Title;
		}

		public ElementClass Class
		{
			get { return elementClass; }
		}

		public ElementType Type
		{
			get { return elementType; }
		}

		public string Title
		{
			get { return ElementInfo.GetTitle(elementType); }
		}

		public string Description
		{
			get { return ElementInfo.GetDescription(elementType); }
		}

		public Image Image
		{
			get { return ElementInfo.GetImage(elementType); }
		}

		public int Offset
		{
			get { return elementOffset; }
		}

		public int Value
		{
			get { return elementValue; }
		}
	}
}
