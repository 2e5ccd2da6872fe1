namespace Braroren.KeyTouch
{
	/// <summary>
	/// List of USButtonWidget items; Add forwards each button to AddItem unchanged.
	/// </summary>
	public class USButtonListWidget : ListWidget<USButtonWidget>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="USButtonListWidget"/> class.
		/// </summary>
		public USButtonListWidget()
		{
		}

		/// <summary>
		/// Adds the specified b.
		/// </summary>
		/// <param name="b">The b.</param>
		public void Add(USButtonWidget b)
		{
			AddItem(b);
		}
	}
}
