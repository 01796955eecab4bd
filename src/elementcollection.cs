/*
 * Typed list of Element objects built on CollectionBase, used as the editor's combo box source.
 * Clone returns a new list that holds the same Element instances.
 */
using System;
using System.Collections;

namespace Cartographer
{
	public class ElementCollection : CollectionBase, ICloneable
	{
		public ElementCollection()
		{
		}

		public int Add(Element value) 
		{
			if (value == null)
				throw new ArgumentException("Element");

			return List.Add(value);
		}
		public void Remove(Element value) 
		{
			List.Remove(value);
		}
		public int IndexOf(Element value) 
		{
			return List.IndexOf(value); 
		}

		public Element this[int index] 
		{
			get { return (Element)List[index]; }
		}

		public ElementCollection Clone() 
		{
			ElementCollection newCollection = new ElementCollection();
			newCollection.InnerList.AddRange(InnerList);
			return newCollection;
		}

		object ICloneable.Clone() 
		{
			return Clone(); 
		}
	
		/// <summary>
		/// CollectionBase calls this on add, insert, set and remove, so a non-Element is refused
		/// even through the untyped IList interface.
		/// </summary>
		protected override void OnValidate(Object value) 
		{
			base.OnValidate(value);
			if (!(value is Element))
				throw new ArgumentException();
		}
	}
}
