using System.Collections.Generic;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// A generic collection to host child windows.
	/// </summary>
	public class WidgetCollection<T> : List<T> where T : Widget
	{
		Widget _Parent;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent"></param>
		public WidgetCollection(Widget parent)
		{
			this._Parent = parent;
		}
		
		/// <summary>
		/// Register a child window with the parent window. Called by Widget.Parent.
		/// </summary>
		public void Add(T w)
		{
			base.Add(w);
			w.Parent = _Parent;
		}
		
		public void Remove(T w)
		{
			base.Remove(w);
			w.Parent = _Parent;
		}
	}
}
