using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// Represent a graphical element made of two images, a text and an icon, one is used to draw standart display, and the reducted one when the button is pressed
	/// </summary>
	public class ButtonWidget : Widget
	{
		// -----------------------------------------------------------------------------------------

		#region Attributes

		protected LabelLayout _textLayout = LabelLayout.Expand;
		private const int c_TIMER_PERIOD = 100;

		private bool _needRecalculateReductedWidget = true;
		private bool _ShowLabel = true;

		protected float _reductionCoefficient = 0.95f;
		/// <summary>
		/// Define how a buttons become small when it is pressed
		/// </summary>
		public float ReductionCoefficient
		{
			get { return _reductionCoefficient; }
			set { _reductionCoefficient = value; }
		}

		protected LabelWidget _textFull;
		protected LabelWidget _textReducted;

		protected ImageWidget _iconFull;
		protected ImageWidget _iconReducted;

		protected ImageWidget _backgroundFull;
		protected ImageWidget _backgroundReducted;

		protected ImageWidget _disableBackgroundFull;
		protected ImageWidget _disableBackgroundReducted;

		protected ButtonFormat _format;

		/// <summary>
		/// The background of the button
		/// </summary>
		public AlphaImage Background
		{
			get { return _backgroundFull != null ? _backgroundFull.Image : null; }
			set
			{
				if (_backgroundFull == null || _backgroundFull.Image != value)
				{
					InitializeBackground(value);
				}
			}
		}

		/// <summary>
		/// The Picto (Icon) of the button
		/// </summary>
		public AlphaImage Icon
		{
			get
			{
				if (_iconFull == null)
					InitializeIcon(null);

				return _iconFull.Image;
			}
			set
			{
				if (_iconFull == null || _iconFull.Image != value)
				{
					InitializeIcon(value);
					Refresh();
				}
			}
		}

		/// <summary>
		/// The background when the widget is disabled
		/// </summary>
		public AlphaImage DisabledBackground
		{
			get { return _disableBackgroundFull != null ? _disableBackgroundFull.Image : null; }
			set
			{
				if (_disableBackgroundFull == null || _disableBackgroundFull.Image != value)
				{
					InitializeDisabledBackground(value);
				}
			}
		}

		/// <summary>
		/// The font used to draw the internal text
		/// </summary>
		public override Font Font
		{
			get
			{
				if (_textFull == null)
					return StyleSheet.Fonts.Arial10R;
				else return base.Font;
			}
			set
			{
				if (base.Font != value)
				{
					base.Font = value;
					// Change the font of texts only if they have been already initialized, otherwise use the default font.
					if (_textFull != null)
					{
						_textFull.Font = value;
						InitializeText(Text);
					}
				}
			}
		}

		/// <summary>
		/// The visible text of the button
		/// </summary>
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				if (base.Text != value)
				{
					InitializeText(value);
				}
			}
		}

		/// <summary>
		/// The absolute x position of the widget
		/// </summary>
		public override Rectangle AbsoluteBounds
		{
			get
			{
				return base.AbsoluteBounds;
			}
			set
			{
				base.AbsoluteBounds = value;
				_needRecalculateReductedWidget = true;
			}
		}

		/// <summary>
		/// The x relative position of the widget from its parent widget
		/// </summary>
		public override int RelativeLeft
		{
			get
			{
				return base.RelativeLeft;
			}
			set
			{
				_RelativeLeft = value;
				_needRecalculateReductedWidget = true;
			}
		}

		/// <summary>
		/// The y relative position of the widget from its parent widget
		/// </summary>
		public override int RelativeTop
		{
			get
			{
				return base.RelativeTop;
			}
			set
			{
				_RelativeTop = value;
				_needRecalculateReductedWidget = true;
			}
		}

		/// <summary>
		/// Color of the text drawn
		/// </summary>
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				if (base.ForeColor != value)
				{
					base.ForeColor = value;

					InitializeText(Text);						
				}
			}
		}

		/// <summary>
		/// The timer used to animate the widget
		/// </summary>
		protected System.Windows.Forms.Timer _timer;

		/// <summary>
		/// Autoriser ou interdire l'envoi de message
		/// </summary>
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				if (base.Enabled != value)
				{
					base.Enabled = value;
					if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
					{
						_textFull.Enabled = value;
						_textReducted.Enabled = value;
					}
					if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
					{
						_iconFull.Enabled = value;
						_iconReducted.Enabled = value;
					}
					if ((_format & ButtonFormat.BackGround) == ButtonFormat.BackGround)
					{
						if (value)
						{
							_backgroundFull.Enabled = true;
							_backgroundReducted.Enabled = true;
							if (_disableBackgroundFull != null)
							{
								_disableBackgroundFull.Enabled = false;
								_disableBackgroundReducted.Enabled = false;
								ChangeVisibility(true);
							}
						}
						else
						{
							_backgroundFull.Enabled = false;
							_backgroundReducted.Enabled = false;
							if (_disableBackgroundFull != null)
							{
								_disableBackgroundFull.Enabled = true;
								_disableBackgroundReducted.Enabled = true;
								ChangeVisibility(true);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Visible state of the element
		/// </summary>
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				if (value == false)
				{
					if ((_format & ButtonFormat.BackGround) == ButtonFormat.BackGround)
					{
						_backgroundFull.Visible = false;
						_backgroundReducted.Visible = false;
						if (_disableBackgroundFull != null)
						{
							_disableBackgroundFull.Visible = false;
							_disableBackgroundReducted.Visible = false;
						}
					}

					if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
					{
						_iconFull.Visible = false;
						_iconReducted.Visible = false;
					}

					if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
					{
						_textFull.Visible = false;
						_textReducted.Visible = false;
					}
				}
				else
				{
					ChangeVisibility(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the layout of the label
		/// </summary>
		public LabelLayout TextLayout
		{
			get
			{
				return _textLayout;
			}
			set
			{
				if (_textLayout != value)
				{
					_textLayout = value;
					_textFull.LabelLayout = value;
					_textReducted.LabelLayout = value;
				}
			}
		}

		/// <summary>
		/// gets the width of the text label (-1 is not defined)
		/// </summary>
		public int TextWidth
		{
			get
			{
				if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
				{
					return _textFull.AbsoluteBounds.Width;
				}
				else
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Gets the label if it exist (else null)
		/// </summary>
		public LabelWidget TextLabel
		{
			get
			{
				if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
				{
					return _textFull;
				}
				else
				{
					return null;
				}
			}
		}

		#region Déclarations non factorisable

		protected bool setBoundsToImage = true;

		#endregion

		#endregion

		// -----------------------------------------------------------------------------------------

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonWidget"/> class.
		/// </summary>
		/// <param name="background">The background of the button</param>
		/// <param name="x">The absolute x position of the button</param>
		/// <param name="y">The absolute y position of the button</param>
		public ButtonWidget(AlphaImage background, int x, int y)
		{
			RelativeLocation = new Point(x, y);
			_format = ButtonFormat.Null;
			InitializeBackground(background);
			InitializeTimer();
			RecalculateReductedWidgetPosition();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonWidget"/> class.
		/// </summary>
		/// <param name="background">The background of the button</param>
		/// <param name="x">The absolute x position of the button</param>
		/// <param name="y">The absolute y position of the button</param>
		/// <param name="icon">The Picto (icon) of the button, centered on the background</param>
		public ButtonWidget(AlphaImage background, int x, int y, AlphaImage icon)
			: this(background, x, y)
		{
			InitializeIcon(icon);
			_needRecalculateReductedWidget = true;
			RecalculateReductedWidgetPosition();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonWidget"/> class.
		/// </summary>
		/// <param name="icon">The icon.</param>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="translationKey">The translation key.</param>
		/// <param name="isBackground">if set to <c>true</c> [is background].</param>
		public ButtonWidget(AlphaImage icon, int x, int y, string translationKey, bool isBackground)
			: this(icon, x, y, translationKey, isBackground, LabelLayout.Expand)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonWidget"/> class.
		/// </summary>
		/// <param name="background">The background of the button</param>
		/// <param name="x">The absolute x position of the button</param>
		/// <param name="y">The absolute y position of the button</param>
		/// <param name="icon">The Picto (icon) of the button, centered on the background</param>
		/// <param name="translationKey">Text of the label, that will be translated with <see cref="KeyTranslation"/></param>
		public ButtonWidget(AlphaImage icon, int x, int y, string translationKey, bool isBackground, LabelLayout textLayout)
		{
			RelativeLocation = new Point(x, y);
			InitializeTimer();
			_textLayout = textLayout;

			if(!isBackground)
			{
				InitializeIcon(icon);
				InitializeText(translationKey);

				Width = (_iconFull.Width > _textFull.Width ? _iconFull.Width : _textFull.Width) + 10;
				Height = _iconFull.Height + _textFull.Height + 10;
								
				_iconFull.RelativeTop = 0;
				_textFull.RelativeTop = _iconFull.Height + 5;
			}
			else
			{
				InitializeBackground(icon);
				InitializeText(translationKey);
			}

			RecalculateReductedWidgetPosition();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonWidget"/> class.
		/// </summary>
		/// <param name="background">The background of the button</param>
		/// <param name="x">The absolute x position of the button</param>
		/// <param name="y">The absolute y position of the button</param>
		/// <param name="icon">The Picto (icon) of the button, centered on the background</param>
		/// <param name="translationKey">Text of the label, that will be translated with <see cref="KeyTranslation"/></param>
		public ButtonWidget(AlphaImage background, int x, int y, AlphaImage icon, string translationKey)
			: this(background, x, y, icon, translationKey, LabelLayout.Expand)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonWidget"/> class.
		/// </summary>
		/// <param name="background">The background.</param>
		/// <param name="x">The relative X position of the label.</param>
		/// <param name="y">The relative Y position of the label.</param>
		/// <param name="icon">The icon.</param>
		/// <param name="translationKey">The translation key.</param>
		/// <param name="textLayout">The text layout.</param>
		public ButtonWidget(AlphaImage background, int x, int y, AlphaImage icon, string translationKey, LabelLayout textLayout)
			: this(background, x, y)
		{
			InitializeBackground(background);
			InitializeIcon(icon);
			_textLayout = textLayout;
			InitializeText(translationKey);
			if (icon != null)
			{
				_iconFull.RelativeLeft = 2;
				_textFull.RelativeLeft = _iconFull.RelativeLeft + _iconFull.Width + 4;
			}
			_textFull.Width = this.Width - _textFull.RelativeLeft;
			_textReducted.Width = Convert.ToInt32(_textFull.Width * ReductionCoefficient);
			_needRecalculateReductedWidget = true;
			RecalculateReductedWidgetPosition();
			OnBoundChanged(this, new EventArgs());
		}

		#endregion

		// -----------------------------------------------------------------------------------------

		#region Initialization functions

		/// <summary>
		/// Initialise le timer
		/// </summary>
		protected void InitializeTimer()
		{
			_timer = new System.Windows.Forms.Timer();
			_timer.Enabled = false;
			_timer.Interval = c_TIMER_PERIOD;
			_timer.Tick += new EventHandler(_timer_Tick);
		}

		void _timer_Tick(object sender, EventArgs e)
		{
			_timer.Enabled = false;
			ChangeVisibility(true);
			KeyTouchApplication.LogWithTimeDebug("_timer_Tick");
			if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent is DeviceWidget)
			{
				((DeviceWidget)this.Parent.Parent).InvalidateBuffers(true/*pInvalidateChilds*/, false/*pInvalidateConsummer*/, true/*pInvalidateBackground*/);
			}
            if (this.Parent != null && this.Parent.Visible && this.Visible)
			{
				KeyTouchApplication.LogWithTimeDebug("this.Refresh();");
				this.Refresh();
			}
		}

		/// <summary>
		/// Initializes the background.
		/// </summary>
		/// <param name="background">The background.</param>
		protected void InitializeBackground(AlphaImage background)
		{
			if (background != null)
			{
				// if the background doesn't already exist, create it
				if (_backgroundFull == null)
				{
					_backgroundFull = new ImageWidget(background);
					_backgroundFull.Name = "backGroundFull";
					_backgroundReducted = new ImageWidget(background);
					_backgroundReducted.Name = "backgroundReducted";
					_backgroundReducted.Visible = false;
					this.Controls.Add(_backgroundFull);
					this.Controls.Add(_backgroundReducted);
				}
				// else change the image of the background
				else
				{
					// change the full format image
					_backgroundFull.Image = background;
					// change the reducted format image
					_backgroundReducted.Image = background;
				}
				// change the size of the reducted button to be the reducted percentage of the initial one
				_backgroundReducted.Width = Convert.ToInt32(_backgroundReducted.Width * ReductionCoefficient);
				_backgroundReducted.Height = Convert.ToInt32(_backgroundReducted.Height * ReductionCoefficient);

				// Pour éviter de changer la width du composant quand on initialise une taille arbitraire après
				if (setBoundsToImage)
					this.Size = _backgroundFull.Size;

				_needRecalculateReductedWidget = true;
				_format |= ButtonFormat.BackGround;
			}
		}

		/// <summary>
		/// Initializes the disabled background.
		/// </summary>
		/// <param name="background">The background.</param>
		protected void InitializeDisabledBackground(AlphaImage background)
		{
			if (background != null)
			{
				// if the background doesn't already exist, create it
				if (_disableBackgroundFull == null)
				{
					_disableBackgroundFull = new ImageWidget(background);
					_disableBackgroundFull.Name = "disableBackgroundFull";
					_disableBackgroundReducted = new ImageWidget(background);
					_disableBackgroundReducted.Name = "disableBackgroundReducted";
					_disableBackgroundReducted.Visible = false;
					this.Controls.Add(_disableBackgroundFull);
					this.Controls.Add(_disableBackgroundReducted);
				}
				// else change the image of the background
				else
				{
					// change the full format image
					_disableBackgroundFull.Image = background;
					// change the reducted format image
					_disableBackgroundReducted.Image = background;
				}
				// change the size of the reducted button to be the reducted percentage of the initial one
				_disableBackgroundReducted.Size = new Size(
					Convert.ToInt32(_disableBackgroundReducted.Width * ReductionCoefficient),
					Convert.ToInt32(_disableBackgroundReducted.Height * ReductionCoefficient));
				_needRecalculateReductedWidget = true;
				_format |= ButtonFormat.BackGround;
			}
		}

		/// <summary>
		/// Initializes the picto.
		/// </summary>
		/// <param name="icon">The picto.</param>
		protected void InitializeIcon(AlphaImage icon)
		{
			if (icon != null)
			{
				// if the icon doesn't already exist, create it
				if (_iconFull == null)
				{
					_iconFull = new ImageWidget(icon);
					_iconFull.Name = "iconFull";
					_iconReducted = new ImageWidget(icon);
					_iconReducted.Name = "iconReducted";
					_iconReducted.Visible = false;
					this.Controls.Add(_iconFull);
					this.Controls.Add(_iconReducted);
				}
				// else change the image of the icon
				else
				{
					// change the full format image
					_iconFull.Image = icon;
					// change the reducted format image
					_iconReducted.Image = icon;
				}
				if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
				{
					LabelDescriptor lbldesc = _textFull.ExpandableDescriptor as LabelDescriptor;
					lbldesc.ContractedLabelAlign = LabelAlign.left;
					lbldesc.ExpandedLabelAlign = LabelAlign.left;
				}			
				_format |= ButtonFormat.Icon;
				_iconReducted.Width = Convert.ToInt32(_iconFull.Width * ReductionCoefficient);
				_iconReducted.Height = Convert.ToInt32(_iconFull.Height * ReductionCoefficient);

				if (_backgroundFull == null)
				{
					// Pour éviter de changer la width du composant quand on initialise une taille arbitraire après
					if (setBoundsToImage)
						this.Size = _iconFull.Size;
				}
				else
				{
					_iconFull.RelativeLocation = new Point((this.Width - _iconFull.Width) / 2, (this.Height - _iconFull.Height) / 2);
				}
			}
			else
			{
				if (_iconFull == null)
				{
					_iconFull = new ImageWidget();
					_iconFull.Name = "iconFull";
					_iconReducted = new ImageWidget();
					_iconReducted.Name = "iconReducted";
					_iconReducted.Visible = false;
					this.Controls.Add(_iconFull);
					this.Controls.Add(_iconReducted);										
				}
				else
				{
					// change the full format image
					_iconFull.Image = null;
					// change the reducted format image
					_iconReducted.Image = null;
				}

				if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
				{
					_format ^= ButtonFormat.Icon;
				}
			}
			_needRecalculateReductedWidget = true;
		}

		/// <summary>
		/// Initializes the text of the widgets
		/// </summary>
		/// <param name="text"></param>
		protected void InitializeText(string text)
		{
			if (text != null)
			{
				if (_textFull == null)
				{
					LabelDescriptor lbldesc = LabelDescriptor.Default;

					if (text == "Category.CommandGroup" || text=="Type.Hold")
					{
						if (KeyTouchApplication.Translation.Language == "FR")
						{
							lbldesc.ContractedLabelAlign = LabelAlign.left;
							lbldesc.ExpandedLabelAlign = LabelAlign.left;	
						}
						else
						{
							lbldesc.ContractedLabelAlign = LabelAlign.center;
							lbldesc.ExpandedLabelAlign = LabelAlign.center;	
						}
					}
					else
					{
						lbldesc.ContractedLabelAlign = LabelAlign.center;
						lbldesc.ExpandedLabelAlign = LabelAlign.center;	
					}
					

					_textFull = new LabelWidget(lbldesc,this.TextLayout);
					_textFull.Name = "textFull";
					_textFull.Width = Width;

					_textReducted = new LabelWidget(lbldesc,this.TextLayout);
					_textReducted.Name = "textReducted";
					_textReducted.Visible = false;
					_textReducted.Height = Convert.ToInt32(_textFull.Height * ReductionCoefficient);
					_textReducted.Width = Convert.ToInt32(_textFull.Width * ReductionCoefficient);

					this.Controls.Add(_textFull);
					this.Controls.Add(_textReducted);
				}
				// Si bouton initialisé sans icone puis icone ajouté après
				if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
				{
					LabelDescriptor lbldesc = _textFull.ExpandableDescriptor as LabelDescriptor;
					lbldesc.ContractedLabelAlign = LabelAlign.left;
					lbldesc.ExpandedLabelAlign = LabelAlign.left;
				}

				base.Text = text;

				_textFull.TranslationKey = text;
				_textFull.Font = base.Font;
				_textFull.ExpandedForeColor = base.ForeColor;
				_textFull.ContractedForeColor = base.ForeColor;

				_textReducted.TranslationKey = text;
				_textReducted.Font = new Font(_textFull.Font.Name, Convert.ToInt32(_textFull.Font.Size * ReductionCoefficient), _textReducted.Font.Style);
				_textReducted.ExpandedForeColor = base.ForeColor;
				_textReducted.ContractedForeColor = base.ForeColor;

				// rajout de l'alignement vertical au centre
				_textFull.RelativeTop = this.Height / 2 - _textFull.AbsoluteBounds.Height / 2;
				_needRecalculateReductedWidget = true;
				_format |= ButtonFormat.Text;
			}
		}

		#endregion

		// -----------------------------------------------------------------------------------------

		#region Event handlers

		/// <summary>
		/// Raises the <see cref="MouseDown"/> event.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">The mouse event data, with widget-relative coordinates</param>
		protected override void OnMouseDown(object sender, CustomMouseEventArgs e)
		{
			try
			{
				if (e.IsUsed || this._isDisposed || !Visible || !Enabled || !this.HitTest(e.X,e.Y))
				{
					return;
				}
			
				Animate();

				if (_needRecalculateReductedWidget)
				{
					RecalculateReductedWidgetPosition();
				}						
				_isPressed = true;				

				// Registering the mouse pressed event to the desktop so it can be propagated to the stack up to the device
				// as long as the widget is pressed
				if (KeyTouchApplication.Desktop.Consumer == null)
				{
					KeyTouchApplication.Desktop.RegisterConsumer(this);
				}
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			base.OnMouseDown(sender, e);			
		}
		
		/// <summary>
		/// Raises the <see cref="MouseUp"/> event.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">The mouse event data, with widget-relative coordinates</param>
		protected override void OnMouseUp(object sender, CustomMouseEventArgs e)
		{
			if (e.IsUsed || !Visible || !Enabled || !this.HitTest(e.X, e.Y))
			{
				return;
			}
			_isPressed = false;
			e.IsUsed = true;

			// Unregistering the mouse pressed event to the desktop so it does not continue to be propagated as the
			// widget is no more pressed
			if (KeyTouchApplication.Desktop.Consumer != null)
			{
				KeyTouchApplication.Desktop.UnregisterConsumer();
			}
			base.OnMouseUp(sender, e);
		}

		#endregion

		// -----------------------------------------------------------------------------------------

		#region support functions

		/// <summary>
		/// Recalculates the reducted widget position.
		/// </summary>
		private void RecalculateReductedWidgetPosition()
		{
			if (_needRecalculateReductedWidget)
			{
				Size deltaBackground = Size.Empty;
				Size deltaDisableBackground = Size.Empty;
				Size deltaIcon = Size.Empty;
				Size deltaText = Size.Empty;
				if ((_format & ButtonFormat.BackGround) == ButtonFormat.BackGround)
				{
					deltaBackground = new Size(_backgroundFull.Width - _backgroundReducted.Width, _backgroundFull.Height - _backgroundReducted.Height);
					_backgroundReducted.RelativeLocation = new Point(_backgroundFull.RelativeLeft + deltaBackground.Width / 2, _backgroundFull.RelativeTop + deltaBackground.Height / 2);
					if (_disableBackgroundFull != null)
					{
						deltaDisableBackground = new Size(_disableBackgroundFull.Width - _disableBackgroundReducted.Width, _disableBackgroundFull.Height - _disableBackgroundReducted.Height);
						_disableBackgroundReducted.RelativeLocation = new Point(_disableBackgroundFull.RelativeLeft + deltaDisableBackground.Width / 2, _disableBackgroundFull.RelativeTop + deltaDisableBackground.Height / 2);
					}
					_needRecalculateReductedWidget = false;
				}
				if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
				{
					deltaIcon = new Size(_iconFull.Width - _iconReducted.Width, _iconFull.Height - _iconReducted.Height);
					// Making the icon image centered with the icon
					if (deltaBackground != Size.Empty)
					{
						_iconReducted.RelativeLocation = new Point(_backgroundReducted.RelativeLeft + _iconFull.RelativeLeft + deltaIcon.Width / 2, _backgroundReducted.RelativeTop + _iconFull.RelativeTop + deltaIcon.Height / 2);
					}
					else
					{
						_iconReducted.RelativeLocation = new Point(_iconFull.RelativeLeft + deltaIcon.Width / 2, _iconFull.RelativeTop + deltaIcon.Height / 2);
					}
					_needRecalculateReductedWidget = false;
				}
				if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
				{
					deltaText = new Size(_textFull.Width - _textReducted.Width, _textFull.Height - _textReducted.Height);
					// Making the text image centered with the icon
					if (deltaBackground != Size.Empty)
					{
						_textReducted.RelativeLocation = new Point(_backgroundReducted.RelativeLeft + _textFull.RelativeLeft + deltaText.Width / 2, _backgroundReducted.RelativeTop + _textFull.RelativeTop + deltaText.Height / 2);
					}
					else
					{
						_textReducted.RelativeLocation = new Point(_textFull.RelativeLeft + deltaText.Width / 2, _textFull.RelativeTop + deltaText.Height / 2);
					}
					_needRecalculateReductedWidget = false;
				}
			}
		}

		/// <summary>
		/// Changes the visibility of the different elements of the widget from reducted to standard format using useful parameter
		/// </summary>
		/// <param name="useFull"></param>
		protected virtual void ChangeVisibility(bool useFull)
		{
			if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
			{
				_iconFull.Visible = useFull;
				_iconReducted.Visible = !useFull;
			}
			if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
			{
				_textFull.Visible = useFull;
				_textReducted.Visible = !useFull;
			}
			if (!this.Enabled && _disableBackgroundFull != null)
			{
				_disableBackgroundFull.Visible = useFull;
				_disableBackgroundReducted.Visible = !useFull;
				if (_backgroundFull != null)
				{
					_backgroundFull.Visible = false;
					_backgroundReducted.Visible = false;
				}
			}
			else
			{
				if (_disableBackgroundFull != null)
				{
					_disableBackgroundFull.Visible = false;
					_disableBackgroundReducted.Visible = false;
				}
				if (_backgroundFull != null)
				{
					_backgroundFull.Visible = useFull;
					_backgroundReducted.Visible = !useFull;
				}
			}
		}

		#endregion

		// -----------------------------------------------------------------------------------------

		#region Methods

		/// <summary>
		/// Draw the widget by drawing the background and text elements on it
		/// </summary>
		/// <param name="gx"></param>
        public override void Draw(Graphics gx)
		{
			if (CanDraw)
			{
				if ((_format & ButtonFormat.BackGround) == ButtonFormat.BackGround)
				{
					_backgroundFull.DrawInternal(gx);
					_backgroundReducted.DrawInternal(gx);
					if (_disableBackgroundFull != null)
					{
						_disableBackgroundFull.DrawInternal(gx);
						_disableBackgroundReducted.DrawInternal(gx);
					}
				}
				if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
				{
					_iconFull.DrawInternal(gx);
					_iconReducted.DrawInternal(gx);
				}
				if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
				{
					_textFull.DrawInternal(gx);
					_textReducted.DrawInternal(gx);
				}
			}
		}

		public void ShowLabel(bool visible)
		{
			if (_textFull != null)
			{
				if (visible)
				{
					_textFull.Visible = _backgroundFull != null ? _backgroundFull.Visible : Visible;
					_textReducted.Visible = _backgroundReducted != null && _backgroundReducted.Visible;
				}
				else
				{
					_textFull.Visible = false;
					_textReducted.Visible = false;
				}
				_ShowLabel = visible;
			}
		}

		/// <summary>
		/// Animates the widget.
		/// </summary>
		public virtual void Animate()
		{
			ChangeVisibility(false);
			_timer.Enabled = true;				
		}

		public void ChangeMode(bool mode)
		{
			foreach (Widget wid in Controls)
			{
				if (wid is ExpandableWidget)
				{
					((ExpandableWidget)wid).RaiseModeChange(mode);
				}
			}
			//Modif specifiquement pour pallier au bug de la modification du texte du bouton alarme
			//Ceci permet de faire en sorte que le label reducted s'efface et que le refresh dessine le label full
			//le bug pourrait être locale à ce type de widget
			if((_format & ButtonFormat.Text) == ButtonFormat.Text)
			{
				_textReducted.Visible = false;
				_textFull.Refresh();
			}
		}

		public override void Dispose()
		{
			if (_timer != null)
			{
				try
				{
					_timer.Tick -= new EventHandler(_timer_Tick);
					_timer.Dispose();
					
				}
				catch (ObjectDisposedException){}
			}

			if ((_format & ButtonFormat.Text) == ButtonFormat.Text)
			{
				_textFull.Dispose();
				_textReducted.Dispose();
			}
			if ((_format & ButtonFormat.Icon) == ButtonFormat.Icon)
			{
				_iconFull.Dispose();
				_iconReducted.Dispose();
			}
			if ((_format & ButtonFormat.BackGround) == ButtonFormat.BackGround)
			{
				_backgroundFull.Dispose();
				_backgroundReducted.Dispose();
				if(_disableBackgroundFull != null)
				{
					_disableBackgroundFull.Dispose();
					_disableBackgroundReducted.Dispose();
				}
			}
			base.Dispose();
		}

		#endregion

		// -----------------------------------------------------------------------------------------
#region Typedef
		protected enum ButtonFormat
		{
			Null = 0x00,
			BackGround = 0x01,
			Icon = 0x2,
			Text = 0x4,
		} 
#endregion
	}
}
