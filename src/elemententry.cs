/*
 * Pairs an element as read with the one chosen to replace it. Changed compares references, so
 * assigning Original back counts as unchanged, while an equal but separate Element still counts as
 * changed.
 */
using System;

namespace Cartographer
{
	public class ElementEntry
	{
		private Element original;
		private Element current;

		public ElementEntry(Element Original)
		{
			if(Original == null) throw new ArgumentNullException("Original");
			original = Original;
			current = original;
		}

		public Element Original
		{
			get { return original; }
		}

		public Element Current
		{
			get { return current; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				current = value;
			}
		}

		public bool Changed
		{
			get { return (!object.ReferenceEquals(current,original)); }
		}
	}
}
