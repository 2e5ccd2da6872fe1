/*
 * An on-screen popup keyboard: it lays out a grid of key buttons from a fixed label list, collects
 * typed characters in a label, and closes with OK, Error or Cancel. Input arrives three ways: taps
 * on key buttons, a low-level keyboard hook (OnKeyDown and OnKeyUp, which also handle Alt plus
 * numpad codes, dead-key accents and a right-Control mode that cycles accented variants), and
 * characters passed to OnKeyHookDown. Every typed character goes through SetText, which enforces
 * the length limit, the optional restricted character set and the pixel width limit. The shared
 * _capitalState value and the flags on each button decide whether keys show lower case, upper case
 * or accented variants. Show assigns the callback, the starting text and the font that SetText
 * measures with.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using KeyboardHook;

namespace Braroren.KeyTouch
{
	/// <summary>
	/// Each button is stored under a distinct Keys value in _buttonWidgets, because Dictionary.Add
	/// throws if the same Keys value is added twice.
	/// </summary>
	public class KeyboardWidget : PopupWidget
	{
		/// <summary>
		/// Set to 15 by the constructor. Key_MouseDown, SetText and OnKeyHookDown check it, and no
		/// Show overload resets it, so a value given to one Show call carries over to later calls.
		/// </summary>
		public int MaxLength
		{
			get;
			set;
		}

		/// <summary>
		/// Checked only when OK is pressed; shorter text closes with PopupResult.Error and sets
		/// LastError.
		/// </summary>
		public int MinLength
		{
			get;
			set;
		}

		/// <summary>
		/// A limit in pixels, measured in SetText with _widgetFont. The constructor's value of -1
		/// turns the width check off.
		/// </summary>
		public int MaxWidth
		{
			get;
			set;
		}

		/// <summary>
		/// Show resets it to empty; only OkBtn_MouseDown sets it, when the text is shorter than
		/// MinLength.
		/// </summary>
		public string LastError
		{
			get;
			private set;
		}

		public string Text
		{
			get
			{
				return this._textbox.Text;
			}
		}

		/// <summary>
		/// Lets hook events find the on-screen button for a physical key, and lets shift handling
		/// update the icon stored under Keys.Shift.
		/// </summary>
		private Dictionary<Keys, KeyboardWidget.KeyButton> _buttonWidgets;

		/// <summary>
		/// When true, SetText accepts a character only if its upper-case string is one of the key
		/// labels in _translationKeys, or if it is a space.
		/// </summary>
		private bool _isLimited;

		/// <summary>
		/// Key labels in layout order. InitializeWidgets uses each label's index to place it in a
		/// row, and SetText uses the list as the allowed set when _isLimited is true.
		/// </summary>
		private List<string> _translationKeys;

		/// <summary>
		/// Pending keystrokes of an Alt plus numpad sequence or a dead-key composition. The first
		/// entry is the starter (Alt or the dead key). While the list is non-empty, OnKeyDown types
		/// nothing itself.
		/// </summary>
		private List<KeyHookEventArgs> _history;

		/// <summary>
		/// Maps each dead key to pairs of (base letter, accented letter). A lookup that finds no
		/// pair returns the default pair, whose Value is '\0'.
		/// </summary>
		private Dictionary<char, List<KeyValuePair<char, char>>> _dead;

		protected LabelWidget _textbox;

		private LabelWidget _errorLabel;

		private Action _callback;

		private Font _widgetFont;

		/// <summary>
		/// Hook events treat a space KeyChar as "no character". A real space is typed only when
		/// KeyCode is Space, and spaces are skipped when Alt-code digits are collected.
		/// </summary>
		private static readonly char CharEmpty = ' ';

		/// <summary>
		/// True while right Control is held. OnKeyDown types nothing, and key-ups choose and cycle
		/// activeButton instead.
		/// </summary>
		private bool inSpecialMode;

		private KeyboardHookProvider _keyboardHook;

		/// <summary>
		/// The button whose accented variants are being cycled in right-Control mode. When right
		/// Control is released, its MouseDown is raised so its current label is typed.
		/// </summary>
		private KeyboardWidget.KeyButton activeButton;

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				// Acts only when the value changes, so the desktop hook is not enabled or disabled
				// twice.
				if (base.Visible != value)
				{
					base.Visible = value;
					// Each child's Visible setter also runs KeyButton.InitializeWidgets, which
					// clears its modifier flags and resets its variant index.
					foreach (Widget widget in this.Controls)
					{
						widget.Visible = value;
					}
					if (value)
					{
						// Rebuilt on each show so the Validate and Cancel labels come from the
						// translation again. The Return and EraseEof buttons are given the same
						// texts below, so the list and the buttons stay in step.
						this._translationKeys = new List<string>
						{
							"1",
							"2",
							"3",
							"4",
							"5",
							"6",
							"7",
							"8",
							"9",
							"0",
							"A",
							"Z",
							"E",
							"R",
							"T",
							"Y",
							"U",
							"I",
							"O",
							"P",
							"Q",
							"S",
							"D",
							"F",
							"G",
							"H",
							"J",
							"K",
							"L",
							"M",
							"W",
							"X",
							"C",
							"V",
							"B",
							"N",
							".",
							"_",
							"-",
							"img:keyboardShiftState1.png",
							"img:keyboardDelete.png",
							"img:keyboardSpace.png",
							"img:keyboardBack.png",
							global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Validate"),
							global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Cancel")
						};
						if (this._buttonWidgets.ContainsKey(Keys.Return))
						{
							this._buttonWidgets[Keys.Return].Text = global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Validate");
						}
						if (this._buttonWidgets.ContainsKey(Keys.EraseEof))
						{
							this._buttonWidgets[Keys.EraseEof].Text = global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Cancel");
						}
					}
					// The desktop-level hook follows visibility: it is on while the keyboard is
					// shown and off once it is hidden.
					if (value)
					{
						KeyTouchApplication.Desktop.EnableHook();
					}
					else
					{
						KeyTouchApplication.Desktop.DisableHook();
					}
				}
			}
		}

		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			
			set
			{
				// The hook is created on the first change, and its Enabled flag then follows the
				// widget's.
				if (base.Enabled != value)
				{
					base.Enabled = value;
					if (this._keyboardHook == null)
					{
						this.AddHock();
					}
					this._keyboardHook.Enabled = value;
				}
			}
		}

		public KeyboardWidget()
		{
			// Defaults: at most 15 characters and no pixel width limit.
			this.MaxLength = 15;
			this.MaxWidth = -1;
			// The background image sets the widget size. Size must be set before
			// InitializeWidgets, because each row is centred using Width.
			this._backgroundImage = ResourceManager.GetAlphaImage(KeyTouchApplication.WallpaperDirectory + "D000.png");
			this.Size = ResourceManager.GetAlphaImageSize(this._backgroundImage);
			// Hiding touches only Controls and the desktop hook, not _buttonWidgets, which is
			// created on the next line.
			this.Visible = false;
			this._buttonWidgets = new Dictionary<Keys, KeyboardWidget.KeyButton>();
			this.InitializeWidgets();
			// One descriptor gives black bold text to both the text box and the error label.
			LabelDescriptor labelDescriptor = LabelDescriptor.Default;
			labelDescriptor.ContractedFontColorB = 0u;
			labelDescriptor.ContractedFontColorG = 0u;
			labelDescriptor.ContractedFontColorR = 0u;
			labelDescriptor.ExpandedFontColorB = 0u;
			labelDescriptor.ExpandedFontColorG = 0u;
			labelDescriptor.ExpandedFontColorR = 0u;
			labelDescriptor.ContractedFontIsBold = true;
			labelDescriptor.ExpandedFontIsBold = true;
			this._textbox = new LabelWidget(labelDescriptor, LabelLayout.Clip);
			this._textbox.UseDescriptorInBoundCalcul = true;
			this._errorLabel = new LabelWidget(labelDescriptor, LabelLayout.Clip);
			// The text box is centred horizontally: X = Width / 2 - width / 2. For a
			// 272-pixel-wide widget in portrait this is 136 - 115 = 21.
			if (KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait)
			{
				labelDescriptor.GraphContractHeight = 30;
				labelDescriptor.GraphContractWidth = 230;
				labelDescriptor.GraphContractX = this.Width / 2 - labelDescriptor.GraphContractWidth / 2;
				labelDescriptor.GraphContractY = 76;
			}
			else
			{
				labelDescriptor.GraphContractHeight = 30;
				labelDescriptor.GraphContractWidth = 400;
				labelDescriptor.GraphContractX = this.Width / 2 - labelDescriptor.GraphContractWidth / 2;
				labelDescriptor.GraphContractY = 13;
			}
			// The expanded geometry is the same as the contracted one, so the box does not move or
			// resize between the two states.
			labelDescriptor.GraphExpandHeight = labelDescriptor.GraphContractHeight;
			labelDescriptor.GraphExpandWidth = labelDescriptor.GraphContractWidth;
			labelDescriptor.GraphExpandX = labelDescriptor.GraphContractX;
			labelDescriptor.GraphExpandY = labelDescriptor.GraphContractY;
			this._textbox.Text = string.Empty;
			this._history = new List<KeyHookEventArgs>();
			// Dead-key tables used by OnKeyUp. A letter with no entry in the table makes OnKeyUp
			// type the dead key and the letter as two separate characters.
			this._dead = new Dictionary<char, List<KeyValuePair<char, char>>>();
			this._dead.Add('`', new List<KeyValuePair<char, char>>
			{
				new KeyValuePair<char, char>('a', 'à'),
				new KeyValuePair<char, char>('e', 'è'),
				new KeyValuePair<char, char>('i', 'ì'),
				new KeyValuePair<char, char>('o', 'ò'),
				new KeyValuePair<char, char>('u', 'ù'),
				new KeyValuePair<char, char>('A', 'À'),
				new KeyValuePair<char, char>('E', 'È'),
				new KeyValuePair<char, char>('I', 'Ì'),
				new KeyValuePair<char, char>('O', 'Ò'),
				new KeyValuePair<char, char>('U', 'Ù')
			});
			this._dead.Add('´', new List<KeyValuePair<char, char>>
			{
				new KeyValuePair<char, char>('a', 'á'),
				new KeyValuePair<char, char>('e', 'é'),
				new KeyValuePair<char, char>('i', 'í'),
				new KeyValuePair<char, char>('o', 'ó'),
				new KeyValuePair<char, char>('u', 'ú'),
				new KeyValuePair<char, char>('y', 'ý'),
				new KeyValuePair<char, char>('A', 'Á'),
				new KeyValuePair<char, char>('E', 'É'),
				new KeyValuePair<char, char>('I', 'Í'),
				new KeyValuePair<char, char>('O', 'Ó'),
				new KeyValuePair<char, char>('U', 'Ú'),
				new KeyValuePair<char, char>('Y', 'Ý')
			});
			this._dead.Add('^', new List<KeyValuePair<char, char>>
			{
				new KeyValuePair<char, char>('a', 'â'),
				new KeyValuePair<char, char>('e', 'ê'),
				new KeyValuePair<char, char>('i', 'î'),
				new KeyValuePair<char, char>('o', 'ô'),
				new KeyValuePair<char, char>('u', 'û'),
				new KeyValuePair<char, char>('A', 'Â'),
				new KeyValuePair<char, char>('E', 'Ê'),
				new KeyValuePair<char, char>('I', 'Î'),
				new KeyValuePair<char, char>('O', 'Ô'),
				new KeyValuePair<char, char>('U', 'Û')
			});
			this._dead.Add('~', new List<KeyValuePair<char, char>>
			{
				new KeyValuePair<char, char>('a', 'ã'),
				new KeyValuePair<char, char>('n', 'ñ'),
				new KeyValuePair<char, char>('o', 'õ'),
				new KeyValuePair<char, char>('A', 'Ã'),
				new KeyValuePair<char, char>('N', 'Ñ'),
				new KeyValuePair<char, char>('O', 'Õ')
			});
			this._dead.Add('¨', new List<KeyValuePair<char, char>>
			{
				new KeyValuePair<char, char>('a', 'ä'),
				new KeyValuePair<char, char>('e', 'ë'),
				new KeyValuePair<char, char>('i', 'ï'),
				new KeyValuePair<char, char>('o', 'ö'),
				new KeyValuePair<char, char>('u', 'ü'),
				new KeyValuePair<char, char>('y', 'ÿ'),
				new KeyValuePair<char, char>('A', 'Ä'),
				new KeyValuePair<char, char>('E', 'Ë'),
				new KeyValuePair<char, char>('I', 'Ï'),
				new KeyValuePair<char, char>('O', 'Ö'),
				new KeyValuePair<char, char>('U', 'Ü'),
				new KeyValuePair<char, char>('Y', 'Ÿ')
			});
			this._dead.Add('°', new List<KeyValuePair<char, char>>
			{
				new KeyValuePair<char, char>('a', 'å'),
				new KeyValuePair<char, char>('A', 'Å')
			});
			// Clears the left-shift flag and calls ResetIndex on every button, which sets each
			// letter button's label to its lower-case character.
			this.SwitchToLeftShift(false);
			this.Enabled = false;
			KeyTouchApplication.Desktop.DisableHook();
		}

		/// <summary>
		/// Copies the given widget's text. Any later Show call replaces it with its own text
		/// argument.
		/// </summary>
		public KeyboardWidget(Widget textbox) : this()
		{
			this._textbox.Text = textbox.Text;
		}

		public override void Dispose()
		{
            // Pending sequences are discarded. The hook's events are unsubscribed and the hook is
            // disabled before the reference is dropped, so no hook callback reaches this widget
            // afterwards.
            _history.Clear();
            _history = null;
            if (this._keyboardHook != null)
			{
				this._keyboardHook.KeyDown -= new global::System.EventHandler<KeyboardHook.KeyHookEventArgs>(this.OnKeyDown);
				this._keyboardHook.KeyUp -= new global::System.EventHandler<KeyboardHook.KeyHookEventArgs>(this.OnKeyUp);
				this._keyboardHook.Enabled = false;
				this._keyboardHook.Block = false;
				this._keyboardHook = null;
			}
			// Each button is built with only one of these handlers. Removing a delegate that is
			// not attached does nothing, so trying all of them is harmless.
			foreach (var current in this._buttonWidgets)
			{
				var button = current.Value;
				button.MouseDown -= new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
				button.MouseDown -= new EventHandler<CustomMouseEventArgs>(this.CancelBtn_MouseDown);
				button.MouseDown -= new EventHandler<CustomMouseEventArgs>(this.Delete_MouseDown);
				button.MouseDown -= new EventHandler<CustomMouseEventArgs>(this.Bksp_MouseDown);
				button.MouseDown -= new EventHandler<CustomMouseEventArgs>(this.OkBtn_MouseDown);
				button.Dispose();
			}
			foreach (var current2 in this._dead)
			{
				current2.Value.Clear();
			}
			this._textbox.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Builds the 45 buttons. Both layouts hold 45 keys (portrait 5+5+6+6+6+6+5+4+2, landscape
		/// 10+10+10+9+4+2), which matches the 45 labels, so keyIndex walks the list exactly once.
		/// </summary>
		public override void InitializeWidgets()
		{
			this._translationKeys = new List<string>
			{
				"1",
				"2",
				"3",
				"4",
				"5",
				"6",
				"7",
				"8",
				"9",
				"0",
				"A",
				"Z",
				"E",
				"R",
				"T",
				"Y",
				"U",
				"I",
				"O",
				"P",
				"Q",
				"S",
				"D",
				"F",
				"G",
				"H",
				"J",
				"K",
				"L",
				"M",
				"W",
				"X",
				"C",
				"V",
				"B",
				"N",
				".",
				"_",
				"-",
				"img:keyboardShiftState1.png",
				"img:keyboardDelete.png",
				"img:keyboardSpace.png",
				"img:keyboardBack.png",
				global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Validate"),
				global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Cancel")
			};
			string smallKeyImage = "Bt_small.png";
			string middleKeyImage = "Bt_middle.png";
			string wideKeyImage = "Bt_middle_keyboard.png";
			// Key widths come from the skin images, so the layout follows the image sizes.
			int smallKeyWidth = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + smallKeyImage).Size.Width;
			int middleKeyWidth = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + middleKeyImage).Size.Width;
			int wideKeyWidth = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + wideKeyImage).Size.Width;
			// Portrait starts lower on the widget and uses more, shorter rows than landscape.
			int firstRowY = global::Braroren.KeyTouch.KeyTouchApplication.UserSettings.CurrentOrientation.Equals(ApplicationOrientation.Portrait) ? 113 : 56;
			int rowCount = global::Braroren.KeyTouch.KeyTouchApplication.UserSettings.CurrentOrientation.Equals(ApplicationOrientation.Portrait) ? 9 : 6;
			int[] keysPerRow = (global::Braroren.KeyTouch.KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) ? new int[]
			{
				5,
				5,
				6,
				6,
				6,
				6,
				5,
				4,
				2
			} : new int[]
			{
				10,
				10,
				10,
				9,
				4,
				2
			};
			// Every row uses the height of the small key image.
			int keyHeight = ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + smallKeyImage).Size.Height;
			int[] keyWidthPerRow = (global::Braroren.KeyTouch.KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) ? new int[]
			{
				smallKeyWidth,
				smallKeyWidth,
				smallKeyWidth,
				smallKeyWidth,
				smallKeyWidth,
				smallKeyWidth,
				smallKeyWidth,
				middleKeyWidth,
				wideKeyWidth
			} : new int[]
			{
				smallKeyWidth,
				smallKeyWidth,
				smallKeyWidth,
				smallKeyWidth,
				middleKeyWidth,
				wideKeyWidth
			};
			// The last row (Validate and Cancel) uses double spacing.
			int[] keySpacingPerRow = (global::Braroren.KeyTouch.KeyTouchApplication.UserSettings.CurrentOrientation == ApplicationOrientation.Portrait) ? new int[]
			{
				6,
				6,
				6,
				6,
				6,
				6,
				6,
				6,
				12
			} : new int[]
			{
				6,
				6,
				6,
				6,
				6,
				12
			};
			int rowSpacing = 6;
			Font font = null;
			int keyIndex = 0;
			int row = 0;
			while (row < rowCount)
			{
				// Centres the row. For 10 keys 40 wide with spacing 6 on a 480-pixel widget: (480
				// - 400 - 54) / 2 = 13.
				int rowStartX = (this.Width - keysPerRow[row] * keyWidthPerRow[row] - (keysPerRow[row] - 1) * keySpacingPerRow[row]) / 2;
				for (int i = 0; i < keysPerRow[row]; i++)
				{
					int x = rowStartX + i * (keyWidthPerRow[row] + keySpacingPerRow[row]);
					// Each row sits one key height plus 6 pixels below the previous one.
					int y = firstRowY + row * (keyHeight + rowSpacing);
					Keys keys = Keys.Execute;
					KeyboardWidget.KeyButton keyButton = null;
					string text = this._translationKeys[keyIndex];
					char c = '\0';
					char upperChar = '\0';
					EventHandler<CustomMouseEventArgs> mouseDown;
					// Icon labels ("img:" plus a file name) pick their Keys value and handler from
					// the icon name, and use the middle key image as background.
					if (text != null && text.StartsWith("img:"))
					{
						string iconName = text.Substring(4);
						switch (iconName)
						{
						case "keyboardDelete.png":
							keys = Keys.Clear;
							mouseDown = new EventHandler<CustomMouseEventArgs>(this.Delete_MouseDown);
							break;
						case "keyboardSpace.png":
							keys = Keys.Space;
							mouseDown = new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
							// The space button shows an icon, so its character also goes into Tag
							// for Key_MouseDown to use.
							c = ' ';
							text = " ";
							break;
						case "keyboardBack.png":
							keys = Keys.Back;
							mouseDown = new EventHandler<CustomMouseEventArgs>(this.Bksp_MouseDown);
							break;
						case "keyboardShiftState1.png":
							keys = Keys.Shift;
							mouseDown = new EventHandler<CustomMouseEventArgs>(this.Shift_MouseDown);
							break;
						default:
							keys = Keys.A;
							mouseDown = new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
							break;
						}
						keyButton = new KeyboardWidget.KeyButton(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + middleKeyImage), x, y, ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + iconName), keys, mouseDown, '\0', '\0', null, null);
						this._buttonWidgets.Add(keys, keyButton);
					}
					else
					{
						string keyImage = smallKeyImage;
						List<char> lowerAltGrChars = new List<char>();
						List<char> upperAltGrChars = new List<char>();
						string validateText = global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Validate");
						string cancelText = global::Braroren.KeyTouch.KeyTouchApplication.Translation.GetText("KeyBoard.Cancel");
						// Validate and Cancel are recognised by comparing with the translated
						// texts, so the comparison uses the same GetText calls that filled the
						// list.
						if (text == validateText || text == cancelText)
						{
							if (text == validateText)
							{
								keys = Keys.Return;
								mouseDown = new EventHandler<CustomMouseEventArgs>(this.OkBtn_MouseDown);
								keyImage = wideKeyImage;
							}
							else
							{
								keys = Keys.EraseEof;
								mouseDown = new EventHandler<CustomMouseEventArgs>(this.CancelBtn_MouseDown);
								keyImage = wideKeyImage;
							}
						}
						else
						{
							switch (text)
							{
							case "0":
							case "1":
							case "2":
							case "3":
							case "4":
							case "5":
							case "6":
							case "7":
							case "8":
							case "9":
								// Digits map to the Keys names D0 to D9. Digits get no upper-case
								// character, so shift leaves their labels unchanged.
								string str = "D" + text;
								keys = (Keys)Enum.Parse(typeof(Keys), str, false);
								c = text[0];
								mouseDown = new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
								break;
							case "_":
								// '_', '.' and '-' need distinct dictionary keys, so they use F13,
								// Decimal and Subtract.
								keys = Keys.F13;
								mouseDown = new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
								c = text[0];
								break;
							case ".":
								keys = Keys.Decimal;
								mouseDown = new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
								c = text[0];
								break;
							case "-":
								keys = Keys.Subtract;
								mouseDown = new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
								c = text[0];
								break;
							default:
								// The label is parsed as a Keys name. The lower-case character is
								// the upper one plus 32 (the code of ' '), so 'A' (65) gives 'a'
								// (97).
								keys = (Keys)Enum.Parse(typeof(Keys), text, false);
								upperChar = text[0];
								c = (char)(upperChar + ' ');
								this.GetSpecialChars(lowerAltGrChars, upperAltGrChars, keys);
								mouseDown = new EventHandler<CustomMouseEventArgs>(this.Key_MouseDown);
								break;
							}
						}
						keyButton = new KeyboardWidget.KeyButton(ResourceManager.GetAlphaImage(KeyTouchApplication.SkinsDirectory + keyImage), x, y, text, keys, mouseDown, c, upperChar, lowerAltGrChars, upperAltGrChars);
						// Buttons start in lower case. This also lowercases the Validate and
						// Cancel labels.
						keyButton.Text = keyButton.Text.ToLower();
						this._buttonWidgets.Add(keys, keyButton);
						// All text buttons share one bold font, built from the first text button's
						// font.
						if (font == null)
						{
							font = new Font(keyButton.Font.Name, keyButton.Font.Size, FontStyle.Bold);
						}
						keyButton.Font = font;
					}
					// Key_MouseDown reads Tag when a button's Text is empty. It holds '\0' for
					// keys with no character of their own.
					keyButton.Tag = c;
					base.Controls.Add(keyButton);
					keyIndex++;
				}
				row++;
			}
		}

		/// <summary>
		/// Fills the right-Control variant lists for a letter key. Within each case the lower and
		/// upper strings have the same length, so one index in NextChar picks matching variants.
		/// Keys with no case get empty lists.
		/// </summary>
		private void GetSpecialChars(List<char> lowerAltGr, List<char> upperAltGr, Keys k)
		{
			string values = "";
			string values2 = "";
			switch (k)
			{
			case Keys.A:
				values = "àáâãäåæ";
				values2 = "ÀÁÂÃÄÅÆ";
				break;
			case Keys.C:
				values = "ç";
				values2 = "Ç";
				break;
			case Keys.E:
				values = "èéêë";
				values2 = "ÈÉÊË";
				break;
			case Keys.I:
				values = "ìíîï";
				values2 = "ÌÍÎÏ";
				break;
			case Keys.N:
				values = "ñ";
				values2 = "Ñ";
				break;
			case Keys.O:
				values = "òóôõöøœ";
				values2 = "ÒÓÔÕÖØŒ";
				break;
			case Keys.S:
				values = "šß";
				values2 = "Šß";
				break;
			case Keys.U:
				values = "ùúûü";
				values2 = "ÙÚÛÜ";
				break;
			case Keys.Y:
				values = "ýÿ";
				values2 = "ÝŸ";
				break;
			case Keys.Z:
				values = "ž";
				values2 = "Ž";
				break;
			}
			if (!string.IsNullOrEmpty(values))
			{
				lowerAltGr.AddRange(values.ToCharArray());
				upperAltGr.AddRange(values2.ToCharArray());
			}
		}

		private void Bksp_MouseDown(object sender, CustomMouseEventArgs e)
		{
			// Removes the last character and does nothing on empty text. Pending hook sequences
			// are left as they are.
			if (!string.IsNullOrEmpty(this._textbox.Text))
			{
				this._textbox.Text = this._textbox.Text.Substring(0, this._textbox.Text.Length - 1);
				this.Refresh();
			}
		}

		private void Delete_MouseDown(object sender, CustomMouseEventArgs e)
		{
			// Clears both the text and any pending Alt-code or dead-key sequence.
			this._textbox.Text = "";
			this._history.Clear();
			this.Refresh();
		}

		private void CancelBtn_MouseDown(object sender, CustomMouseEventArgs e)
		{
			// Closes without running the callback.
			this._history.Clear();
			this.Close(PopupResult.Cancel);
		}

		private void OkBtn_MouseDown(object sender, CustomMouseEventArgs e)
		{
			PopupResult result;
			// Text shorter than MinLength gives Error, with LastError formatted from the
			// translation; for example, MinLength 4 and 2 characters gives Error.
			if (this._textbox.Text.Length < this.MinLength)
			{
				result = PopupResult.Error;
				this.LastError = string.Format(KeyTouchApplication.Translation.GetText("Keyboard.MinLengthRequired"), this.MinLength);
			}
			else
			{
				result = PopupResult.OK;
			}
			// The callback runs before Close for both OK and Error, and is cleared so it runs at
			// most once per Show.
			if (this._callback != null)
			{
				this._callback();
				this._callback = null;
			}
			this._history.Clear();
			this.Close(result);
		}

		private void Shift_MouseDown(object sender, CustomMouseEventArgs e)
		{
			this.Refresh();
			this._textbox.Refresh();
			// Tapping the Shift icon cycles state 1 (lower) to 2 (upper for one key) to 3 (caps
			// lock) and back to 1. In states 4 and 5, which only the physical shift keys set, a
			// tap matches no case and does nothing.
			switch (this._capitalState)
			{
			case 1:
				this.SwitchToCapital(true);
				this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState2.png");
				this._capitalState = 2;
				break;
			case 2:
				this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState3.png");
				this._capitalState = 3;
				break;
			case 3:
				this.SwitchToCapital(false);
				this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
				this._capitalState = 1;
				break;
			}
		}

		/// <summary>
		/// Types the tapped button's current label, which already reflects the case or accent
		/// variant. Taps are ignored once MaxLength is reached.
		/// </summary>
		protected void Key_MouseDown(object sender, CustomMouseEventArgs e)
		{
		    ButtonWidget buttonWidget = sender as ButtonWidget;
			if (buttonWidget == null)
			{
				return;
			}
			if (this._textbox.Text.Length < this.MaxLength)
			{
				string text = buttonWidget.Text;
				if (string.IsNullOrEmpty(text))
				{
					// Icon buttons fall back to their Tag character. A Tag of '\0' still gives a
					// non-empty string, and SetText then ignores it.
					text = string.Concat((char)buttonWidget.Tag);
				}
				if (!string.IsNullOrEmpty(text))
				{
					this.SetText(text[0]);
				}
				// State 2 applies to one key only, so it returns to lower case after one character
				// is typed.
				if (this._capitalState == 2)
				{
					this.SwitchToCapital(false);
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
					this._capitalState = 1;
				}
			}
			this.Refresh();
		}

		/// <summary>
		/// Checks run in this order: '\0', length, restricted set, then pixel width. For example,
		/// with _isLimited set, 'a' passes because "A" is a key label, while 'é' fails because "É"
		/// is not.
		/// </summary>
		private void SetText(char charToAdd)
		{
			if (charToAdd == '\0')
			{
				return;
			}
			if (this._textbox.Text.Length + 1 > this.MaxLength)
			{
				return;
			}
			if (this._isLimited && !this._translationKeys.Contains(charToAdd.ToString().ToUpper()) && 0 != charToAdd.CompareTo(' '))
			{
				return;
			}
			int requiredWidth;
			using (Graphics graphics = base.CreateGraphics())
			{
				// Measures the text as it would be with the new character, using the font Show
				// assigned, and rounds the width down.
				requiredWidth = (int)Math.Floor(graphics.MeasureString(this._textbox.Text + charToAdd, this._widgetFont).Width);
			}
			if (requiredWidth > this.MaxWidth && this.MaxWidth != -1)
			{
				return;
			}
			this._textbox.Text += charToAdd;
		}

		protected override void Close(PopupResult result)
		{
			// Stops hook input before the base class closes the popup.
			this._keyboardHook.Enabled = false;
			base.Close(result);
		}

		private void OnKeyDown(object sender, KeyHookEventArgs e)
		{
			// Once any hooked key arrives, OnKeyHookDown stops accepting characters; nothing in
			// this class sets the flag back to true.
			this.keyboardAvailableForEts4 = false;
			if (!this.Visible || !this._keyboardHook.Enabled || e.KeyCode == Keys.OemBackslash)
			{
				return;
			}
			// Normal typing happens only with no pending sequence. Backspace and Enter act like
			// their buttons, left Alt starts recording an Alt code, bare modifier keys are
			// ignored, and dead keys are not typed here (OnKeyUp records them).
			if (this._history.Count == 0)
			{
				switch (e.KeyCode)
				{
				case Keys.Back:
					this.Bksp_MouseDown(null, null);
					break;
				case Keys.Return:
					this.OkBtn_MouseDown(null, null);
					break;
				case Keys.LMenu:
					this._history.Add(e);
					break;
				case Keys.Capital:
				case Keys.LWin:
				case Keys.RWin:
				case Keys.Apps:
				case Keys.LShiftKey:
				case Keys.RShiftKey:
				case Keys.LControlKey:
				case Keys.RControlKey:
				case Keys.RMenu:
					break;
				default:
					if (!this.inSpecialMode)
					{
						string text = e.KeyChar.ToString();
						// States 2, 3 and 5 type upper case; states 1 and 4 type lower case.
						text = (this._capitalState > 1 && this._capitalState != 4) ? text.ToUpper() : text.ToLower();
						if (!this._dead.ContainsKey(e.KeyChar))
						{
							if (e.KeyChar != KeyboardWidget.CharEmpty || e.KeyCode == Keys.Space)
							{
								this.SetText(text[0]);
							}
						}
					}
					break;
				}
				this._textbox.Refresh();
			}
			// Modifier handling runs even while a sequence is pending. Pressing shift in caps lock
			// (state 3) gives lower case (state 4); pressing it in state 1 or 2 gives upper case
			// (state 5). OnKeyUp undoes this on release.
			switch (e.KeyCode)
			{
			case Keys.Capital:
				return;
			case Keys.LShiftKey:
				if (this._capitalState == 3)
				{
					this.SwitchToCapital(false);
					this._capitalState = 4;
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
					return;
				}
				if (this._capitalState == 1 || this._capitalState == 2)
				{
					this.SwitchToCapital(true);
					this._capitalState = 5;
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState3.png");
				}
				return;
			case Keys.RControlKey:
				// Holding right Control switches every button to its accented variants, and
				// key-ups then select and cycle them.
				this.SwitchToAltGr(true);
				this.inSpecialMode = true;
				return;
			case Keys.RShiftKey:
				if (this._capitalState == 3)
				{
					this.SwitchToCapital(false);
					this._capitalState = 4;
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
					return;
				}
				if (this._capitalState == 1 || this._capitalState == 2)
				{
					this.SwitchToCapital(true);
					this._capitalState = 5;
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState3.png");
				}
				return;
			}
			// Any other key pressed in one-shot state 2 returns to state 1. Caps Lock and the
			// shift keys returned earlier.
			if (this._capitalState != 2)
			{
				return;
			}
			this.SwitchToCapital(false);
			this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
			this._capitalState = 1;
		}

		private void OnKeyUp(object sender, KeyHookEventArgs e)
		{
			if (this.Visible && this._keyboardHook.Enabled)
			{
				// A pending sequence takes every key-up until it completes. Left Control and right
				// Alt are ignored here.
				if (this._history.Count > 0)
				{
					switch (e.KeyCode)
					{
					case Keys.LControlKey:
					case Keys.RMenu:
						break;
					case Keys.LMenu:
					{
						string text = "";
						// The history is cleared only when at least one entry followed Alt. The
						// digits after the first entry are joined with spaces skipped, and the
						// number becomes one byte decoded in the system default code page; for
						// example, Alt then numpad 2, 3 and 3 gives byte 233.
						if (this._history.Count > 1)
						{
							for (int i = 1; i < this._history.Count; i++)
							{
								char keyChar = this._history[i].KeyChar;
								if (keyChar != KeyboardWidget.CharEmpty)
								{
									text += keyChar;
								}
							}
							int altCode;
							int.TryParse(text, out altCode);
							if (altCode > 0)
							{
								// These codes produce no character; all other positive codes are
								// typed through SetText.
								switch (altCode)
								{
								case 129:
								case 141:
								case 143:
								case 144:
								case 157:
									break;
								default:
								{
									char charToAdd = Encoding.Default.GetChars(new byte[]
									{
										(byte)altCode
									}, 0, 1)[0];
									this.SetText(charToAdd);
									this._textbox.Refresh();
									break;
								}
								}
							}
							this._history.Clear();
						}
						break;
					}
					case Keys.Back:
						// Backspace removes the last pending entry. The list is non-empty in this
						// branch.
						this._history.RemoveAt(this._history.Count - 1);
						break;
					default:
						if (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
						{
							// NumPad0 to NumPad9 (96 to 105) minus 48 give 48 to 57, the codes of
							// '0' to '9', so the recorded entry's KeyChar is the digit itself; for
							// example, NumPad7 (103) gives '7'.
							int digitKey = (int)(e.KeyCode - 48);
							this._history.Add(new KeyHookEventArgs((Keys)digitKey, (char)digitKey, true, false, false, false, false, false, false, false));
							break;
						}
						// Once the history holds a dead key and at least one more entry, this
						// key-up's character is looked up in that dead key's table. For example,
						// '^' then 'e' gives 'ê'. With no match (Value '\0'), the dead key and the
						// raw character are typed separately, as '^' then 'z'.
						if (this._dead.ContainsKey(this._history[0].KeyChar) && this._history.Count > 1)
						{
							List<KeyValuePair<char, char>> list = this._dead[this._history[0].KeyChar];
							KeyValuePair<char, char> keyValuePair = list.Find((KeyValuePair<char, char> dev) => dev.Key == e.KeyChar);
							if (keyValuePair.Value != '\0')
							{
								this.SetText(keyValuePair.Value);
							}
							else
							{
								this.SetText(this._history[0].KeyChar);
								this.SetText(e.KeyChar);
							}
							this._history.Clear();
							this._textbox.Refresh();
							break;
						}
						this._history.Add(e);
						break;
					}
				}
				else if (this.inSpecialMode)
				{
					// In right-Control mode, the first matching key-up picks that button and
					// disables the rest. Later key-ups of the same key step through its variants,
					// and other keys are ignored.
					KeyboardWidget.KeyButton keyButton = null;
					if (this._buttonWidgets.TryGetValue(e.KeyCode, out keyButton))
					{
						if (this.activeButton == null)
						{
							this.activeButton = keyButton;
							this.ChangeButtonEnable(false);
							this.Refresh();
						}
						else if (this.activeButton == keyButton)
						{
							this.activeButton.NextChar();
						}
					}
				}
				else if (this._dead.ContainsKey(e.KeyChar))
				{
					this._history.Add(e);
				}
			}
			switch (e.KeyCode)
			{
			// Caps Lock toggles between state 3 and state 1. From any state other than 3 it turns
			// caps lock on.
			case Keys.Capital:
				if (this._capitalState == 3)
				{
					this.SwitchToCapital(false);
					this._capitalState = 1;
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
					return;
				}
				this.SwitchToCapital(true);
				this._capitalState = 3;
				this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState3.png");
				return;
			case Keys.LShiftKey:
				// Releasing shift from the temporary upper state 5 returns to lower case. From any
				// other state, including 4, it restores caps lock.
				if (this._capitalState == 5)
				{
					this.SwitchToCapital(false);
					this._capitalState = 1;
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
					return;
				}
				this.SwitchToCapital(true);
				this._capitalState = 3;
				this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState3.png");
				return;
			case Keys.RControlKey:
				// The current variant is typed before SwitchToAltGr(false), because that call
				// resets every label to its plain letter.
				if (this.activeButton != null)
				{
					this.activeButton.RaiseOnMouseDown(new CustomMouseEventArgs(this.activeButton.AbsoluteBounds.X, this.activeButton.AbsoluteBounds.Y));
					this.ChangeButtonEnable(true);
					this.activeButton = null;
				}
				this.SwitchToAltGr(false);
				this.inSpecialMode = false;
				return;
			case Keys.RShiftKey:
				if (this._capitalState == 5)
				{
					this.SwitchToCapital(false);
					this._capitalState = 1;
					this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState1.png");
					return;
				}
				this.SwitchToCapital(true);
				this._capitalState = 3;
				this._buttonWidgets[Keys.Shift].Icon = ResourceManager.GetAlphaImage(KeyTouchApplication.IconsDirectory + "keyboardShiftState3.png");
				return;
			}
		}

		/// <summary>
		/// With p false, activeButton must already be set. All buttons are disabled, then the
		/// active key and the clear, backspace, OK and cancel buttons are enabled again.
		/// </summary>
		private void ChangeButtonEnable(bool p)
		{
			foreach (KeyboardWidget.KeyButton current in this._buttonWidgets.Values)
			{
				current.Enabled = p;
			}
			if (!p)
			{
				List<Keys> list = new List<Keys>
				{
					this.activeButton.Key,
					Keys.Clear,
					Keys.Back,
					Keys.Return,
					Keys.EraseEof
				};
				using (List<Keys>.Enumerator enumerator2 = list.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Keys current2 = enumerator2.Current;
						KeyboardWidget.KeyButton keyButton = null;
						if (this._buttonWidgets.TryGetValue(current2, out keyButton))
						{
							keyButton.Enabled = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// The Switch methods set one flag on every button and call ResetIndex, so each label is
		/// recomputed at once.
		/// </summary>
		protected void SwitchToLeftShift(bool on)
		{
			foreach (KeyboardWidget.KeyButton current in this._buttonWidgets.Values)
			{
				current.LeftShift = on;
				current.ResetIndex();
			}
		}

		protected void SwitchToRightShift(bool on)
		{
			foreach (KeyboardWidget.KeyButton current in this._buttonWidgets.Values)
			{
				current.RightShift = on;
				current.ResetIndex();
			}
		}

		protected void SwitchToAltGr(bool on)
		{
			foreach (KeyboardWidget.KeyButton current in this._buttonWidgets.Values)
			{
				current.RightAlt = on;
				current.ResetIndex();
			}
		}

		protected void SwitchToCapital(bool on)
		{
			foreach (KeyboardWidget.KeyButton current in this._buttonWidgets.Values)
			{
				current.Capital = on;
				current.ResetIndex();
			}
		}
		
		public override void Draw(Graphics gx)
		{
			if (!base.CanDraw)
			{
				return;
			}
			// Draws the background, then a white box with a 2-pixel gray border behind the text,
			// inflated by 2 pixels on each side and raised 3 pixels, then the text, then each
			// button.
			this._backgroundImage.Draw(gx, this.AbsoluteBounds);
			Rectangle rectangle = new Rectangle(this._textbox.AbsoluteBounds.X, this._textbox.AbsoluteBounds.Y - 3, this._textbox.AbsoluteBounds.Width, this._textbox.AbsoluteBounds.Height);
			// Before the text box has bounds, a fixed rectangle is chosen from the screen
			// configuration.
			if (this._textbox.AbsoluteBounds == Rectangle.Empty)
			{
				switch (StyleSheet.Config)
				{
				case ConfigurationType.FivePortrait:
					rectangle = new Rectangle(21, 73, 230, 30);
					break;
				case ConfigurationType.FiveLandscape:
					rectangle = new Rectangle(40, 10, 400, 30);
					break;
				case ConfigurationType.EightLandscape:
					rectangle = new Rectangle(200, 10, 400, 30);
					break;
				}
			}
			Brush brush = new SolidBrush(Color.White);
			try
			{
				rectangle.Inflate(2, 2);
				gx.FillRectangle(brush, rectangle);
				Brush brush2 = new SolidBrush(Color.Black);
				try
				{
					Pen pen = new Pen(Color.Gray);
					try
					{
						pen.Width = 2f;
						gx.DrawRectangle(pen, rectangle);
					}
					finally
					{
					    pen?.Dispose();
					}
					this._textbox.DrawInternal(gx);
				}
				finally
				{
				    brush2?.Dispose();
				}
			}
			finally
			{
			    brush?.Dispose();
			}
			foreach (KeyValuePair<Keys, KeyboardWidget.KeyButton> current in this._buttonWidgets)
			{
				current.Value.DrawInternal(gx);
			}
		}

		public override void Show()
		{
			// All overloads end in Show(Action, string, bool).
			this.Show(null, string.Empty, false);
		}

		public void Show(bool isLimited)
		{
			this.Show(null, string.Empty, isLimited);
		}

		public void Show(Action callback)
		{
			this.Show(callback, string.Empty);
		}

		public void Show(Action callback, string text)
		{
			this.Show(callback, text, false);
		}

		public void Show(Action callback, string text, bool isLimited)
		{
			this._callback = callback;
			this._widgetFont = StyleSheet.Fonts.Arial15R;
			this._textbox.Text = text;
			this.LastError = string.Empty;
			// The widget registers itself as the desktop popup unless it is nested inside another
			// popup.
			if (!(base.Parent is PopupWidget))
			{
				KeyTouchApplication.Desktop.Popup = this;
			}
			this._isLimited = isLimited;
			// Showing enables the desktop hook and rebuilds the translated labels through the
			// Visible setter.
			this.Visible = true;
			this.OnPop();
			this.Refresh();
		}

		public void Show(Action callback, string text, int maxLength)
		{
			// Overloads that take limits set them before delegating. They persist, because no
			// other Show path resets them.
			this.MaxLength = maxLength;
			this.Show(callback, text);
		}

		public void Show(Action callback, string text, int maxLength, int maxWidth, Font f)
		{
			// The width limit is checked in SetText with the font that Show(Action, string, bool)
			// assigns.
			this.MaxWidth = maxWidth;
			this.Show(callback, text, maxLength);
		}

		public void Show(Action callback, string text, int minChar, int maxChar)
		{
			this.MaxLength = maxChar;
			this.MinLength = minChar;
			this.Show(callback, text);
		}

		public void Show(int minChar, int maxChar)
		{
			this.MaxLength = maxChar;
			this.MinLength = minChar;
			this.Show();
		}

		public void Show(int minChar, int maxChar, bool isLimited)
		{
			this.MaxLength = maxChar;
			this.MinLength = minChar;
			this.Show(isLimited);
		}

		/// <summary>
		/// Cleared by OnKeyDown; OnKeyHookDown does nothing once it is false.
		/// </summary>
		private bool keyboardAvailableForEts4 = true;

		/// <summary>
		/// Shift state: 1 lower, 2 upper for one key, 3 caps lock, 4 caps lock with shift held
		/// (lower), 5 shift held (upper).
		/// </summary>
		private byte _capitalState = 1;

		/// <summary>
		/// Creates the hook only once, wires both events, and leaves it disabled and non-blocking
		/// until the Enabled setter turns it on.
		/// </summary>
		public void AddHock()
		{
			if (this._keyboardHook != null)
			{
				return;
			}
			this._keyboardHook = new KeyboardHookProvider();
			this._keyboardHook.KeyDown += new global::System.EventHandler<KeyboardHook.KeyHookEventArgs>(this.OnKeyDown);
			this._keyboardHook.KeyUp += new global::System.EventHandler<KeyboardHook.KeyHookEventArgs>(this.OnKeyUp);
			this._keyboardHook.Enabled = false;
			this._keyboardHook.Block = false;
		}

		public void OnKeyHookDown(KeyPressEventArgs e)
		{
			if (!this.keyboardAvailableForEts4)
			{
				return;
			}
			var charCode = Convert.ToInt32(e.KeyChar);
			// Character codes 60 and 62 ('<' and '>') are dropped.
			switch (charCode)
			{
			case 60:
			case 62:
				break;
			default:
				// When the text is full, only Enter and Escape get through. For example, with
				// MaxLength 15 and 15 characters, '\b' skips this block and is handled by the
				// check below, so one character is deleted either way.
				if (this._textbox.Text.Length < this.MaxLength || e.KeyChar == '\r' || e.KeyChar == '\x1b')
				{
					switch (e.KeyChar)
					{
					case '\b':
						this.Bksp_MouseDown(null, null);
						break;
					case '\r':
						this.OkBtn_MouseDown(null, null);
						break;
					case '\x1b':
						this.CancelBtn_MouseDown(null, null);
						break;
					default:
						this.SetText(e.KeyChar);
						break;
					}
				}
				if (e.KeyChar == '\b' && this._textbox.Text.Length == this.MaxLength)
				{
					this.Bksp_MouseDown(null, null);
				}
				this.Refresh();
				break;
			}
		}

		/// <summary>
		/// A key button that holds a lower and an upper character plus lists of accented variants.
		/// NextChar reads the Capital, LeftShift, RightShift and RightAlt flags to choose which of
		/// these to show.
		/// </summary>
		private class KeyButton : ButtonWidget
		{
			public Keys Key
			{
				get;
				set;
			}

			public bool LeftAlt
			{
				get;
				set;
			}

			public bool RightAlt
			{
				get;
				set;
			}

			public bool LeftCtrl
			{
				get;
				set;
			}

			public bool RightCtrl
			{
				get;
				set;
			}

			public bool LeftShift
			{
				get;
				set;
			}

			public bool RightShift
			{
				get;
				set;
			}

			public bool LeftWin
			{
				get;
				set;
			}

			public bool Capital
			{
				get;
				set;
			}

			public bool RightWin
			{
				get;
				set;
			}

			private Color _disableFontColor;

			public override string Text
			{
				get
				{
					return base.Text;
				}
				set
				{
					// Each new label redraws the button straight away.
					base.Text = value;
					this.Refresh();
				}
			}

			private List<char> LowerMagicCase;

			private List<char> UpperMagicCase;

			private char LowerCase;

			private char UpperCase;

			/// <summary>
			/// Position in the current variant list. ResetIndex sets it to -1 so that the following
			/// NextChar shows index 0.
			/// </summary>
			private int Index;

			public override bool Visible
			{
				get
				{
					return base.Visible;
				}				
				set
				{
					// Hiding or showing resets the variant index and clears the modifier flags;
					// Capital is kept.
					base.Visible = value;
					this.Index = 0;
					this.InitializeWidgets();
				}
			}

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
						// Disabled text buttons show gray text and enabled ones use the normal
						// fore color. Icon buttons change no color.
						if ((this._format & ButtonWidget.ButtonFormat.Text) == ButtonWidget.ButtonFormat.Text && this._textFull != null)
						{
							if (!value)
							{
								this._textFull.ContractedForeColor = this._disableFontColor;
								this._textReducted.ContractedForeColor = this._disableFontColor;
							}
							else
							{
								this._textFull.ContractedForeColor = base.ForeColor;
								this._textReducted.ContractedForeColor = base.ForeColor;
							}
							this.Refresh();
						}
						this.Index = 0;
					}
				}
			}

			public KeyButton(AlphaImage background, int x, int y, string translationKey, Keys key, EventHandler<CustomMouseEventArgs> mouseDown, char lowerCase, char upperCase, List<char> lowerMagicCase, List<char> upperMagicCase) : base(background, x, y, translationKey, true, LabelLayout.Clip)
			{
				this.EndConstructor(key, mouseDown, lowerCase, upperCase, lowerMagicCase, upperMagicCase);
			}

			public KeyButton(AlphaImage background, int x, int y, AlphaImage icon, Keys key, EventHandler<CustomMouseEventArgs> mouseDown, char lowerCase, char upperCase, List<char> lowerMagicCase, List<char> upperMagicCase) : base(background, x, y, icon)
			{
				this.EndConstructor(key, mouseDown, lowerCase, upperCase, lowerMagicCase, upperMagicCase);
			}

			private void EndConstructor(Keys key, EventHandler<CustomMouseEventArgs> mouseDown, char lowerCase, char upperCase, List<char> lowerMagicCase, List<char> upperMagicCase)
			{
				this.Key = key;
				// The button's only mouse-down handler, the one chosen in
				// KeyboardWidget.InitializeWidgets.
				this.MouseDown += mouseDown;
				this.LowerCase = lowerCase;
				this.UpperCase = upperCase;
				this.LowerMagicCase = lowerMagicCase;
				this.UpperMagicCase = upperMagicCase;
				this._disableFontColor = Color.Gray;
			}

			/// <summary>
			/// Clears all eight side-specific modifier flags but not Capital.
			/// </summary>
			public override void InitializeWidgets()
			{
				this.LeftAlt = false;
				this.LeftCtrl = false;
				this.LeftShift = false;
				this.LeftWin = false;
				this.RightAlt = false;
				this.RightCtrl = false;
				this.RightShift = false;
				this.RightWin = false;
			}

			public void ResetIndex()
			{
				this.Index = -1;
				this.NextChar();
			}

			/// <summary>
			/// Chooses upper case when exactly one of Capital and shift is set. The first test
			/// covers Capital without shift, so the second is reached only for shift without
			/// Capital. In right-Control mode the index wraps around: for 'A' with 7 variants,
			/// index 6 goes back to 0. An empty list gives a blank label. Outside that mode, a '\0'
			/// character leaves the label unchanged.
			/// </summary>
			public void NextChar()
			{
				if (this.RightAlt)
				{
					List<char> list = null;
					if (this.Capital && !this.LeftShift && !this.RightShift)
					{
						if (this.UpperMagicCase != null && this.UpperMagicCase.Count > 0)
						{
							this.Index = (this.Index + 1) % this.UpperMagicCase.Count;
							list = this.UpperMagicCase;
						}
						else
						{
							this.Index = 0;
						}
					}
					else if ((this.Capital && !this.LeftShift && !this.RightShift) || (!this.Capital && (this.LeftShift || this.RightShift)))
					{
						if (this.UpperMagicCase != null && this.UpperMagicCase.Count > 0)
						{
							this.Index = (this.Index + 1) % this.UpperMagicCase.Count;
							list = this.UpperMagicCase;
						}
						else
						{
							this.Index = 0;
						}
					}
					else if (this.LowerMagicCase != null && this.LowerMagicCase.Count > 0)
					{
						this.Index = (this.Index + 1) % this.LowerMagicCase.Count;
						list = this.LowerMagicCase;
					}
					else
					{
						this.Index = 0;
					}
					if (list != null)
					{
						this.Text = list[this.Index].ToString();
						return;
					}
					this.Text = "";
					return;
				}
				else
				{
					if ((this.Capital && !this.LeftShift && !this.RightShift) || (!this.Capital && (this.LeftShift || this.RightShift)))
					{
						if (this.UpperCase != '\0')
						{
							this.Text = this.UpperCase.ToString();
							return;
						}
					}
					else if (this.LowerCase != '\0')
					{
						this.Text = this.LowerCase.ToString();
					}
				}
			}
		}
	}
}
