namespace Braroren.KeyTouch
{
  using System;
  using System.Drawing;
  using System.Threading;
  using System.Windows.Forms;
  using System.Runtime.CompilerServices;

  using Braroren.KeyTouch;

  /// <summary>
  /// Represents a KeyTouch widget
  /// </summary>
  public class Widget : IDisposable
  {
    #region Protected Fields

    protected bool _visible = true;
    protected Thread _movingThread;
    protected bool _isPressed;
    protected string _translationKey;
    protected bool _isDisposed;
    protected bool _isStatic;
    protected int _RelativeTop;
    protected int _RelativeLeft;
    protected int _Width;
    protected int _Height;
    #endregion

    #region Private Fields

    private Rectangle _absoluteBounds;
    private Widget _Parent;
    private string _Text = "";
    private Color _foreColor = Color.White;
    private Font _Font;

    #endregion

    #region Public Fields

    /// <summary>
    /// Represents the child widgets in this widget
    /// </summary>
    public WidgetCollection<Widget> Controls;

    #endregion

    public Widget()
    {
      Controls = new WidgetCollection<Widget>(this);
      Enabled = true;
      Font = StyleSheet.Fonts.Arial10R;
      ForeColor = Color.White;
      this.ParentChanged += new EventHandler(ConsumeParentChanged);
      this.BoundChanged += new EventHandler(ConsumeBoundChanged);
      this.CanDraw = true;
    }

    #region Public Events

    /// <summary>
    /// Occurs when bounds are chnaged
    /// </summary>
    public event EventHandler BoundChanged;

    /// <summary>
    /// Occurs when parent is changed
    /// </summary>
    public event EventHandler ParentChanged;

    /// <summary>
    /// Occurs when mouse is up on this widget
    /// </summary>
    public event EventHandler<CustomMouseEventArgs> MouseUp;

    /// <summary>
    /// Occurs when mouse is down on this widget
    /// </summary>
    public event EventHandler<CustomMouseEventArgs> MouseDown;

    /// <summary>
    /// Occurs when mouse is moving on this widget
    /// </summary>
    public event EventHandler<CustomMouseEventArgs> MouseMove;

    #endregion

    #region Public Fields

    public bool CanDraw { get; set; }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets the translation key of the widget
    /// </summary>
    public string TranslationKey
    {
      get
      {
        return _translationKey;
      }

      set
      {
        if (_translationKey != value || Text != KeyTouchApplication.Translation.GetText(value))
        {
          _translationKey = value;
          Text = KeyTouchApplication.Translation.GetText(_translationKey);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value visibility of the widget
    /// </summary>
    public virtual bool Visible
    {
      get
      {
        return _visible;
      }

      set
      {
        if (_visible == value)
          return;

        _visible = value;
      }
    }

    /// <summary>
    /// Gets or sets the text of the widget
    /// </summary>
    public virtual string Text
    {
      get { return _Text; }
      set
      {
        if (_Text == value)
          return;

        _Text = value;
      }
    }

    /// <summary>
    /// Gets or sets the relative top
    /// </summary>
    public virtual int RelativeTop
    {
      get { return _RelativeTop; }
      set
      {
        if (_RelativeTop != value)
        {
          _RelativeTop = value;
          OnBoundChanged(this, new EventArgs());
        }
      }
    }

    /// <summary>
    /// Gets or sets the relative Left
    /// </summary>
    public virtual int RelativeLeft
    {
      get { return _RelativeLeft; }
      set
      {
        if (_RelativeLeft != value)
        {
          _RelativeLeft = value;
          OnBoundChanged(this, new EventArgs());
        }
      }
    }

    /// <summary>
    /// Gets or sets the Width
    /// </summary>
    public virtual int Width
    {
      get { return _Width; }
      set
      {
        if (_Width != value)
        {
          _Width = value;
          OnBoundChanged(this, new EventArgs());
        }
      }
    }

    /// <summary>
    /// Gets or sets the Height
    /// </summary>
    public virtual int Height
    {
      get { return _Height; }
      set
      {
        if (_Height != value)
        {
          _Height = value;
          OnBoundChanged(this, new EventArgs());
        }
      }
    }
    /// <summary>
    /// Gets or sets the relative Location
    /// </summary>
    public Point RelativeLocation
    {
      get { return new Point(_RelativeLeft, _RelativeTop); }
      set
      {
        if (RelativeLocation != value)
        {
          _RelativeTop = value.Y;
          _RelativeLeft = value.X;
          OnBoundChanged(this, new EventArgs());
        }
      }
    }

    /// <summary>
    /// Gets or sets the Size
    /// </summary>
    public Size Size
    {
      get { return new Size(_Width, _Height); }
      set
      {
        if (Equals( Size ,value) == false)
        {
          _Width = value.Width;
          _Height = value.Height;
          OnBoundChanged(this, new EventArgs());
        }
      }
    }

    /// <summary>
    /// Gets or sets the absolute Bounds
    /// </summary>
    public virtual Rectangle AbsoluteBounds
    {
      get { return _absoluteBounds; }
      set
      {
        if (_absoluteBounds != value)
        {
          _absoluteBounds = value;

          if (Parent == null)
          {
            _RelativeTop = value.Top;
            _RelativeLeft = value.Left;
          }
          else
          {
            _RelativeLeft = value.Left - Parent.AbsoluteBounds.Left;
            _RelativeTop = value.Top - Parent.AbsoluteBounds.Top;
          }

          _Height = value.Height;
          _Width = value.Width;

          OnBoundChanged(this, new EventArgs());
        }
      }

    }

    /// <summary>
    /// Gets or sets a value indicating that widget(and it's child widgets) is enable/disable
    /// </summary>
    public virtual bool Enabled { get; set; }


    /// <summary>
    /// Gets or sets the parent of the widget
    /// </summary>
    public Widget Parent
    {
      get
      {
        return _Parent;
      }
      set
      {
        if (_Parent != value)
        {
          _Parent = value;
          OnParentChanged(this, new EventArgs());
        }
      }
    }

    /// <summary>
    /// Gets or sets the Font
    /// </summary>
    public virtual Font Font
    {
      get
      {
        return _Font;
      }
      set
      {
        _Font = value;
      }
    }

    /// <summary>
    /// Gets or sets the ForeColor
    /// </summary>
    public virtual Color ForeColor
    {
      get
      {
        return _foreColor;
      }
      set
      {
        _foreColor = value;
      }
    }

    /// <summary>
    /// Gets or sets the Name of the widget
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the tag
    /// </summary>
    public object Tag { get; set; }

    /// <summary>
    /// Gets a value indicating whether Invoke is required
    /// </summary>
    public bool InvokeRequired
    {
      get { return KeyTouchApplication.Desktop.InvokeRequired; }
    }

    public virtual bool UseDescriptorInBoundCalcul
    {
      get { return false; }
      set { }
    }

    #endregion


    #region Protected Methods

    protected bool GetCursorPos(ref Point lpPoint)
    {
      try
      {
        Point cursorPoint = Cursor.Position;
        Point p = KeyTouchApplication.Desktop.PointToClient(cursorPoint);
        lpPoint = p;
        return true;
      }
      catch
      {
        lpPoint = Point.Empty;
        return false;
      }
    }

    /// <summary>
    /// Refreshes the AbsoluteBounds
    /// </summary>
    internal virtual void RefreshAbsoluteBounds()
    {
      if (!_isDisposed)
      {
        int absLeft = RelativeLeft;
        int absTop = RelativeTop;

        if (Parent != null)
        {
          Widget ancestor = Parent;
          while (ancestor != null)
          {
            absLeft += ancestor.RelativeLeft;
            absTop += ancestor.RelativeTop;
            ancestor = ancestor.Parent;
          }
        }

        _absoluteBounds = new Rectangle(absLeft, absTop, Width, Height);
      }
      else
        _absoluteBounds = Rectangle.Empty;
    }

    /// <summary>
    /// Funtion to be overrided by each module to Consume the Parent Changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected virtual void ConsumeParentChanged(object sender, EventArgs e)
    {
      //desktop not have parent
      if (Parent != null)
      {
        Parent.MouseDown += new EventHandler<CustomMouseEventArgs>(Parent_MouseDown);
        Parent.MouseUp += new EventHandler<CustomMouseEventArgs>(Parent_MouseUp);
        Parent.MouseMove += new EventHandler<CustomMouseEventArgs>(Parent_MouseMove);
        this.OnBoundChanged(this, new EventArgs());
      }
    }

    protected void Parent_MouseDown(object sender, CustomMouseEventArgs e)
    {
      try
      {
        if (e.IsUsed || _isStatic || _isDisposed || !Visible || !Enabled || !this.HitTest(e.X, e.Y))
          return;
      }
      catch (ObjectDisposedException)
      {
        return;
      }

      if (!e.IsUsed)
        this.OnMouseDown(sender, e);
    }

    protected void Parent_MouseMove(object sender, CustomMouseEventArgs e)
    {
      try
      {
        if (!(_isStatic || (!e.IsUsed && !_isDisposed && Visible && Enabled && this.HitTest(e.X, e.Y))))
          return;
      }
      catch (ObjectDisposedException)
      {
        return;
      }

      OnMouseMove(sender, e);
    }

    protected void Parent_MouseUp(object sender, CustomMouseEventArgs e)
    {
      try
      {
        if (_isStatic || (!e.IsUsed && !_isDisposed && Visible && Enabled && this.HitTest(e.X, e.Y)))
          this.OnMouseUp(sender, e);
      }
      catch (ObjectDisposedException)
      {
      }
    }
    
    public virtual void InitializeWidgets()
    {

    }

    #endregion

    #region Protected Methods


    protected virtual void OnMouseDown(object sender, CustomMouseEventArgs e)
    {
      KeyTouchApplication.Desktop.Focus();

      if (MouseDown != null)
        MouseDown(this, e);

    }

    protected virtual void OnMouseMove(object sender, CustomMouseEventArgs e)
    {
      if (MouseMove != null)
        MouseMove(this, e);
    }

    protected virtual void OnMouseUp(object sender, CustomMouseEventArgs e)
    {
      if (MouseUp != null)
        MouseUp(this, e);
    }

    protected virtual void OnBoundChanged(object sender, EventArgs e)
    {
      if (BoundChanged != null)
        BoundChanged(sender, e);
    }

    protected virtual void OnParentChanged(object sender, EventArgs e)
    {
      if (ParentChanged != null)
        ParentChanged(this, e);
    }

    /// <summary>
    /// Funtion to be overrided by each module to Consume the Bound Changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected virtual void ConsumeBoundChanged(object sender, EventArgs e)
    {
      this.RefreshAbsoluteBounds();

      if (Controls != null)
      {
        foreach (Widget widget in Controls)
          widget.OnBoundChanged(widget, e);
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the parent property to null
    /// </summary>
    public void ResetParent()
    {
      if (Parent != null)
      {
        Parent.MouseDown -= Parent_MouseDown;
        Parent.MouseMove -= Parent_MouseMove;
        Parent.MouseUp -= Parent_MouseUp;
        Parent = null;
      }
    }

    /// <summary>
    /// Raises the OnMouseDown event
    /// </summary>
    /// <param name="e"></param>
    public void RaiseOnMouseDown(CustomMouseEventArgs e)
    {
      OnMouseDown(this, e);
    }

    /// <summary>
    /// Raises the OnBoundChange event
    /// </summary>
    public void RaiseOnBoundChange()
    {
      OnBoundChanged(this, new EventArgs());
    }

    /// <summary>
    /// Raises the OnMouseUp event
    /// </summary>
    /// <param name="e"></param>
    public void RaiseOnMouseUp(CustomMouseEventArgs e)
    {
      OnMouseUp(this, e);
    }

    /// <summary>
    /// Raises the OnMouseMove event
    /// </summary>
    /// <param name="e"></param>
    public void RaiseOnMouseMove(CustomMouseEventArgs e)
    {
      OnMouseMove(this, e);
    }

    public virtual void RefreshText()
    {
      if (!string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(TranslationKey))
        Text = KeyTouchApplication.Translation.GetText(TranslationKey);
    }

    /// <summary>
    /// Redraws the widget
    /// </summary>
    public virtual void Refresh()
    {
      if (KeyTouchApplication.Desktop != null)
        KeyTouchApplication.Desktop.DesktopInvalidate(AbsoluteBounds, false);
    }

    /// <summary>
    /// Redraws the widget with a given bounds
    /// </summary>
    /// <param name="bounds"></param>
    public void Refresh(Rectangle bounds)
    {
      KeyTouchApplication.Desktop.DesktopInvalidate(bounds, false);
    }

    public virtual bool HitTest(int x, int y)
    {
      if (Name == "btnBack")
      {
        var tmpRect = new Rectangle(0, 0, AbsoluteBounds.Left + AbsoluteBounds.Width, AbsoluteBounds.Top + AbsoluteBounds.Height);
        return tmpRect.Contains(x, y);
      }
      else
      {
        return AbsoluteBounds.Contains(x, y);
      }
    }

    /// <summary>
    /// Draws the widget
    /// </summary>
    /// <param name="gx"></param>
    public void DrawInternal(Graphics gx)
    {
      if (_visible)
        Draw(gx);
    }

    /// <summary>
    /// Draws the widget
    /// </summary>
    /// <param name="gx"></param>
    public virtual void Draw(Graphics gx)
    {

    }

    /// <summary>
    /// Starts the animation
    /// </summary>
    public virtual void StartAnimation()
    { }

    /// <summary>
    /// Stop the animation
    /// </summary>
    public virtual void StopAnimation()
    { }

    /// <summary>
    /// Gets graphic object
    /// </summary>
    /// <returns></returns>
    public Graphics CreateGraphics()
    {
      try
      {
        if (KeyTouchApplication.Desktop != null && !KeyTouchApplication.Desktop.IsDisposed)
          return KeyTouchApplication.Desktop.CreateGraphics();
        else
          return null;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Executes delegate in the thread context of the Desktop
    /// </summary>
    /// <param name="d"></param>
    public void Invoke(Delegate d)
    {
      if (KeyTouchApplication.Desktop != null)
        KeyTouchApplication.Desktop.Invoke(d);
    }

    /// <summary>
    /// This approach is used to not consume mouse event in parent in static widgets
    /// </summary>
    public void ResetConsumeMouse()
    {
      if (Parent == null)
      {
        //UnConsume
        MouseDown -= Parent_MouseDown;
        MouseMove -= Parent_MouseMove;
        MouseUp -= Parent_MouseUp;
      }
    }

    /// <summary>
    /// Disposes the widget
    /// </summary>
    public virtual void Dispose()
    {
      if (!_isDisposed)
      {
        BoundChanged -= ConsumeBoundChanged;

        if (Parent != null)
        {
          Parent.MouseDown -= Parent_MouseDown;
          Parent.MouseUp -= Parent_MouseUp;
          Parent.MouseMove -= Parent_MouseMove;
          ParentChanged -= ConsumeParentChanged;

          ResetParent();
        }

        _isDisposed = true;
      }
    }

    #endregion

  }
}
