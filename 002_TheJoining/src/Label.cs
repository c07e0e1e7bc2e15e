/*
 * A widget that draws one line of text over a half-transparent black background, with padding and
 * an optional one-pixel border. The raw text is kept alongside a processed copy with tabs expanded
 * and control characters removed, and that copy is what is drawn and measured. In auto-size mode,
 * every change to text, size, style or padding resizes the widget to fit the text plus padding.
 * Otherwise the given size stays and clipping is enforced.
 */
using System;
using System.Linq;
using Indigo.Framework.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LudumDare.Client {
	public class Label : Widget {
		#region Static

		/// <summary>
		/// A single white pixel shared by all labels, stretched and tinted at draw time for the
		/// background and the border lines.
		/// </summary>
		private static Texture2D borderTexture;
		public static Color DefaultBorderColor = Color.Gray;
		public static Padding DefaultPadding = new Padding(5);
		static Label() {
			borderTexture = new Texture2D(Engine.GraphicsDevice, 1, 1);
			Color[] data = new Color[] {
				Color.White   // Solid White to be colored.
                            };
			borderTexture.SetData<Color>(data);
		}

		#endregion

		private string baseText;
		private string text;
		private float fontSize;
		private Padding padding;
		private bool bold;
		private bool italic;
		private bool border;
		private bool autoSize;
		/// <summary>
		/// Horizontal pixel shift added to the text position when drawing; TextBox changes it to
		/// scroll its text.
		/// </summary>
		protected int textOffset = 0;
		private Color borderColor;
		private bool ignoreTab = false;
		private int tabSize = 4;

		public Label(string text, string font, int x, int y, bool bold = false, bool italic = false)
			: this("", text, font, x, y, bold, italic) {
		}

		/// <summary>
		/// With no point size given, the font's default size is used, with zero width and height
		/// and auto-size on, so the text decides the size.
		/// </summary>
		public Label(string name, string text, string font, int x, int y, bool bold = false, bool italic = false)
			: this(name, text, font, x, y, 0, 0, bold, italic, true) {
		}

		public Label(string text, string font, float ptSize, int x, int y, bool bold = false, bool italic = false)
			: this("", text, font, ptSize, x, y, bold, italic) {
		}

		public Label(string name, string text, string font, float ptSize, int x, int y, bool bold = false, bool italic = false)
			: this(name, text, font, ptSize, x, y, 0, 0, DefaultPadding, false, bold, italic, true) {
		}

		public Label(string text, string font, int x, int y, int width, int height, bool bold = false, bool italic = false, bool autoSize = true)
			: this("", text, font, x, y, width, height, bold, italic, autoSize) {
		}

		public Label(string name, string text, string font, int x, int y, int width, int height, bool bold = false, bool italic = false, bool autoSize = true)
			: this(name, text, font, LudumDare.Client.Font.GetDefaultSize(font), x, y, width, height, DefaultPadding, false, bold, italic, autoSize) {
		}

		public Label(string text, string font, float ptSize, int x, int y, int width, int height, Padding padding, bool border, bool bold = false, bool italic = false, bool autoSize = true)
			: this("", text, font, ptSize, x, y, width, height, padding, border, bold, italic, autoSize) {
		}

		public Label(string name, string text, string font, float ptSize, int x, int y, int width, int height, Padding padding, bool border, bool bold = false, bool italic = false, bool autoSize = true)
			: base(name, x, y, width, height, new Padding(0)) {
			this.padding = padding;
			this.Font = font;
			this.fontSize = ptSize;
			baseText = text;
			this.text = this.ProcessText(baseText);
			this.border = border;
			this.bold = bold;
			this.italic = italic;
			this.autoSize = autoSize;


			borderColor = DefaultBorderColor;

			if (autoSize) {
				Resize();
			} else {
				EnforceClipping = true;
			}
		}

		/// <summary>
		/// Sizes to a single line. For example, text 40 pixels wide and 16 high with padding 5 on
		/// every side gives 50 by 26.
		/// </summary>
		protected virtual void Resize() {
			Font font = Engine.GetFont(this.Font);
			int width = font.CalcWidth(text, fontSize, bold, italic);
			int height = font.GetLineSize(fontSize, bold, italic);

			width += padding.Left + padding.Right;
			height += padding.Top + padding.Bottom;

			SetWidth(width);
			SetHeight(height);
		}

		protected override void Render(SpriteBatch batch, int x, int y) {
			float opacity = Opacity;
			// Only the text dims when disabled. The background stays at a fixed half opacity, and
			// the border uses the undimmed Opacity.
			if (IsDisabled) {
				opacity *= 0.66f;
			}

			batch.Draw(borderTexture, new Rectangle(x, y, windowArea.Width, windowArea.Height), Color.Black * 0.5f);

			LudumDare.Client.Font.DrawString(batch, this.Font, text, fontSize, x + padding.Left + textOffset, y + padding.Top, Color.White * opacity, bold, italic);

			if (border) {
				batch.Draw(borderTexture, new Rectangle(x, y, windowArea.Width, 1), borderColor * Opacity);
				batch.Draw(borderTexture, new Rectangle(x, y, 1, windowArea.Height), borderColor * Opacity);
				// Math.Max keeps the bottom and right lines inside the widget when its height or
				// width is zero.
				batch.Draw(borderTexture, new Rectangle(x, y + Math.Max(windowArea.Height - 1, 0), windowArea.Width, 1), borderColor * Opacity);
				batch.Draw(borderTexture, new Rectangle(x + Math.Max(windowArea.Width - 1, 0), y, 1, windowArea.Height), borderColor * Opacity);
			}
		}
		protected virtual void SetText(string newText) {
			this.text = newText;
			if (autoSize) {
				Resize();
			}
		}
		/// <summary>
		/// Each tab is replaced by TabSize spaces appended to the text so far, not padded to a tab
		/// stop: ab, tab, c with size 4 gives ab, four spaces, c. When tabs are ignored or TabSize
		/// is not positive, tabs are dropped like every other control character, newlines included.
		/// </summary>
		protected virtual string ProcessText(string text) {
			string newText = "";
			foreach (char c in text) {
				if (c == '\t' && !ignoreTab && TabSize > 0) {
					newText = newText.PadRight(newText.Length + TabSize);
				} else if (!char.IsControl(c)) {
					newText += c;
				}
			}
			return newText;
		}
		#region Properties

		public Color BorderColor {
			get { return borderColor; }
			set { borderColor = value; }
		}
		public bool Border {
			get {
				return border;
			}
			set {
				border = value;
			}
		}
		public string Text {
			get { return text; }
			// The value is stored as the raw text and shown exactly as given; it is processed only
			// when IgnoreTab or TabSize changes later.
			set {
				baseText = value;
				SetText(value);
			}
		}
		public float FontSize {
			get {
				return fontSize;
			}
			set {
				fontSize = value;
				if (autoSize) {
					Resize();
				}
			}
		}
		public bool Bold {
			get {
				return bold;
			}
			set {
				this.bold = value;
				if (autoSize) {
					Resize();
				}
			}
		}
		public bool Italic {
			get {
				return italic;
			}
			set {
				this.italic = value;
				if (autoSize) {
					Resize();
				}
			}
		}
		public Padding TextPadding {
			get {
				return padding;
			}
			set {
				padding = value;
				if (autoSize) {
					Resize();
				}
			}
		}
		public bool IgnoreTab {
			get {
				return ignoreTab;
			}
			set {
				if (ignoreTab == value) {
					return;
				}
				this.ignoreTab = value;
				// Reprocesses the raw text so that the new tab rule applies to what is already
				// shown.
				SetText(this.ProcessText(baseText));
			}
		}
		public int TabSize {
			get {
				return tabSize;
			}
			set {
				if (tabSize == value) {
					return;
				}
				tabSize = value;
				SetText(this.ProcessText(baseText));
			}
		}
		public bool AutoSize {
			get {
				return autoSize;
			}
			set {
				// Turning auto-size on resizes at once; turning it off keeps the current size.
				autoSize = value;
				if (autoSize) {
					Resize();
				}
			}
		}
		#endregion
	}
}
