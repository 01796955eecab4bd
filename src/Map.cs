using System;
using System.Windows.Forms;
using System.Xml;

namespace Cartographer
{
	/// <summary>
	/// Represents a Halo PC Custom Edition level
	/// </summary>
	public class Map : ICloneable
	{
		// Private Fields
		private string title;
		private string fileName;
		private int fileSize;
		private ElementCollection elements;
		private ElementEntryCollection entries;

		// Constructors
		internal Map(XmlNode MapNode)
		{
			// These defaults survive when Load cannot read an attribute, and fileSize then stays
			// 0.
			title = "Unknown";
			fileName = "Unknown.map";

			// Both collections must exist before Load, because LoadElements adds to them.
			elements = new ElementCollection();
			entries = new ElementEntryCollection();

			Load(MapNode);
		}

		// Initializes an empty Map object, used by the Clone() method
		private Map()
		{
		}

		#region Private Methods

		private void Load(XmlNode MapNode)
		{
			// Try to read the Title, FileName, and FileSize attributes
			try { title = MapNode.Attributes["title"].InnerText; } catch {}
			// A missing attribute yields null, so InnerText throws and the catch keeps the default.
			try { fileName = MapNode.Attributes["filename"].InnerText; } catch {}
			// Text that is not a number or is outside the int range leaves fileSize at 0.
			try { fileSize = int.Parse(MapNode.Attributes["filesize"].InnerText); } catch {}

			// Read the child nodes
			LoadElements(MapNode["elements"]);
		}

		// Returns a cloned version of this Map
		public Map Clone()
		{
			// Create an empty Map (private constructor)
			Map clone = new Map();

			// Duplicate the Map object
			clone.title = this.title;
			clone.fileName = this.fileName;
			clone.fileSize = this.fileSize;
			// Elements and entries are cloned separately, so the clone has its own collection
			// objects.
			clone.elements = this.elements.Clone();
			clone.entries = this.entries.Clone();

			// Return the clone
			return clone;
		}
		object ICloneable.Clone()
		{
			return Clone();
		}

		// Load this Map's Elements
		private void LoadElements(XmlNode ElementsNode)
		{
			// The map node must have an <elements> child; otherwise ElementsNode is null and this
			// throws, and no catch applies.
			foreach (XmlNode node in ElementsNode.ChildNodes)
			{
				// Create a new Element from the element node
				Element element = new Element(node);

				// Create a new ElementEntry from the Element object
				ElementEntry entry = new ElementEntry(element);

				// Add the element and entry objects to our collections
				elements.Add(element);
				// Both lists grow in step, so index i in Elements and index i in Entries come from
				// the same node.
				entries.Add(entry);
			}
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// The internal/displayed title of the Map
		/// </summary>
		public string Title { get { return title; } }

		/// <summary>
		/// The file name of the Map
		/// </summary>
		public string FileName { get { return fileName; } }

		/// <summary>
		/// The recommended size (in bytes) of the Map
		/// </summary>
		public int FileSize { get { return fileSize; } }

		/// <summary>
		/// A list of all Elements in the Map
		/// </summary>
		public ElementCollection Elements { get { return elements; } }

		/// <summary>
		/// A list of ElementEntries used in Instances
		/// </summary>
		public ElementEntryCollection Entries { get { return entries; } }

		/// <summary>
		/// Indicates whether any of the ElementEntries have changed
		/// </summary>
		public bool Changed
		{
			get
			{
				// Returns true at the first changed entry; a map with no entries is never Changed.
				foreach (ElementEntry entry in entries)
				{
					if (entry.Changed)
						return true;
				}
				return false;
			}
		}

		#endregion
	}
}
