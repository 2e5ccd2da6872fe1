/*
 * Draws one horizontal line in a chosen colour, white by default. The start point and length are
 * given relative to the widget's absolute bounds.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Braroren.KeyTouch
{
	public class HorizontalLineWidget: Widget
	{
		#region "Champs de la classe"

		protected int _startX;
		protected int _startY;
		protected int _length;
		protected Color _color;

		#endregion

		#region "Propriétés de la classe"

		public int X{
			get{
				return _startX;
			}
			set{
				_startX = value;
			}
		}

		public int Y{
			get{
				return _startY;
			}
			set{
				_startY = value;
			}
		}

		public int Length{
			get{
				return _length;
			}
			set{
				_length = value;
			}
		}

		public Color Color{
			get{
				return _color;
			}
			set{
				_color = value;
			}
		}

		#endregion

		#region "Méthodes de la classe"

		public HorizontalLineWidget()
		{
			_startX = 0;
			_startY = 0;
			_length = 0;
			_color = Color.White;
		}

		public HorizontalLineWidget(int x, int y, int length):this()
		{
			_startX = x;
			_startY = y;
			_length = length;
		}

		public HorizontalLineWidget(int x, int y, int length, Color color)
			:this(x, y, length)
		{
			_color = color;
		}

		public override void InitializeWidgets()
		{

		}

		public override void Draw(System.Drawing.Graphics gx)
		{
				if (CanDraw)
				{
					// A new pen is created and disposed on each draw. With bounds at 100,50, X 10,
					// Y 5 and Length 30, the line runs from x 110 to 140 at y 55.
					using (Pen _line = new Pen(_color))
					{
						gx.DrawLine(_line, AbsoluteBounds.X + _startX, AbsoluteBounds.Y + _startY,
						            AbsoluteBounds.X + _startX + _length, AbsoluteBounds.Y + _startY);

					}
				}
		}
		#endregion
	}

}
