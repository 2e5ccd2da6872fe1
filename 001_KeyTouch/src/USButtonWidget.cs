using System.Drawing;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// All instances share the Bt_long.png skin image and clip layout.
	/// </summary>
	public class USButtonWidget : ButtonWidget
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="USButtonWidget"/> class.
		/// </summary>
		public USButtonWidget() : this("default")
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="USButtonWidget"/> class.
		/// </summary>
		/// <param name="translationKey">The translation key.</param>
		public USButtonWidget(string translationKey) : base(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "Bt_long.png"), 0, 0, null, translationKey, LabelLayout.Clip)
		{
			// Set after the base constructor, so this font overrides any it assigned.
			this.Font = StyleSheet.Fonts.Arial11B;
		}
	}
}
