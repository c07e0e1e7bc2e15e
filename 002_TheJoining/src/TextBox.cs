/*
 * A single-line, focusable text field built on Label, whose height is fixed to one line plus
 * vertical padding, with auto-size off and tabs ignored. Key presses edit the text or submit it,
 * and Update blinks a caret while the box has focus. Render scrolls the text through the shared
 * textOffset so that the caret, at the end of the text, stays inside the box.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LudumDare.Client {
	class TextBox : Label {
		private static Texture2D caretTexture;
		static TextBox() {
			caretTexture = new Texture2D(Engine.GraphicsDevice, 1, 1);
			Color[] data = new Color[] {
				Color.White   // Solid White to be colored.
			};
			caretTexture.SetData<Color>(data);
		}

		TimeSpan caretFlashTime = TimeSpan.FromMilliseconds(500);

		/// <summary>
		/// Zero means the blink cycle restarts on the next Update, with the caret shown.
		/// </summary>
		TimeSpan caretTime;
		bool caretOn;

		public TextBox(string font, int x, int y, int width, bool bold=false, bool italic=false, bool border=true)
			: this("", font, x, y, width, bold, italic, border) {

		}
		public TextBox(string name, string font, int x, int y, int width, bool bold=false, bool italic=false, bool border = true)
			: this(name, font, x, y, width, DefaultPadding, bold, italic, border) {

		}
		 public TextBox(string font, int x, int y, int width, Padding padding, bool bold = false, bool italic = false, bool border = true)
			: this("", font, x, y, width, padding, bold, italic, border) {

		}
		public TextBox(string font, float ptSize, int x, int y, int width, bool bold = false, bool italic = false, bool border = true)
			: this("", font, ptSize, x, y, width, bold, italic, border) {

		}
		public TextBox(string name, string font, float ptSize, int x, int y, int width, bool bold = false, bool italic = false, bool border = true)
			: this(name, font, ptSize, x, y, width, DefaultPadding, bold, italic, border) {

		}
		public TextBox(string name, string font, int x, int y, int width, Padding padding, bool bold = false, bool italic = false, bool border = true)
			: this(name, font, LudumDare.Client.Font.GetDefaultSize(font), x, y, width, padding, bold, italic, border) {

		}
		public TextBox(string font, float ptSize, int x, int y, int width, Padding padding, bool bold = false, bool italic = false, bool border = true)
			: this("", font, ptSize, x, y, width, padding, bold, italic, border) {

		}
        public TextBox(string name, string font, float ptSize, int x, int y, int width, Padding padding, bool bold = false, bool italic = false, bool border = true)
			: base(name, "", font, ptSize, x, y, width, 
				      LudumDare.Client.Font.GetLineSize(font, ptSize, bold, italic) + padding.Top + padding.Bottom,
				      padding, border, bold, italic, false) {
			this.canFocus = true;
			this.IgnoreTab = true;
		}

		protected override bool KeyPressed(char c) {
			// Every key is reported as handled. Editing keys reset caretTime so the caret shows at
			// once; Escape submits null and Enter submits the current text.
			if (c == 8) {
				// Backspace
				if (!string.IsNullOrEmpty(this.Text)) {
					this.Text = this.Text.Substring(0, this.Text.Length - 1);
				}
				caretTime = TimeSpan.Zero;
			} else if (c == '\t') {
				// While IgnoreTab is true, ProcessText drops the tab, so this appends an empty
				// string.
				string s = ProcessText(c.ToString());
                this.Text += s;
			} else if (c == 27) {
				// Escape
				this.Submit(null);
			} else if (c == '\n' || c == '\r') {
				// Enter
				this.Submit(Text);
			} else if (!char.IsControl(c)) {
				caretTime = TimeSpan.Zero;

				this.Text += c;

			}
			
			
			return true;
		}

		protected override void Render(SpriteBatch batch, int x, int y) {
            int width = LudumDare.Client.Font.CalcWidth(this.Font, Text, FontSize, Bold, Italic);
			Point caretPoint = new Point(TextPadding.Left + width + textOffset, TextPadding.Top);
			// Keeps the caret inside the padded area. For example, width 100, padding 5, text 120
			// wide and offset 0 put the caret at 125; one step moves it to 75 and the offset to
			// -50. Scrolling back right shifts by the full inner width.
			while (caretPoint.X >= windowArea.Width - TextPadding.Right) {
				caretPoint.X -= windowArea.Width / 2;
				textOffset -= windowArea.Width / 2;
			}
			while (caretPoint.X < TextPadding.Left) {
				caretPoint.X += windowArea.Width - TextPadding.Left  - TextPadding.Right;
				textOffset += windowArea.Width - TextPadding.Left - TextPadding.Right;
			}
			// The offset never goes positive, so short text stays against the left padding.
			if (textOffset > 0) {
				caretPoint.X -= textOffset;
				textOffset = 0;
			}
			base.Render(batch, x, y);
			if (this.HasFocus && caretOn) {
				batch.Draw(caretTexture, new Rectangle(x + caretPoint.X, y + caretPoint.Y, 1, windowArea.Height - TextPadding.Top - TextPadding.Bottom), Color.White * Opacity);
			}
		}

		protected override TimeSpan? Update(TimeSpan currentTime) {
			if (this.HasFocus) {
				if (caretTime == TimeSpan.Zero) {
					caretTime = currentTime;
					caretOn = true;
				}
				TimeSpan time = currentTime - caretTime;
				// Multiple alternations can come if we call this after a long time, or try to catch up if previous calls were really slow.
				while (time >= caretFlashTime) {
					time -= caretFlashTime;
					caretTime += caretFlashTime;
					caretOn = !caretOn;
				}
			}
			return base.Update(currentTime);
		}

		public override void SetFocus() {
			// Restarting the blink makes the caret visible as soon as focus arrives.
			base.SetFocus();
            caretTime = TimeSpan.Zero;
		}
	}
}
