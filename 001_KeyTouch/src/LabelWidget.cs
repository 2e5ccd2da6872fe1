/*
 * Lays out and draws a translated text label that has its own font, colour, alignment and
 * visibility for an expanded and a contracted mode. The main constructor copies the descriptor,
 * builds the fonts in InitializeWidgets, then calls CalculateTextPositionAndSize. That method
 * measures the text and passes the sizes to CalculateSize, which grows the stored size in Expand
 * layout and clamps the text otherwise, and then to CalculatePosition for the alignment offsets.
 * Sizes come from the descriptor's Graph dimensions when UseDescriptorInBoundCalcul is set, and
 * from the widget's own Width and Height otherwise. Language, text, descriptor and bound changes
 * all re-run the measurement, and Draw paints the text only in the modes the descriptor shows.
 */
using System;
using System.Drawing;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Cette classe contient tout les elements propre au composant Label
    /// </summary>
    public class LabelWidget : ExpandableWidget, IWidgetParameter
    {
        #region Variables

        #region Variables Privees


        /// <summary>
        /// Conteneur des informations propres au composant Label
        /// </summary>
        private LabelDescriptor _descriptor;

        /// <summary>
        /// Starts true only for the Expand layout; CalculateTextPositionAndSize re-evaluates it
        /// only while it is false, turning it on when the relevant width or height is zero, and
        /// nothing here turns it back off.
        /// </summary>
        private bool _autoSize;

        /// <summary>
        /// Police du composant en mode etendu
        /// </summary>
        private Font _expandedFont;

        /// <summary>
        /// Couleur de la police du composant en mode etendu
        /// </summary>
        private Color _expandedForeColor;

        /// <summary>
        /// Couleur de la police du composant en mode contracte
        /// </summary>
        private Color _contractedForeColor;

        /// <summary>
        /// Police du composant en mode contracte
        /// </summary>
        private Font _contractedFont;
        /// <summary>
        /// Selects how the text fits its bounds: Expand grows the stored size to the measured text,
        /// while Clip and Wrap keep the size and clamp the measured text to it.
        /// </summary>
        private LabelLayout _layout;

        /// <summary>
        /// Expanded-mode text rectangle relative to the widget, rebuilt on each measurement and
        /// widened by one pixel on each side.
        /// </summary>
        private Rectangle _writableExpandBound;

        /// <summary>
        /// Contracted-mode counterpart of _writableExpandBound, built the same way.
        /// </summary>
        private Rectangle _writableContractBound;

        /// <summary>
        /// When true, sizing and alignment read and write the descriptor's Graph dimensions; when
        /// false, they use the widget's own Width and Height.
        /// </summary>
        private bool _UseDescriptorInBoundCalcul;

        #endregion
        #endregion Variables

        #region Propriétés

        /// <summary>
        /// Accéde aux informations propres au composant Label
        /// </summary>
        public override BaseDescriptor ExpandableDescriptor
        {
            get
            {
                // Exposes the label descriptor as its base type, so the sizing code can use the
                // shared Graph fields.
                return _descriptor;
            }
        }

        /// <summary>
        /// Couleur de la police du composant en mode etendu
        /// </summary>
        public Color ExpandedForeColor
        {
            get
            {
                return _expandedForeColor;
            }
            set
            {
                // The value is only stored; nothing is re-measured, so the change appears at the
                // next draw in expanded mode.
                if (_expandedForeColor != value)
                {
                    _expandedForeColor = value;
                }
            }
        }

        /// <summary>
        /// Couleur de la police du composant en mode contracte
        /// </summary>
        public Color ContractedForeColor
        {
            get
            {
                return _contractedForeColor;
            }
            set
            {
                if (_contractedForeColor != value)
                {
                    _contractedForeColor = value;

                }
            }
        }

        public LabelLayout LabelLayout
        {
            get
            {
                return _layout;
            }
            set
            {
                // Changing the layout does not re-measure; the new fit rule applies at the next
                // CalculateTextPositionAndSize.
                if (_layout != value)
                {
                    _layout = value;
                }
            }
        }

        /// <summary>
        /// Acces au valeur du texte.
        /// </summary>
        public override string Text
        {
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    // Before loading only the text is stored; once loaded, the text is re-measured
                    // first so that the bounds refresh sees the new size.
                    if (isloaded)
                    {
                        CalculateTextPositionAndSize();
                        base.RefreshAbsoluteBounds();
                    }
                }
            }
            get
            {
                return base.Text;
            }
        }
        /// <summary>
        /// Accède à la valeur de la police.
        /// </summary>
        public override Font Font
        {
            set
            {
                // Sets both mode fonts to the same value, so the label stops changing font between
                // modes until InitializeWidgets rebuilds the fonts from the descriptor.
                if (base.Font != value)
                {
                    _expandedFont = value;
                    _contractedFont = value;
                    if (isloaded)
                        CalculateTextPositionAndSize();
                }
            }
            get
            {
                // Returns the font of the current mode, which can be null if that mode is hidden,
                // because InitializeWidgets creates fonts only for the modes that are shown.
                if (IsExpanded)
                {
                    return _expandedFont;
                }

                return _contractedFont;
            }
        }
        /// <summary>
        /// Couleur de la couleur de la police.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                // The getter ignores the base colour and returns the current mode's colour; the
                // setter writes only to the base.
                if (IsExpanded)
                {
                    return _expandedForeColor;
                }

                return _contractedForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Identifiant du descripteur
        /// </summary>
        public string DescriptorId
        {
            get
            {
                // With no descriptor this returns an empty string rather than null.
                if (_descriptor == null)
                    return string.Empty;

                return _descriptor.LabelID;
            }
        }

        public override bool UseDescriptorInBoundCalcul
        {
            get
            {
                return _UseDescriptorInBoundCalcul;
            }
            set
            {
                // Recalculates only on a real change, using whatever fonts exist at that moment.
                if (_UseDescriptorInBoundCalcul != value)
                {
                    _UseDescriptorInBoundCalcul = value;
                    CalculateTextPositionAndSize();
                }
            }
        }

        #endregion

        #region Methodes
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public LabelWidget()
            : this(LabelDescriptor.Default)
        {
        }

        /// <summary>
        /// Uses the default descriptor with the given layout; only the Expand layout turns
        /// auto-size on.
        /// </summary>
        public LabelWidget(LabelLayout layout)
            : this(LabelDescriptor.Default, layout)
        {
        }

        /// <param name="descriptor">Informations propres au composant Label</param>
        public LabelWidget(LabelDescriptor descriptor)
            : this(descriptor, LabelLayout.Expand)
        {

        }

        /// <summary>
        /// Cree le widget en utilisant le descripteur passe en parametre.
        /// </summary>
        /// <param name="descriptor"></param>
        public LabelWidget(LabelDescriptor descriptor, LabelLayout layout)
        {
            _layout = layout;
            _autoSize = (layout == LabelLayout.Expand);
            _descriptor = descriptor;
            base.TranslationKey = descriptor.Label;
            // The initial size is the descriptor's expanded size, and it is used for both modes.
            this._Height = _descriptor.GraphExpandHeight;
            this._Width = _descriptor.GraphExpandWidth;
            // The handler is removed in Dispose, so each label must be disposed before it stops
            // receiving language changes.
            KeyTouchApplication.Translation.LanguageChanged += new EventHandler(Translation_LanguageChanged);
            // Fonts must exist before measuring, because CalculateTextPositionAndSize does nothing
            // without a contracted font.
            this.InitializeWidgets();
            this.CalculateTextPositionAndSize();
        }

        /// <summary>
        /// Cree le widget à la position indique
        /// Il est ensuite redimensionne et positionne.
        /// </summary>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        public LabelWidget(int positionX, int positionY, LabelAlign labelAlign)
        {

            // Both modes get the same alignment and origin; the width and height start from the
            // descriptor defaults.
            LabelDescriptor descriptor = LabelDescriptor.Default;
            // Contracte
            descriptor.ContractedLabelAlign = labelAlign;
            descriptor.GraphContractX = positionX;
            descriptor.GraphContractY = positionY;
            // Expande
            descriptor.ExpandedLabelAlign = labelAlign;
            descriptor.GraphExpandX = positionX;
            descriptor.GraphExpandY = positionY;

            this._descriptor = descriptor;
            base.TranslationKey = descriptor.Label;

            // Setting the property rather than the field triggers a measurement, while the fonts
            // are created only afterwards by InitializeWidgets.
            this.UseDescriptorInBoundCalcul = true;

            this.InitializeWidgets();
            KeyTouchApplication.Translation.LanguageChanged += new EventHandler(Translation_LanguageChanged);
        }
        /// <summary>
        /// Crée le composant à partir des informations contenues dans le descripteur.
        /// </summary>
        public override void InitializeWidgets()
        {
            // Fonts and colours are built only for the modes the descriptor shows; a hidden mode
            // keeps its previous font and colour, or none at first.
            if (_descriptor.ShowOnExpandedMode)
            {
                // The font family is fixed to Arial; only the size and the bold style come from
                // the descriptor.
                _expandedFont = new Font("Arial", _descriptor.ExpandedFontSize, (_descriptor.ExpandedFontIsBold ? FontStyle.Bold : FontStyle.Regular));
                // The three-argument Color.FromArgb gives an opaque colour, with alpha 255, from
                // the descriptor's red, green and blue values.
                _expandedForeColor = Color.FromArgb((int)_descriptor.ExpandedFontColorR, (int)_descriptor.ExpandedFontColorG, (int)_descriptor.ExpandedFontColorB);

            }

            if (_descriptor.ShowOnContractedMode)
            {
                _contractedFont = new Font("Arial", _descriptor.ContractedFontSize, (_descriptor.ContractedFontIsBold ? FontStyle.Bold : FontStyle.Regular));
                _contractedForeColor = Color.FromArgb((int)_descriptor.ContractedFontColorR, (int)_descriptor.ContractedFontColorG, (int)_descriptor.ContractedFontColorB);
            }
        }

        public override void RaiseDescriptorChange()
        {
            // Fonts are rebuilt before measuring so that the new sizes use the new descriptor.
            this.InitializeWidgets();
            this.CalculateTextPositionAndSize();
        }

        internal override void RefreshAbsoluteBounds()
        {
            // Base bounds are refreshed first, then the text is re-measured against them;
            // CalculateSize calls the base method directly, so this override does not recurse.
            base.RefreshAbsoluteBounds();
            this.CalculateTextPositionAndSize();
        }

        public void CalculateTextPositionAndSize()
        {


            // Temporary Graphics used only for measuring; the finally block releases it on every
            // path, including the early return.
            Graphics gx = CreateGraphics();
            try
            {
                // Without a Graphics, text or contracted font nothing is updated; a missing
                // expanded font just gives an empty expanded size.
                if (gx != null && this.Text != null && this._contractedFont != null)
                {
                    Size sizeContract;
                    Size sizeExpanded;
                    try
                    {
                        sizeContract = gx.MeasureString(Text, _contractedFont).ToSize();
                        sizeExpanded = (_expandedFont != null) ? gx.MeasureString(Text, _expandedFont).ToSize() : Size.Empty;
                    }
                    catch (ObjectDisposedException ex)
                    {
                        // If a font was disposed during measurement, the work is abandoned and the
                        // previous bounds stay as they were.
                        KeyTouchApplication.Log(ex.ToString());
                        return;
                    }

                    int heightContract = sizeContract.Height;
                    // SizeF.ToSize truncates, so a measured width of 40.6 becomes 40 and then 41
                    // here, which gives back the lost fraction.
                    int widthContract = sizeContract.Width+1;//+1 pour corriger les bugs d'arrondie[Non testé]

                    int heightExpanded = sizeExpanded.Height;
                    // Same correction; with no expanded font the width becomes 0 + 1 = 1.
                    int widthExpanded = sizeExpanded.Width + 1;

                    int xContract = 0;
                    int yContract = 0;

                    int xExpanded = 0;
                    int yExpanded = 0;

                    // Auto-size uses the expanded Graph dimensions when the label is expanded and
                    // that mode is shown, and otherwise the contracted ones if that mode is shown;
                    // if neither applies, it stays false.
                    if (!_autoSize)
                    {
                        if (UseDescriptorInBoundCalcul)
                        {
                            if (IsExpanded && ExpandableDescriptor.ShowOnExpandedMode)
                            {
                                _autoSize = (ExpandableDescriptor.GraphExpandHeight == 0 || ExpandableDescriptor.GraphExpandWidth == 0);
                            }
                            else if (ExpandableDescriptor.ShowOnContractedMode)
                            {
                                _autoSize = (ExpandableDescriptor.GraphContractHeight == 0 || ExpandableDescriptor.GraphContractWidth == 0);
                            }
                            //Cherche a voir si on doit calculer la taille en quel mode !
                        }
                        else
                        {
                            // Without the descriptor, a zero widget width or height counts as
                            // having no fixed size.
                            _autoSize = (Height == 0 || Width == 0);
                        }
                    }

                    // Sizes are settled first because CalculatePosition aligns against descriptor
                    // widths that CalculateSize may have enlarged and text widths it may have
                    // clamped.
                    CalculateSize(ref heightContract, ref widthContract, ref widthExpanded, ref heightExpanded);
                    CalculatePosition(ref xContract, ref xExpanded, widthContract, widthExpanded);

                    _writableContractBound = new Rectangle(xContract, yContract, widthContract, heightContract);
                    // Inflate(1, 0) moves x left by 1 and adds 2 to the width: (30, 0, 41, 16)
                    // becomes (29, 0, 43, 16).
                    _writableContractBound.Inflate(1, 0);

                    _writableExpandBound = new Rectangle(xExpanded, yExpanded, widthExpanded, heightExpanded);
                    _writableExpandBound.Inflate(1, 0);
                }
            }
            finally
            {
                if (gx != null)
                    gx.Dispose();
            }
        }

        /// <summary>
        /// Expand grows the stored dimensions to fit the text and never shrinks them; the other
        /// layouts leave the stored dimensions alone and clamp the measured sizes instead, so a
        /// 120-pixel text in an 80-pixel descriptor width becomes 80.
        /// </summary>
        private void CalculateSize(ref int heightContract, ref int widthContract, ref int widthExpanded, ref int heightExpand)
        {
            bool needToRefreshAbsoluteBound = false;

            if (LabelLayout == LabelLayout.Expand)
            {
                if (UseDescriptorInBoundCalcul)
                {
                    if (heightContract > ExpandableDescriptor.GraphContractHeight)
                    {
                        needToRefreshAbsoluteBound = true;
                        ExpandableDescriptor.GraphContractHeight = heightContract;
                    }

                    if (widthContract > ExpandableDescriptor.GraphContractWidth)
                    {
                        needToRefreshAbsoluteBound = true;
                        ExpandableDescriptor.GraphContractWidth = widthContract;
                    }

                    if (heightExpand > ExpandableDescriptor.GraphExpandHeight)
                    {
                        needToRefreshAbsoluteBound = true;
                        ExpandableDescriptor.GraphExpandHeight = heightExpand;
                    }

                    if (widthExpanded > ExpandableDescriptor.GraphExpandWidth)
                    {
                        needToRefreshAbsoluteBound = true;
                        ExpandableDescriptor.GraphExpandWidth = widthExpanded;
                    }
                }
                else
                {
                    // Without the descriptor, only the contracted measurement can enlarge the
                    // widget; the expanded sizes stay as measured.
                    if (heightContract > Height)
                    {
                        needToRefreshAbsoluteBound = true;
                        this._Height = heightContract;
                    }

                    if (widthContract > Width)
                    {
                        needToRefreshAbsoluteBound = true;
                        this._Width = widthContract;
                    }
                }
            }
            else
            {
                if (UseDescriptorInBoundCalcul)
                {
                    if (heightContract > ExpandableDescriptor.GraphContractHeight)
                    {
                        heightContract = ExpandableDescriptor.GraphContractHeight;
                    }
                    if (widthContract > ExpandableDescriptor.GraphContractWidth)
                    {
                        widthContract = ExpandableDescriptor.GraphContractWidth;
                    }

                    if (heightExpand > ExpandableDescriptor.GraphExpandHeight)
                    {
                        heightExpand = ExpandableDescriptor.GraphExpandHeight;
                    }

                    if (widthExpanded > ExpandableDescriptor.GraphExpandWidth)
                    {
                        widthExpanded = ExpandableDescriptor.GraphExpandWidth;
                    }
                }
                else
                {
                    if (heightContract > Height)
                    {
                        heightContract = _Height;
                    }

                    if (widthContract > Width)
                    {
                        widthContract = _Width;
                    }

                    if (heightExpand > Height)
                    {
                        heightExpand = _Height;
                    }

                    if (widthExpanded > Width)
                    {
                        widthExpanded = _Width;
                    }
                }
            }

            // One refresh covers any number of enlarged dimensions; the base version is called so
            // that this class's override does not re-enter CalculateTextPositionAndSize.
            if (needToRefreshAbsoluteBound)
            {
                base.RefreshAbsoluteBounds();
            }
        }

        /// <summary>
        /// Computes left offsets inside the label from the alignment and the available width; a
        /// hidden mode keeps its offset of 0.
        /// </summary>
        private void CalculatePosition(ref int xContract, ref int xExpand, int widthContract, int widthExpand)
        {
            if (UseDescriptorInBoundCalcul)
            {
                if (ExpandableDescriptor.ShowOnContractedMode)
                {
                    switch (_descriptor.ContractedLabelAlign)
                    {
                        case LabelAlign.left:
                            xContract = 0;
                            break;
                        case LabelAlign.center:
                            // The halves are integer divisions: a width of 100 and a text width of
                            // 41 give 50 - 20 = 30.
                            xContract = ExpandableDescriptor.GraphContractWidth / 2 - widthContract / 2;
                            break;
                        case LabelAlign.right:
                            // Right alignment: a width of 100 and a text width of 41 give 59.
                            xContract = ExpandableDescriptor.GraphContractWidth - widthContract;
                            break;
                    }
                }

                if (ExpandableDescriptor.ShowOnExpandedMode)
                {
                    switch (_descriptor.ExpandedLabelAlign)
                    {
                        case LabelAlign.left:
                            xExpand = 0;
                            break;
                        case LabelAlign.center:
                            xExpand = ExpandableDescriptor.GraphExpandWidth / 2 - widthExpand / 2;
                            break;
                        case LabelAlign.right:
                            xExpand = ExpandableDescriptor.GraphExpandWidth - widthExpand;
                            break;
                    }
                }


            }
            else
            {
                if (ExpandableDescriptor != null)
                {
                    if (ExpandableDescriptor.ShowOnContractedMode)
                    {
                        switch (_descriptor.ContractedLabelAlign)
                        {
                            case LabelAlign.left:
                                xContract = 0;
                                break;
                            case LabelAlign.center:
                                // Same alignment rules, measured against the widget's Width for
                                // both modes.
                                xContract = Width / 2 - widthContract / 2;
                                break;
                            case LabelAlign.right:
                                xContract = Width - widthContract;
                                break;
                        }
                    }

                    if (ExpandableDescriptor.ShowOnExpandedMode)
                    {
                        switch (_descriptor.ExpandedLabelAlign)
                        {
                            case LabelAlign.left:
                                xExpand = 0;
                                break;
                            case LabelAlign.center:
                                xExpand = Width / 2 - widthExpand / 2;
                                break;
                            case LabelAlign.right:
                                xExpand = Width - widthExpand;
                                break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Dessine le texte.
        /// </summary>
        /// <param name="gx"></param>
        public void DrawText(Graphics gx)
        {
            // The alignment follows the current mode's setting; the three layouts differ only in
            // their format flags.
            StringFormat drawFormat = new StringFormat();

            if (!IsExpanded)
            {
                switch (_descriptor.ContractedLabelAlign)
                {
                    case LabelAlign.left:
                        drawFormat.Alignment = StringAlignment.Near;
                        break;
                    case LabelAlign.center:
                        drawFormat.Alignment = StringAlignment.Center;
                        break;
                    case LabelAlign.right:
                        drawFormat.Alignment = StringAlignment.Far;
                        break;
                }
            }
            else
            {
                switch (_descriptor.ExpandedLabelAlign)
                {
                    case LabelAlign.left:
                        drawFormat.Alignment = StringAlignment.Near;
                        break;
                    case LabelAlign.center:
                        drawFormat.Alignment = StringAlignment.Center;
                        break;
                    case LabelAlign.right:
                        drawFormat.Alignment = StringAlignment.Far;
                        break;
                }
            }


            // Wrap keeps the default wrapping inside AbsoluteBounds, Clip turns wrapping off so
            // text past the bounds is cut, and Expand turns clipping off so text may draw outside
            // them.
            switch (_layout)
            {
                case LabelLayout.Wrap:
                    // Text is drawn into AbsoluteBounds with the current mode's colour and font,
                    // not into the writable bounds.
                    using (Brush brush = new SolidBrush(this.ForeColor))
                    {
                        gx.DrawString(Text, this.Font, brush, AbsoluteBounds, drawFormat);
                    }

                    break;
                case LabelLayout.Clip:
                    drawFormat.FormatFlags = StringFormatFlags.NoWrap;
                    using (Brush brush = new SolidBrush(this.ForeColor))
                    {
                        gx.DrawString(Text, this.Font, brush, AbsoluteBounds, drawFormat);
                    }
                    break;
                case LabelLayout.Expand:
                    drawFormat.FormatFlags = StringFormatFlags.NoClip;
                    using (Brush brush = new SolidBrush(this.ForeColor))
                    {
                        gx.DrawString(Text, this.Font, brush, AbsoluteBounds, drawFormat);
                    }
                    break;
            }


        }

        /// <summary>
        /// Accueille les événements.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Translation_LanguageChanged(object sender, EventArgs e)
        {
            // Fetches the translation again and re-measures it.
            RefreshText();
        }

        /// <summary>
        /// Réinitialise le composant.
        /// </summary>
        public void RefreshParameterValue()
        {
            if (_descriptor != null)
            {
                // Re-reads the label key from the descriptor and re-measures; with no descriptor
                // nothing happens.
                this.TranslationKey = _descriptor.Label;
                this.CalculateTextPositionAndSize();
            }
        }


        public override void RefreshText()
        {
            // Measuring after the base refresh means the measurement sees whatever text that
            // refresh set.
            base.RefreshText();
            CalculateTextPositionAndSize();
        }

        /// <summary>
        /// Dessine le texte.
        /// </summary>
        /// <param name="gx"></param>
        public override void Draw(Graphics gx)
        {
            // Draws only when the base allows it and the descriptor shows the current mode.
            if (CanDraw)
            {
                if (IsExpanded)
                {
                    if (_descriptor.ShowOnExpandedMode)
                    {
                        DrawText(gx);
                    }
                }
                else
                {
                    if (_descriptor.ShowOnContractedMode)
                        DrawText(gx);
                }
            }

        }

        public override void Dispose()
        {
            base.Dispose();
            if (KeyTouchApplication.Translation != null)
            {
                // A new delegate for the same instance and method compares equal, so this removes
                // the subscription added in the constructor.
                KeyTouchApplication.Translation.LanguageChanged -= new EventHandler(Translation_LanguageChanged);
            }
        }

        public override void RaiseModeChange(bool mode)
        {
            if (mode)
            {
                // The colour is written before IsExpanded changes.
                ForeColor = _expandedForeColor;
            }
            else
            {
                ForeColor = _contractedForeColor;
            }
            IsExpanded = mode;
        }
        #endregion
    }
}
