/*
 * Shows one AlphaImage and sizes the widget to it. The image either comes from a path loaded
 * through ResourceManager.GetAlphaImage or is passed in as an AlphaImage. In both cases Size
 * follows the image, and SetImage(null) gives Size.Empty. Draw paints the image over
 * AbsoluteBounds and can add a beveled outline; a widget without a parent is drawn over a red fill
 * instead.
 */
using System.Drawing;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// This class represents an Image Widget.
	/// </summary>
	public class ImageWidget : Widget
	{
        /// <summary>
        /// _image and _imagePath can disagree, because Image, SetImage and the AlphaImage
        /// constructor replace _image without touching _imagePath.
        /// </summary>
        private AlphaImage _image;
		private string _imagePath;

        /// <summary>
        /// Gets or sets the path of the image.
        /// </summary>
        public string ImagePath
		{
			get { return _imagePath; }
			set
			{
				// The image is reloaded only when the path changes, so assigning the same path
				// again does not reload it.
				if (_imagePath != value)
				{
                    _imagePath = value;
					InitializeWidgets();
				}
			}
		}

        public AlphaImage Image
        {
            set { SetImage(value); }
            get { return _image; }
        }

        public bool DrawOutline { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ImageWidget"/>.
        /// </summary>
        public ImageWidget()
        {
            DrawOutline = false;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ImageWidget"/>.
        /// </summary>
        /// <param name="imagePath">The image path.</param>
        public ImageWidget(string imagePath) :
            this()
		{
            // The field is set directly, not through ImagePath, and InitializeWidgets is then
            // called explicitly to load the image and size the widget.
            _imagePath = imagePath;
			InitializeWidgets();
		}

        /// <summary>
        /// The size comes from ResourceManager.GetAlphaImageSize rather than from the image.
        /// DrawOutline is still false without chaining this(), because it is a bool auto-property.
        /// </summary>
        public ImageWidget(AlphaImage img)
        {
            _image = img;
            Size = ResourceManager.GetAlphaImageSize(img);
        }

        /// <summary>
        /// Called by the path constructor and the ImagePath setter; it replaces any image set
        /// directly and resizes the widget to the loaded one.
        /// </summary>
        public override void InitializeWidgets()
        {
            _image = ResourceManager.GetAlphaImage(_imagePath);
            Size = _image.Size;
        }

        public override void Draw(Graphics gx)
        {
            if (CanDraw)
            {
                // Without a parent, a red rectangle is painted under the image and the method
                // returns early, so no outline is drawn in that case.
                if (Parent == null)
                {
                    using (Brush brush = new SolidBrush(Color.Red))
                    {
                        gx.FillRectangle(brush, AbsoluteBounds);
                    }
                    _image.Draw(gx, AbsoluteBounds);
                    return;
                }

                if (_image != null)
                    _image.Draw(gx, AbsoluteBounds);

                // Draw the outline.
                if (DrawOutline)
                {
                    // The gray rectangle frames the bounds, dark lines one pixel inside run along
                    // the top and left, and light lines run along the right and bottom, giving a
                    // sunken look. With X=10 and Width=100, the inner top line runs from x=11 to
                    // x=109.
                    using (Pen gray = new Pen(Color.FromArgb(141, 141, 141)))
                    {
                        using (Pen leftPen = new Pen(Color.FromArgb(103, 103, 103)))
                        {
                            using (Pen bottomPen = new Pen(Color.FromArgb(227, 227, 227)))
                            {
                                gx.DrawRectangle(gray, AbsoluteBounds);
                                gx.DrawLine(leftPen, AbsoluteBounds.X+1, AbsoluteBounds.Y+1, AbsoluteBounds.X + Width - 1, AbsoluteBounds.Y+1);
                                gx.DrawLine(leftPen, AbsoluteBounds.X+1, AbsoluteBounds.Y+1, AbsoluteBounds.X+1, AbsoluteBounds.Y + Height - 1);
                                gx.DrawLine(bottomPen, AbsoluteBounds.X + Width - 1, AbsoluteBounds.Y + 2, AbsoluteBounds.X + Width - 1, AbsoluteBounds.Y + Height - 1);
                                gx.DrawLine(bottomPen, AbsoluteBounds.X + 2, AbsoluteBounds.Y + Height - 1, AbsoluteBounds.X + Width - 1, AbsoluteBounds.Y + Height - 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This also backs the Image setter; it leaves _imagePath unchanged, so a later ImagePath
        /// change replaces this image.
        /// </summary>
        public void SetImage(AlphaImage img)
        {
            _image = img;
            if (_image != null)
            {
                Size = ResourceManager.GetAlphaImageSize(_image);
            }
            else
            {
                Size = Size.Empty;
            }
        }
	}
}
