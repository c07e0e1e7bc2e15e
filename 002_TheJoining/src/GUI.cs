/*
 * Manages a flat list of top-level widgets, their by-name index, keyboard focus and XML state.
 * Each frame, Update updates the children and then passes the text typed since the previous call
 * to the focused widget. Render draws all children in list order, in one immediate-mode,
 * alpha-blended batch. Add binds a widget to this manager and focuses it; Remove, or the widget's
 * own unload, takes it out again.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Indigo.Framework;
using Indigo.Framework.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LudumDare.Client {
	public class GUI {
		private SpriteBatch spriteBatch;
		private TimeSpan lastTime;
		private List<Widget> children;
		private Dictionary<string, Widget> namedChildren;
		private Widget focus;
		private MouseState lastMouseState;

		/// <summary>
		/// Read from the engine once in the constructor, whereas Render reads the engine's screen
		/// size on every call.
		/// </summary>
		private Point screenSize;

		#region Constructors

		public GUI()
			: this(string.Empty) {
		}

		string defaultFont = "Bitstream Vera Sans";
		public GUI(string defaultFont) {
			if (!string.IsNullOrEmpty(defaultFont)) {
				this.defaultFont = defaultFont;
			}
			children = new List<Widget>();
			namedChildren = new Dictionary<string, Widget>();

			spriteBatch = new SpriteBatch(Engine.GraphicsDevice);
			screenSize = new Point(Engine.ScreenWidth, Engine.ScreenHeight);
		}
		#endregion


		#region Update & Child management

		public bool Update(TimeSpan currentTime) {
			MouseState currentMouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
			bool first = true;

			// Children are visited last-to-first, the reverse of drawing order, so the widget
			// drawn on top is updated first. The flag is passed by reference so each child can see
			// what earlier siblings left in it.
			for (int i = children.Count - 1; i >= 0; i--) {
				children[i].UpdateAll(currentTime, 0, 0, ref first);
			}
			lastTime = currentTime;
			lastMouseState = currentMouseState;
			return DelegateInput();
		}

		public void Render() {
			Rectangle rect = new Rectangle(0, 0, Engine.ScreenWidth, Engine.ScreenHeight);
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

			foreach (Widget w in children) {
				w.RenderAll(spriteBatch, 0, 0, rect);
			}
			spriteBatch.End();
		}

		/// <summary>
		/// Returns false for a duplicate instance or a clashing non-empty name, but the default
		/// font is filled in before those checks. A widget already owned by another GUI throws
		/// InvalidGuiManagerException, and a successful Add always takes focus.
		/// </summary>
		public bool Add(Widget widget) {
			if (string.IsNullOrEmpty(widget.Font)) {
				widget.Font = this.defaultFont;
			}
			if (children.Contains(widget)) {
				return false;
			}
			if (!string.IsNullOrEmpty(widget.Name) && namedChildren.ContainsKey(widget.Name)) {
				return false;
			}
			if (widget.GuiManager == null) {
				widget.SetGuiManager(this);
			} else if (widget.GuiManager != this) {
				throw new InvalidGuiManagerException(widget, this);
			}
			children.Add(widget);
			if (!string.IsNullOrEmpty(widget.Name)) {
				namedChildren.Add(widget.Name, widget);
			}
			// An unloading widget is taken out of both collections through Remove.
			widget.OnUnload += new UnloadEventHandler(WidgetUnloaded);

			SetFocus(widget);
			return true;
		}

		public bool Remove(Widget widget) {
			if (!children.Contains(widget)) {
				return false;
			}
			if (!string.IsNullOrEmpty(widget.Name) && !namedChildren.ContainsKey(widget.Name)) {
				return false;
			}
			if (widget.HasFocus) {
				SetFocus(null);
			}
			children.Remove(widget);
			if (!string.IsNullOrEmpty(widget.Name)) {
				namedChildren.Remove(widget.Name);
			}
			return true;
		}

		public void Clear() {
			for (int i = children.Count - 1; i >= 0; i--) {
				children[i].Unload();
			}
			children.Clear();
		}

		private void WidgetUnloaded(Widget widget) {
			Remove(widget);
		}
		#endregion


		#region Input management
		public void SetFocus(Widget widget) {
			// Setting the current focus again skips LostFocus but still calls SetFocus on it.
			if (focus != null && focus != widget) {
				focus.LostFocus();
			}
			focus = widget;
			if (widget != null) {
				focus.SetFocus();
			}
		}
		private bool DelegateInput() {
			// The buffer is drained on every call, even when nothing is focused, so text typed
			// while no widget has focus is discarded.
			string text = Engine.TextInput.Buffer;
			Engine.TextInput.ClearBuffer();
			if (focus == null) {

				return false;
			}
			return focus.ReceiveInput(text);

		}
		#endregion
		#region XML saving/loading
		public XElement ToXml() {
			XElement xml = new XElement("GUI");

			foreach (Widget widget in namedChildren.Values) {
				if (widget.Serializable) {
					xml.Add(widget.ToXml());
				}
			}
			return xml;
		}
		public void FromXml(XElement xmlDoc) {
			// Expects a GUI child element. Only widgets already registered under a matching name
			// are updated, and all other entries are skipped.
			foreach (XElement element in xmlDoc.Element("GUI").Elements("Widget")) {
				string name = element.AttributeToString("name");
				if (!string.IsNullOrEmpty(name) && namedChildren.ContainsKey(name)) {
					namedChildren[name].FromXml(element);
				}
			}
		}
		#endregion
		#region Properties

		public Dictionary<string, Widget> Child {
			get {
				return namedChildren;
			}
		}
		public int ScreenWidth {
			get {
				return screenSize.X;
			}
		}
		public int ScreenHeight {
			get {
				return screenSize.Y;
			}
		}
		public Point ScreenSize {
			get {
				return screenSize;
			}
		}
		#endregion
	}
}
