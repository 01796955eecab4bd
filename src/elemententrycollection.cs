/*
 * Typed list of ElementEntry objects, the row source of the main grid. Clone gives a new list
 * holding the same entries, so an edit to an entry shows through either list.
 */
using System;
using System.Collections;

namespace Cartographer
{
	public class ElementEntryCollection : CollectionBase, ICloneable
	{
		public ElementEntryCollection()
		{
		}

		public int Add(ElementEntry value) 
		{
			if (value == null)
				throw new ArgumentException("Element");

			return List.Add(value);
		}
		public void Remove(ElementEntry value) 
		{
			List.Remove(value);
		}
		public int IndexOf(ElementEntry value) 
		{
			return List.IndexOf(value); 
		}

		public ElementEntry this[int index] 
		{
			get { return (ElementEntry)List[index]; }
		}

		public ElementEntryCollection Clone() 
		{
			ElementEntryCollection newCollection = new ElementEntryCollection();
			newCollection.InnerList.AddRange(InnerList);
			return newCollection;
		}

		object ICloneable.Clone() 
		{
			return Clone(); 
		}
	
		/// <summary>
		/// Runs on every add, insert, set and remove made through the list, and rejects any object
		/// that is not an ElementEntry.
		/// </summary>
		protected override void OnValidate(Object value) 
		{
			base.OnValidate(value);
			if (!(value is ElementEntry))
				throw new ArgumentException();
		}
	}
}
