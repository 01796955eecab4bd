using System;
using System.Collections;

namespace Cartographer
{
	/// <summary>
	/// Contains a strongly-typed collection of Map objects
	/// </summary>
	public class MapCollection : CollectionBase, ICloneable
	{
		/// <summary>
		/// Initializes a new instance of the MapCollection class
		/// </summary>
		public MapCollection()
		{
		}

		/// <summary>
		/// Adds an object to the end of the MapCollection
		/// </summary>
		/// <param name="value">The Map to be added to the end of the MapCollection</param>
		/// <returns>The MapCollection index at which the value has been added</returns>
		public int Add(Map value)
		{
			// Check if value is not NULL
			if (value == null)
				throw new ArgumentException("Element");

			// Return the zero-based index where the item is now located
			return List.Add(value);
		}

		/// <summary>
		/// Removes the specified Map from the MapCollection
		/// </summary>
		/// <param name="value"></param>
		public void Remove(Map value)
		{
			// Remove the object
			List.Remove(value);
		}

		/// <summary>
		/// Returns the zero-based index of the specified Map object in the MapCollection
		/// </summary>
		/// <param name="value">The Map which the zero-based index will be returned for</param>
		/// <returns>The zero-based index of the Map object in the MapCollection</returns>
		public int IndexOf(Map value)
		{
			// Return the zero-based index of the specified Map object
			return List.IndexOf(value);
		}

		/// <summary>
		/// Returns a cloned MapCollection (copy)
		/// </summary>
		/// <returns></returns>
		public MapCollection Clone()
		{
			// Create a new MapCollection
			MapCollection clone = new MapCollection();

			// Clone the old MapCollection
			clone.InnerList.AddRange(this.InnerList);

			// Return the clone
			return clone;
		}
		/// <summary>
		/// The copy holds the same Map instances as the original; only the list is new. AddRange on
		/// InnerList also skips OnValidate.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}

		// Called when an object is inserted, added, or removed
		protected override void OnValidate(object value)
		{
			// Run base behaviour
			base.OnValidate(value);

			// Make sure the value is a Map
			if (!(value is Map))
				throw new ArgumentException();
		}

		#region Public Properties

		/// <summary>
		/// Gets a Map from the MapCollection using the specified zero-based index
		/// </summary>
		public Map this[int index]
		{
			// The indexer is read-only. The cast cannot fail because OnValidate admits only Map
			// values. An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
			get { return (Map)List[index]; }
		}

		#endregion
	}
}
