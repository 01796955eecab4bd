using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace Cartographer
{
	/// <summary>
	/// Retrieves map information from MapKeys.ctg
	/// </summary>
	public class MapKeys
	{
		// Private Fields
		private static MapCollection maps;

		/// <summary>
		/// The collection is created once per process. LoadData appends to it, so a second call
		/// lists every map twice.
		/// </summary>
		static MapKeys()
		{
			maps = new MapCollection();
		}

		public static void LoadData()
		{
			// Find our MapKeys.ctg file
			string KeyDataFile = String.Format("{0}{1}MapKeys.ctg",
				Path.GetDirectoryName(Application.ExecutablePath), Path.DirectorySeparatorChar);

			// Load MapKeys.ctg into an XmlDocument
			XmlDocument KeyData = new XmlDocument();
			// A missing or malformed MapKeys.ctg throws here, and nothing in this class catches
			// it.
			KeyData.Load(KeyDataFile);

			// Load the map tree
			LoadMaps(KeyData["maps"]);
		}

		// Load the Map objects
		private static void LoadMaps(XmlNode MapsNode)
		{
			// Every child of <maps> becomes a Map, whatever its name.
			foreach (XmlNode node in MapsNode)
			{
				Map map = new Map(node);
				maps.Add(map);
			}
		}

		// Gets the collection of map objects
		public static MapCollection Maps { get { return maps; } }
	}
}
