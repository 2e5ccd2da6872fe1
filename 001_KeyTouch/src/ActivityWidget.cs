/*
 * Plays a looping animation cut from a horizontal strip of frames, with an optional counter drawn
 * over it and an optional dark overlay, driven by a background thread. StartAnimation starts a
 * thread that calls tick every period milliseconds and then sleeps. Each tick adds that time to an
 * elapsed total, steps the counter once the total reaches the counter interval, picks the next
 * frame rectangle and asks the owner control to repaint, posting to the UI thread when needed.
 * Draw then paints the current frame and number. When the counter reaches end, the animation stops
 * and CounterFinished is raised on the worker thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
namespace Braroren.KeyTouch
{
	public class ActivityWidget : Widget
	{
		public event EventHandler CounterFinished;
		public bool TimerEnable
		{
			get
			{
				return _isRunning;
			}
			set
			{
				if (value)
				{
					StartAnimation();
				}
				else
				{
					StopAnimation();
				}
			}
		}

		public int Counter
		{
			get
			{
				return _current;
			}
			set
			{
				if (_current != value)
				{
					_current = value;
				}
			}
		}

		public bool ShowFilter
		{
			get
			{
				return _showFilter;
			}
			set
			{
				if (_showFilter != value)
				{
					_showFilter = value;
					if (value)
					{
						// The overlay is loaded only when the filter is switched on, and it covers
						// the owner's bounds as they are at that moment. Switching it off drops
						// the reference.
						_blackFilter = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + "BlackFilter.png");
						_blackBounds = _owner.Bounds;
					}
					else
					{
						_blackFilter = null;
						_blackBounds = Rectangle.Empty;
					}
				}
			}
		}

		private Bitmap _image;
		private int _offset;
		private int _currentOffset;
		private Rectangle _clipRect;
		private Control _owner;
		private StringFormat format =
			 new StringFormat()
		{
			Alignment = StringAlignment.Center
		};
		private int _start;
		private int _end;
		private int _step;
		private int _current;
		private int _counterInterval;
		private int _timeElapsed;
		private Rectangle _textBounds;
		private AlphaImage _blackFilter;
		private Rectangle _blackBounds;

		public ActivityWidget(Point location, Bitmap image, int offset, Control owner)
		{
			_owner = owner;
			RelativeLocation = location;
			_image = image;
			_offset = offset;
			// The widget is one frame wide: the bitmap holds frames side by side, each offset
			// pixels wide.
			Size = new Size(offset, image.Size.Height);
			// Tick period in milliseconds. It is both the sleep time and the time added to
			// _timeElapsed on each tick.
			this.period = 250;
		}

		public override void Dispose()
		{
			_isRunning = false;
			if (_blackFilter != null)
			{
				_blackFilter.Dispose();
			}
			if (_image != null)
			{
				_image.Dispose();
			}
			_thread = null;
			ActivityWidget._isReallyRunning = false;
			base.Dispose();
		}

		public ActivityWidget(
			Point location,
			Bitmap image,
			int offset,
			Control owner,
			int start, int end, int step, int counterInterval) : this(location, image, offset, owner)
		{
			_current = _start = start;
			_end = end;
			_step = step;
			_counterInterval = counterInterval;
			// The step must move the counter toward end, and a negative counter interval is also
			// rejected.
			if (_start < _end && step < 0) { throw new ApplicationException("ActivityWidget problem"); }
			if (_start > _end && step > 0) { throw new ApplicationException("ActivityWidget problem"); }
			if (counterInterval < 0) { throw new ApplicationException("ActivityWidget problem"); }
			// The counter text box sits 1 px left of and 5 px below the widget's location.
			_textBounds = new Rectangle(RelativeLocation.X - 1, RelativeLocation.Y + 5, Size.Width, Size.Height);
		}

		Thread _thread;
		bool _isRunning;
		int period;
		public static bool _isReallyRunning;
		private bool _showFilter;

		public override void StartAnimation()
		{
			try
			{
				Visible = true;
				// A running thread is stopped first. The join is skipped when this runs on that
				// same thread, for example from a CounterFinished handler, because a thread cannot
				// wait on itself.
				if (_thread != null)
				{
					Thread oldThread = _thread;
					StopAnimation();
					if (oldThread != Thread.CurrentThread)
					{
						oldThread.Join();
					}
				}
				// The frame cycle restarts at the first frame.
				_currentOffset = 0;
				_isRunning = true;
				ActivityWidget._isReallyRunning = true;
				_thread = new Thread(() =>
				{
					while (_isRunning)
					{
						tick(period);
						Thread.Sleep(period);
					}
				});
				_thread.Name = "ActivityWidget";
				_thread.Start();
			}
			catch (Exception e)
			{
				KeyTouchApplication.Log("Start animation fail", e);
			}
		}

		public override void StopAnimation()
		{
			Visible = false;
			this._isRunning = false;
			_thread = null;
		}

		public override void Draw(Graphics gx)
		{
			// Nothing is drawn until the first tick has set _clipRect.
			if (!_clipRect.IsEmpty)
			{
				if (this.ShowFilter)
				{
					_blackFilter.Draw(gx, _blackBounds);
				}
				gx.DrawImage(_image, AbsoluteBounds.X, AbsoluteBounds.Y, _clipRect, GraphicsUnit.Pixel);
				// The number is hidden once the counter equals end.
				if (_current != _end)
				{
					using (Brush brush = new SolidBrush(Color.White))
					{
						gx.DrawString(_current.ToString(), StyleSheet.Fonts.Arial13B, brush, _textBounds, format);
					}
				}
			}
		}

		private void tick(int currentInterval)
		{
			// With period 250 and counterInterval 1000, the counter changes on every fourth tick.
			// With counterInterval 0 it changes on every tick.
			_timeElapsed += currentInterval;
			if (_timeElapsed >= _counterInterval)
			{
				_current += _step;
				_timeElapsed = 0;
				// With start 10, end 0 and step -1, the tenth step brings current to 0, which
				// stops the animation and raises the event.
				if ((_step > 0 && _current >= _end) ||
					 (_step < 0 && _current <= _end))
				{
					this.StopAnimation();
					OnCounterFinished();
				}
			}
			// With offset 40 and an image 160 wide, frames start at 0, 40, 80 and 120, then wrap
			// back to 0.
			_clipRect = new Rectangle(_currentOffset, 0, _offset, _image.Size.Height);
			_currentOffset = (_currentOffset + _offset) % _image.Size.Width;
			Action action = () =>
			{
				_owner.Invalidate(AbsoluteBounds);
			};
			// On the UI thread, Invalidate runs directly. Otherwise it is posted with BeginInvoke,
			// so the worker thread does not wait for the repaint.
			if (!_isDisposed)
			{
				if (_owner.InvokeRequired)
				{
					_owner.BeginInvoke(action);
				}
				else
				{
					action.Invoke();
				}
			}
		}

		private void OnCounterFinished()
		{
			if (CounterFinished != null)
			{
				CounterFinished(this, new EventArgs());
			}
		}
	}
}
