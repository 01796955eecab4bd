/*
 * Maps an ElementType to its title, description and image, read from embedded string and image
 * resources that the static constructor opens once.
 */
using System.Drawing;
using System.Resources;

namespace Cartographer
{
	public class ElementInfo
	{
		static private ResourceManager strings;
		static private ResourceManager images;

		static ElementInfo()
		{
			strings = new ResourceManager("Cartographer.ElementStrings",typeof(ElementInfo).Assembly);
			images = new ResourceManager("Cartographer.ElementImages",typeof(ElementInfo).Assembly);
		}

		static public string GetTitle(ElementType Element)
		{
			// Keys are the enum name plus a suffix, so Unknown gives "Unknown.Title". A missing
			// key returns null, and the lookup then falls back to the Unknown entry.
			string title = strings.GetString(string.Format("{0}.Title",Element));
			if (title == null)
			{
				return GetTitle(ElementType.Unknown);
			}
			return title;
		}

		static public string GetDescription(ElementType Element)
		{
			string description = strings.GetString(string.Format("{0}.Desc",Element));
			if (description == null)
			{
				return GetDescription(ElementType.Unknown);
			}
			return description;
		}

		static public Image GetImage(ElementType Element)
		{
			// Images are keyed by the bare enum name, with the same fallback to Unknown.
			Image image = (Image)images.GetObject(Element.ToString());
			if (image == null)
			{
				return GetImage(ElementType.Unknown);
			}
			return image;
		}
	}
}
