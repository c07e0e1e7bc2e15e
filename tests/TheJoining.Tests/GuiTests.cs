/*
 * Tests the GUI and its widgets: focus moving as widgets are added and removed, typed input in a
 * text box, moves and fades driven by time, mouse events below hidden parents, saving and loading
 * through XML, and label sizing. Run drives UpdateAll with times counted from 0 in steps of 1/60
 * s, so each call starts its clock over.
 */
using System;
using System.Xml.Linq;
using LudumDare.Client;
using Microsoft.Xna.Framework;
using Xunit;

namespace TheJoining.Tests
{
    [Collection("Game")]
    public class GuiTests
    {
        // Runs the widget's per-frame update for the given seconds at 60 frames a second.
        static void Run(Widget widget, double seconds)
        {
            // handleMouse is passed by reference so an update can change it, and the loop carries
            // whatever value it is left with into the next frame.
            bool handleMouse = true;

            for (double t = 0; t <= seconds; t += 1 / 60.0)
            {
                widget.UpdateAll(TimeSpan.FromSeconds(t), 0, 0, ref handleMouse);
            }
        }

        [Fact]
        public void AFocusedTextBoxTypesDeletesAndSubmits()
        {
            var gui = new GUI();
            var box = new TextBox(Helpers.FontName, 0, 0, 200);
            object submitted = "nothing";
            box.OnSubmit += (source, info) => submitted = info;
            gui.Add(box);

            // "\b" removes the character before it, so "ab\bc" leaves "ac".
            box.ReceiveInput("ab\bc");
            Assert.Equal("ac", box.Text);

            // Return submits the text as the event's info. Escape, tested next, submits null.
            box.ReceiveInput("\r");
            Assert.Equal("ac", submitted);

            box.ReceiveInput("\u001b");
            Assert.Null(submitted);
        }

        [Fact]
        public void AddingMovesTheFocusAndRemovingTakesItAway()
        {
            var gui = new GUI();
            var first = new TextBox(Helpers.FontName, 0, 0, 200);
            var second = new TextBox(Helpers.FontName, 0, 40, 200);

            gui.Add(first);
            // Each added text box takes the focus. Removing the focused box leaves it without
            // focus, and ReceiveInput then returns false.
            Assert.True(first.HasFocus);

            gui.Add(second);
            Assert.False(first.HasFocus);
            Assert.True(second.HasFocus);

            gui.Remove(second);
            Assert.False(second.HasFocus);
            Assert.False(second.ReceiveInput("x"));
        }

        [Fact]
        public void AWidgetOfAnotherGuiIsRefused()
        {
            var owner = new GUI();
            var widget = new Widget(0, 0, 10, 10);
            owner.Add(widget);

            // A widget already added to one GUI throws when added to another. GC.KeepAlive keeps
            // the first GUI reachable until after the assertion.
            Assert.Throws<InvalidGuiManagerException>(() => new GUI().Add(widget));
            GC.KeepAlive(owner);
        }

        [Theory]
        [InlineData(WidgetMoveStyle.LINEAR)]
        [InlineData(WidgetMoveStyle.RECTANGLEX)]
        [InlineData(WidgetMoveStyle.RECTANGLEY)]
        public void MoveToReachesItsTarget(WidgetMoveStyle style)
        {
            // Padding 3 puts the client area 3 pixels inside the window on each side, so after a
            // move to (120, 45) the saved client area starts at (123, 48).
            var widget = new Widget("moving", 0, 0, 10, 10, new Padding(3)) { Serializable = true, SaveSizeAndPosition = true };

            widget.MoveTo(120, 45, style);
            // Ten seconds of updates are given so that each move style can finish.
            Run(widget, 10);

            Assert.Equal(new Point(120, 45), widget.Position);
            XElement client = widget.ToXml().Element("WidgetElements").Element("clientArea");
            Assert.Equal((123, 48), ((int)client.Attribute("x"), (int)client.Attribute("y")));
        }

        [Fact]
        public void AHiddenWidgetsGrandchildGetsNoMouseEvents()
        {
            var panel = new Widget(0, 0, 100, 100);
            var inner = new Widget(0, 0, 100, 100);
            var button = new Widget(10, 10, 20, 20);
            bool over = false;
            button.OnMouseOver += (source, x, y) => over = true;
            panel.AddChild(inner);
            inner.AddChild(button);
            panel.SetVisible(false);
            // The cursor at (15, 15) lies over the button's 20 × 20 area from (10, 10), yet the
            // hidden panel must keep mouse events from reaching it two levels down.
            Engine.Cursor = new Point(15, 15);

            Run(panel, 0.1);

            Assert.False(over);
        }

        [Fact]
        public void HideFadesTheOpacityToZero()
        {
            var widget = new Widget(0, 0, 10, 10);

            widget.Hide();
            Run(widget, 0.1);
            // About 0.1 s into the hide, the opacity is partway. After a further 0.5 s run it must
            // have reached 0.
            Assert.InRange(widget.Opacity, 0.1f, 0.9f);

            Run(widget, 0.5);
            Assert.Equal(0f, widget.Opacity);
        }

        [Fact]
        public void SavedSizeAndPositionComeBack()
        {
            var saved = new GUI();
            saved.Add(new Widget("panel", 10, 20, 30, 40, new Padding(3)) { Serializable = true, SaveSizeAndPosition = true });
            var loaded = new GUI();
            var panel = new Widget("panel", 0, 0, 5, 5) { SaveSizeAndPosition = true };
            loaded.Add(panel);

            // The saved XML goes in as a child of a Settings element. The loaded widget is matched
            // to it by the name "panel".
            loaded.FromXml(new XElement("Settings", saved.ToXml()));

            Assert.Equal(new Rectangle(10, 20, 30, 40), panel.WindowArea);
            // The client size follows the saved padding of 3 on each side: 30 − 6 by 40 − 6,
            // although the loaded panel was made without padding.
            Assert.Equal((24, 34), (panel.ClientWidth, panel.ClientHeight));
        }

        [Fact]
        public void ALabelSizesItselfToItsText()
        {
            Font font = Engine.DefaultFont;
            var label = new Label("Hello", Helpers.FontName, 0, 0);
            float size = Font.GetDefaultSize(Helpers.FontName);

            // A label is its text's width and line height at the font's default size, plus 10 in
            // each direction, and it resizes when its text changes.
            Assert.Equal(font.CalcWidth("Hello", size, false, false) + 10, label.Width);
            Assert.Equal(font.GetLineSize(size, false, false) + 10, label.Height);

            label.Text = "Hello world";
            Assert.Equal(font.CalcWidth("Hello world", size, false, false) + 10, label.Width);
        }

        [Fact]
        public void ChangingTheTabSettingsReprocessesTheText()
        {
            var label = new Label("a\tb", Helpers.FontName, 0, 0);
            int width = label.Width;

            // A tab becomes TabSize spaces and the label narrows. IgnoreTab drops the tab instead,
            // and turning it back off re-expands the raw text set in the meantime.
            label.TabSize = 2;
            Assert.Equal("a  b", label.Text);
            Assert.True(label.Width < width);

            label.IgnoreTab = true;
            Assert.Equal("ab", label.Text);

            label.Text = "c\td";
            label.IgnoreTab = false;
            Assert.Equal("c  d", label.Text);
        }
    }
}
