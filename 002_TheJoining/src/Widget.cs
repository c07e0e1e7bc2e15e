/*
 * Implements the base node of a GUI widget tree, where each widget owns a list of children placed
 * relative to its client area. Each frame, UpdateAll visits the children last to first, then this
 * widget's movement or mouse handling, its fade and the Update hook, while one shared ref flag
 * lets the first widget hit by a button edge stop the widgets checked after it from handling that
 * edge. RenderAll draws this widget and then its children first to last, narrowing a scissor clip
 * down the tree. Show, Hide and SetOpacity drive opacity fades, and MoveTo starts animated moves
 * advanced by Update. Focus goes through a shared GUI manager, and named children can be saved to
 * and restored from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Indigo.Framework.Xna.Input;
using Indigo.Framework.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Indigo.Framework;
using Microsoft.Xna.Framework.Input;
using Indigo.Framework.Xna;

namespace LudumDare.Client
{
    /// <summary>
    /// Base widget class.  By default it behaves as a "dummy" widget.
    /// To do anything useful, make a subclass or use one of the predefined ones.
    /// </summary>
    public class Widget
    {
        #region Internal Stuff

        /// <summary>
        /// Weak reference to the GUI manager, so it does not keep that manager alive. It is read
        /// through GuiManager, which gives null when it is unset or the target has been collected.
        /// SetGuiManager and AddChild fill it in and pass it down to children.
        /// </summary>
        private WeakReference guiManager;
        /// <summary>
        /// Weak reference to the parent widget, set by SetParent from AddChild and RemoveChild.
        /// GetScreenArea follows it up the tree through the Parent property.
        /// </summary>
        private WeakReference parent;

        /// <summary>
        /// The constructor sets this false, so the base widget never takes focus. SetFocus returns
        /// early unless a subclass sets it true.
        /// </summary>
        protected bool canFocus;
        /// <summary>
        /// Gates keyboard delivery: ReceiveInput returns false at once unless it is set. SetFocus
        /// sets it and LostFocus clears it. The public HasFocus setter changes it without raising
        /// either event.
        /// </summary>
        private bool hasFocus;

        /// <summary>
        /// Set this to false to prevent clipping.  NOTE: changing this while the
        /// widget is in the process of rendering anything will cause Invalid Scissor Rectangle
        /// exceptions!
        /// </summary>
        private bool enforceClipping;

        /// <summary>
        /// Kept in the same parent-relative space as windowArea, not relative to windowArea. The
        /// padding is the gap between the two rectangles. For example, windowArea (10,20,100,50)
        /// with padding 5 on every side gives clientArea (15,25,90,40). Children are offset by
        /// clientArea.X and clientArea.Y when they are updated and rendered.
        /// </summary>
        protected Rectangle clientArea;
        /// <summary>
        /// Position and size relative to the parent's client-area origin. It is the hit-test
        /// rectangle for mouse input and the rectangle intersected into the clip during RenderAll.
        /// </summary>
        protected Rectangle windowArea;

        /// <summary>
        /// Order matters: RenderAll draws from first to last, so later children appear on top, and
        /// UpdateAll visits from last to first, so the topmost child gets the first chance at mouse
        /// input.
        /// </summary>
        private List<Widget> children;
        /// <summary>
        /// Mirrors the named members of children by name. AddChild refuses a widget whose non-empty
        /// name is already a key, and ToXml and FromXml only walk this dictionary.
        /// </summary>
        private Dictionary<string, Widget> namedChildren;

        /// <summary>
        /// The elapsed amount of time since this widget was last updated.
        /// </summary>
        protected TimeSpan lastTime;

        /// <summary>
        /// Gets the name of the widget.  Note that this is just a nametag -- you can have more than one
        /// widget with the same name, multiple children named the same will just be overwritten.
        /// </summary>
        private string name;

        /// <summary>
        /// Is the widget disabled?  This determines if the widget will accept mouse input or not.
        /// </summary>
        protected bool disabled;

        /// <summary>
        /// Is the widget visible?  Invisible widgets are not updated for input or rendering, so
        /// they will not accept keyboard or mouse input, and will not recieve any mouse events.
        /// </summary>
        protected bool visible;

        /// <summary>
        /// Defines if this widget is locked or not, if so then it will return false when it tries to close.
        /// </summary>
        protected bool locked;

        /// <summary>
        /// Set by Unload. Close checks it so that it does not call Unload again when Unload is
        /// already running.
        /// </summary>
        private bool unloading;
        /// <summary>
        /// Set at the start of Close and cleared when OnClose vetoes. Unload reads it to skip
        /// calling Close when the close is already in progress.
        /// </summary>
        private bool closing;

        /// <summary>
        /// ToXml returns null while this is false, and FromXml sets it to true.
        /// </summary>
        private bool serializable;
        /// <summary>
        /// Both ElementsToXml and ElementsFromXml check it, so the rectangles are written only if
        /// it is true at save time and applied only if it is true at load time.
        /// </summary>
        protected bool saveSizeAndPosition;

        /// <summary>
        /// Hover state from the previous handled frame. Comparing it with isMouseOver turns
        /// hovering into one MouseOver on entry and one MouseOut on exit.
        /// </summary>
        private bool wasMouseOver;

        /// <summary>
        /// Pointer position in client-area coordinates from the previous HandleMouseInput call,
        /// passed to MouseMove as the previous position. Until that first call it holds the
        /// absolute cursor position from the constructor.
        /// </summary>
        private Point mousePos;
        /// <summary>
        /// Mouse state from the previous HandleMouseInput call. Each widget keeps its own copy, so
        /// press and release edges are found per widget by comparing it with the current state.
        /// </summary>
        private MouseState lastMouseState;
        /// <summary>
        /// Whether the left button was held at the end of the previous handled frame. A release
        /// raises Click only if this is true, and a press counts toward a double click only if it
        /// is false.
        /// </summary>
        private bool wasLeftMouseDown;

        /// <summary>
        /// Refreshed only while the widget is visible, not fading and still entitled to the mouse.
        /// In other frames it keeps its old value.
        /// </summary>
        protected bool isMouseOver;

        //widget moving stuffs

        private bool moving;
        /// <summary>
        /// Chosen in MoveTo. Move uses it to pick the linear or the two-leg rectangular stepping.
        /// </summary>
        private WidgetMoveStyle moveStyle;

        

        #region Move storage variables 

        //move distance
        private double distanceToTarget;
        /// <summary>
        /// Path length covered so far, written back by Move after each step. The move ends when it
        /// rounds to at least distanceToTarget rounded.
        /// </summary>
        private double moved;
        //used to calculate if we're done or not

        //target coordinates to move to
        private Vector2 moveTarget;
        //where our rectangular moves will take us first
        private Vector2 rectangleTarget1, rectangleTarget2;
        /// <summary>
        /// Start of a rectangular move. The length of each leg is measured from this point.
        /// </summary>
        private Vector2 rectangleOriginalLocation;

        //speed stuff
        private double moveSpeed;
        /// <summary>
        /// Simulated time reached by the fixed 16 ms move steps. Null means the move has just
        /// started, so the next MoveLinear call only records the start time.
        /// </summary>
        private TimeSpan? moveTime;
        /// <summary>
        /// Float position that keeps sub-pixel progress between steps. windowArea only gets a
        /// rounded copy of it.
        /// </summary>
        private Vector2 movePosition;
        //acceleration of the speed
        private double acceleration;

        #endregion

        /// <summary>
        /// Time of the last left press in the client area that could start a double click. It goes
        /// back to zero after a double click, so a third quick press starts a new pair instead of
        /// firing again.
        /// </summary>
        private TimeSpan lastClickTime;

        #region Fading Stuff

        /// <summary>
        /// Opacity the widget goes back to when shown. Only SetOpacity changes it, and Show and
        /// ShowChildren fade or snap to it.
        /// </summary>
        private float maxOpacity;
        /// <summary>
        /// End value of the current fade.
        /// </summary>
        private float targetOpacity;
        /// <summary>
        /// Opacity when the current fade began. UpdateOpacity blends from this value to
        /// targetOpacity.
        /// </summary>
        private float fromOpacity;

        /// <summary>
        /// The widget's opacity - this value is used to blend the widget's image. (0 is transparent, 1 is opaque)
        /// </summary>
        private float opacity;

        /// <summary>
        /// Null until the first UpdateOpacity after FadeToOpacity, which only records the time.
        /// This way the fade clock starts at an update and not when the fade was requested.
        /// </summary>
        private TimeSpan? fadeStartTime;
        /// <summary>
        /// Time for a full fade between 0 and 1. Smaller changes take a proportionally shorter
        /// time.
        /// </summary>
        private TimeSpan fadeDuration;
        /// <summary>
        /// While true, UpdateAll calls UpdateOpacity, mouse handling is skipped, and RenderAll
        /// keeps drawing even after visible has been cleared.
        /// </summary>
        private bool fading;

        #endregion

        #region Events

        /// <summary>
        /// Each event is raised by a protected virtual method with a null check, so it fires only
        /// when subscribed and only while overrides still call the base method.
        /// </summary>
        public event FocusEventHandler OnFocus;

        public event LostFocusEventHandler OnLostFocus;

        public event ClickEventHandler OnClick;

        public event DoubleClickEventHandler OnDoubleClick;

        public event MouseOverEventHandler OnMouseOver;

        public event MouseOutEventHandler OnMouseOut;

        public event MouseDownEventHandler OnMouseDown;

        public event MouseUpEventHandler OnMouseUp;

        public event MouseMoveEventHandler OnMouseMove;

        /// <summary>
        /// The handler returns whether it used the character and can set its ref flag to keep
        /// KeyPressed from running.
        /// </summary>
        public event KeyPress OnKeyPress;

        public event SubmitEventHandler OnSubmit;

        /// <summary>
        /// The handler can set its ref flag to true to veto the close, and Close then returns false
        /// without unloading.
        /// </summary>
        public event CloseEventHandler OnClose;

        public event UnloadEventHandler OnUnload;


        #endregion 

        #endregion

        #region Constructors

        /// <summary>
        /// Each shorter constructor chains down to the name, rectangle and padding one, with an
        /// empty name and zero padding where none is given.
        /// </summary>
        public Widget(int x, int y, int width, int height)
            : this(new Rectangle(x, y, width, height), new Padding(0))
        {
        }

        public Widget(int x, int y, int width, int height, Padding padding)
            : this(new Rectangle(x, y, width, height), padding)
        {
        }

        public Widget(Rectangle windowArea)
            : this("", windowArea, new Padding(0))
        {
        }

        public Widget(Rectangle windowArea, Padding padding)
            : this("", windowArea, padding)
        {
        }

        public Widget(string name, int x, int y, int width, int height)
            : this(name, new Rectangle(x, y, width, height), new Padding(0))
        {
        }

        public Widget(string name, int x, int y, int width, int height, Padding padding)
            : this(name, new Rectangle(x, y, width, height), padding)
        {
        }

        public Widget(string name, Rectangle windowArea, Padding padding)
        {
            // windowArea must be assigned before SetPadding, because the client area is computed
            // from it.
            this.windowArea = windowArea;
            this.clientArea = Rectangle.Empty;
            // Fills clientArea from windowArea and the padding. The Rectangle.Empty written just
            // before only gives it a defined start.
            this.SetPadding(padding);
            children = new List<Widget>();
            namedChildren = new Dictionary<string, Widget>();
            this.name = name;

            wasMouseOver = false;

            // Seeds the previous pointer position with absolute cursor coordinates, which is what
            // the first MouseMove receives as its previous position.
            mousePos = new Point(Engine.Cursor.X, Engine.Cursor.Y);
            // Taking the current state now means a button already held when the widget is built is
            // seen as still down, not as a new press.
            lastMouseState = Mouse.GetState();
            wasLeftMouseDown = false;

            visible = true;

            // Fully opaque with every fade endpoint equal, so no fade is pending at start.
            opacity = 1f;
            targetOpacity = opacity;
            fromOpacity = opacity;
            maxOpacity = opacity;
            // Default full-range fade time. A fade from 1 to 0 takes 0.25 s and a fade from 1 to
            // 0.5 takes 0.125 s.
            fadeDuration = TimeSpan.FromSeconds(0.25);

            // Clipping is on by default, so RenderAll scissors every widget to its window
            // rectangle.
            enforceClipping = true;

            canFocus = false;

            lastClickTime = TimeSpan.Zero;

            saveSizeAndPosition = false;
        }

        #endregion

        #region Update

        /// <summary>
        /// This function is called every frame and updates the widget.  It also updates any children.
        /// </summary>
        public virtual Widget UpdateAll(TimeSpan currentTime, int x, int y, ref bool handleMouse, bool parentVisible = true)
        {
            // Children go first and in reverse order, so the topmost child can clear handleMouse
            // before its siblings beneath and before this widget read it.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                // A child's update can raise events whose handlers change this list, so the index
                // is checked again before each use.
                if (children.Count > i)
                {
                    // Each child gets this widget's client-area origin as its offset, because
                    // child windowAreas are relative to it. Visibility is combined down the tree,
                    // so a hidden ancestor makes every child below it behave as hidden.
                    children[i].UpdateAll(currentTime, x + this.clientArea.X, y + this.clientArea.Y, ref handleMouse, visible && parentVisible);
                }
            }

            // Find out where the mouse pointer is on this widget.
            Point relativePos = new Point(Engine.Cursor.X - x,
                Engine.Cursor.Y - y);

            // While animating a move, mouse handling is skipped for the whole frame, so no hover
            // or click events are raised and lastMouseState is not refreshed.
            if (moving)
            {
                Move(currentTime);
            }
            else
            {
                HandleMouseInput(relativePos, ref handleMouse, parentVisible, currentTime);
            }

            if (fading)
            {
                UpdateOpacity(currentTime);
            }

            // The subclass hook chooses the time recorded in lastTime. A null result records the
            // current time.
            TimeSpan? time = Update(currentTime);

            if (time == null)
                this.lastTime = currentTime;
            else
                this.lastTime = time.Value;

            // Returns this widget whenever handleMouse is false on exit. That includes the case
            // where a child or a sibling visited earlier had already cleared it, and null is
            // returned otherwise.
            if (!handleMouse)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Internal, per-frame widget pre-update.
        /// Returns the time to record as the last update time, or null to use the current time.
        /// </summary>
        protected virtual TimeSpan? Update(TimeSpan currentTime)
        {
            // The base hook records the current frame time.
            return currentTime;
        }

        private void HandleMouseInput(Point relativePos, ref bool handleMouse, bool parentVisible, TimeSpan currentTime)
        {
            // Polls the device itself instead of sharing one state across the tree. Edges are
            // found against this widget's own lastMouseState.
            MouseState mouseState = Mouse.GetState();

            // Pointer relative to the client-area origin, the coordinate every mouse event
            // receives. For example, relativePos (20,30) with clientArea at (15,25) gives (5,5).
            Point modifiedRelative = new Point(relativePos.X - clientArea.X, relativePos.Y - clientArea.Y);

            bool leftClicked = false;
            bool leftDown = false;
            bool leftReleased = false;
            bool rightClicked = false;
            bool rightDown = false;
            bool rightReleased = false;
            bool middleClicked = false;
            bool middleDown = false;
            bool middleReleased = false;


            //we use if engine is active here to try to prevent the 4 billion mouse button press events
            //if the user holds them down and alt-tabs away from the engine, then com back
            if (Engine.IsActive)
            {
                // For each button, pressed now but released before is a press edge, held in both
                // frames is down, and released now but pressed before is a release edge. These
                // three cases are exclusive.
                if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
                {
                    leftClicked = true;
                }
                else if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Pressed)
                {
                    leftDown = true;
                }
                else if (mouseState.LeftButton == ButtonState.Released && lastMouseState.LeftButton == ButtonState.Pressed)
                {
                    leftReleased = true;
                }

                if (mouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Released)
                {
                    rightClicked = true;
                }
                else if (mouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Pressed)
                {
                    rightDown = true;
                }
                else if (mouseState.RightButton == ButtonState.Released && lastMouseState.RightButton == ButtonState.Pressed)
                {
                    rightReleased = true;
                }

                if (mouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Released)
                {
                    middleClicked = true;
                }
                else if (mouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Pressed)
                {
                    middleDown = true;
                }
                else if (mouseState.MiddleButton == ButtonState.Released && lastMouseState.MiddleButton == ButtonState.Pressed)
                {
                    middleReleased = true;
                }
            }


            // There are three cases: the widget is shown and may still take the mouse, it is shown
            // but the input was already taken, or it is hidden or fading.
            if (visible && parentVisible
                && !fading && handleMouse)
            {
                //if the mouse is inside our window rectangle
                this.isMouseOver = windowArea.Contains(relativePos);
                bool outsideClick = false;

                //determine if another widget gets the mouse event - if we did hit the window but not the client area, then there is no point to continue on with this widget
                if (leftClicked || rightClicked || middleClicked || leftReleased || rightReleased || middleReleased)
                {
                    // Any press or release edge inside the window of an enabled widget takes the
                    // mouse for this frame. The widgets visited later, such as lower siblings and
                    // this widget's parent, then see handleMouse as false.
                    if (isMouseOver && !disabled)
                    {
                        handleMouse = false;
                    }
                    else
                    {
                        // An edge outside the window, or on a disabled widget, counts as a click
                        // elsewhere.
                        outsideClick = true;
                    }
                }

                // The block also runs on the frame the pointer leaves, so that MouseOut and one
                // last MouseMove are raised.
                if (isMouseOver || wasMouseOver)
                {
                    if (!disabled)
                    {
                        if (!wasMouseOver)
                        {
                            // Entry transition, raised once before the first MouseMove while
                            // hovering.
                            MouseOver(modifiedRelative.X, modifiedRelative.Y);
                            wasMouseOver = true;
                        }
                        else if (!isMouseOver)
                        {
                            // Exit transition, raised once. wasMouseOver is then cleared so later
                            // frames skip this block.
                            MouseOut(modifiedRelative.X, modifiedRelative.Y);
                            wasMouseOver = false;
                        }

                        // Raised on every hovered frame and on the exit frame. The button flags
                        // are the held states, so they are false on the frame a button is first
                        // pressed.
                        MouseMove(modifiedRelative.X, modifiedRelative.Y, mousePos.X, mousePos.Y, leftDown, middleDown, rightDown);

                        // If the mouse is on this widget and the mousedown from last frame is false
                        if (isMouseOver)
                        {
                            if (leftClicked)
                            {
                                MouseDown(modifiedRelative.X, modifiedRelative.Y, MouseButton.LEFT);

                                // Only a fresh left press inside the client area counts toward a
                                // double click. The first press stores its time and a second
                                // within Engine.DoubleClickTime fires DoubleClick and resets the
                                // stored time. For example, presses at 1.0 s and 1.3 s with a 0.5
                                // s window fire on the second. Because lastClickTime starts at
                                // zero, a press within that window of time zero also passes the
                                // test.
                                if (!wasLeftMouseDown && clientArea.Contains(relativePos))
                                {
                                    if (currentTime - lastClickTime <= Engine.DoubleClickTime)
                                    {
                                        lastClickTime = TimeSpan.Zero;
                                        DoubleClick();
                                    }
                                    else
                                    {
                                        lastClickTime = currentTime;
                                    }
                                }
                            }
                            else if (leftReleased)
                            {
                                MouseUp(modifiedRelative.X, modifiedRelative.Y, MouseButton.LEFT);

                                // Click fires on release, not on press, and needs the left button
                                // to have been held at the end of the last handled frame and the
                                // release to be inside the client area. A double click therefore
                                // raises Click, then DoubleClick on the second press, then Click
                                // again.
                                if (wasLeftMouseDown && clientArea.Contains(relativePos))
                                {
                                    Click();
                                }
                            }

                            // The right and middle buttons only raise MouseDown and MouseUp, never
                            // Click or DoubleClick.
                            if (rightClicked)
                            {
                                MouseDown(modifiedRelative.X, modifiedRelative.Y, MouseButton.RIGHT);
                            }
                            else if (rightReleased)
                            {
                                MouseUp(modifiedRelative.X, modifiedRelative.Y, MouseButton.RIGHT);
                            }

                            if (middleClicked)
                            {
                                MouseDown(modifiedRelative.X, modifiedRelative.Y, MouseButton.MIDDLE);
                            }
                            else if (middleReleased)
                            {
                                MouseUp(modifiedRelative.X, modifiedRelative.Y, MouseButton.MIDDLE);
                            }
                        }
                    }

                }

                if (outsideClick)
                {
                    // Raised after the hover and press handling, for edges outside the window or
                    // on a disabled widget.
                    OutsideClick();
                }


                // Records the current left state for the next frame's Click and double-click
                // rules. It is only updated in this branch, and the hidden branch below clears it.
                if (mouseState.LeftButton == ButtonState.Released)
                {
                    wasLeftMouseDown = false;
                }
                else if (mouseState.LeftButton == ButtonState.Pressed)
                {
                    wasLeftMouseDown = true;
                }
            }
            else if (visible && parentVisible && !fading && !handleMouse)
            {
                // Another widget already took the mouse. Hover state is left as it was, but an
                // edge outside this window still raises OutsideClick.
                if (!windowArea.Contains(relativePos) && (leftClicked || rightClicked || middleClicked || leftReleased || rightReleased || middleReleased))
                {
                    OutsideClick();
                }
            }
            else
            {
                // When hidden or fading, the held-left flag is cleared so that a release after the
                // widget reappears cannot raise Click.
                wasLeftMouseDown = false;
            }

            // Stored in every branch, so each edge is reported only once even when the widget
            // ignored it.
            lastMouseState = mouseState;
            // Keeps the client-relative position as the previous position for the next MouseMove.
            mousePos = modifiedRelative;
        }

        /// <summary>
        /// Event methods to be defined in subclasses
        /// </summary>
        protected virtual void MouseOver(int x, int y)
        {
            // An override that does not call the base method stops the matching public event from
            // firing, and the same holds for each method below.
            if (OnMouseOver != null)
            {
                OnMouseOver(this, x, y);
            }
        }

        protected virtual void MouseOut(int x, int y)
        {
            if (OnMouseOut != null)
            {
                OnMouseOut(this, x, y);
            }
        }

        protected virtual void MouseMove(int x, int y, int prevX, int prevY, bool leftButton, bool middleButton, bool rightButton)
        {
            if (OnMouseMove != null)
            {
                OnMouseMove(this, x, y, prevX, prevY, leftButton, middleButton, rightButton);
            }
        }

        protected virtual void MouseDown(int x, int y, MouseButton button)
        {
            if (OnMouseDown != null)
            {
                OnMouseDown(this, x, y, button);
            }
        }

        protected virtual void MouseUp(int x, int y, MouseButton button)
        {
            if (OnMouseUp != null)
            {
                OnMouseUp(this, x, y, button);
            }
        }

        /// <summary>
        /// Focus is tried before OnClick, so focus handlers run first. SetFocus does nothing unless
        /// the widget can focus and is enabled.
        /// </summary>
        public virtual void Click()
        {
            SetFocus();
            if (OnClick != null)
            {
                OnClick(this);
            }
        }

        public virtual void DoubleClick()
        {
            SetFocus();
            if (OnDoubleClick != null)
            {
                OnDoubleClick(this);
            }
        }

        /// <summary>
        /// Hook for presses and releases landing outside the window. The base widget does nothing
        /// with it.
        /// </summary>
        public virtual void OutsideClick() {}

        /// <summary>
        /// Delivers typed text only to a focused and visible widget. KeyPress('\0') runs once per
        /// call even for an empty buffer, and then each character runs in order. It returns true if
        /// any of these calls reported the input as handled.
        /// </summary>
        public bool ReceiveInput(string buffer)
        {
            if (!hasFocus)
                return false;

            if (!visible)
                return false;

            bool ret = false;

            if (KeyPress('\0'))
                ret = true;

            foreach (char c in buffer)
                if (KeyPress(c))
                    ret = true;

            return ret;
        }

        /// <summary>
        /// The NUL character bypasses OnKeyPress and goes straight to KeyPressed. For other
        /// characters the handler runs first. If it leaves pass false, the result is true when
        /// KeyPressed returns true and otherwise the handler's result. If it sets pass, KeyPressed
        /// is skipped and the handler's result is returned.
        /// </summary>
        protected bool KeyPress(char c)
        {
            if (c == '\0')
            {
                return KeyPressed(c);
            }
            bool pass = false;

            bool key = false;

            if (hasFocus && OnKeyPress != null)
            {
                key = OnKeyPress(this, c, ref pass);
            }

            if (!pass)
            {
                if (!KeyPressed(c))
                {
                    return key;
                }
                return true;
            }

            return key;
        }

        /// <summary>
        /// The base widget does not handle any keys.
        /// </summary>
        protected virtual bool KeyPressed(char c)
        {
            return false;
        }

        /// <summary>
        /// Move this widget to a specified position.
        /// </summary>
        public void MoveTo(Point position, WidgetMoveStyle style)
        {
            MoveTo(position.X, position.Y, style);
        }

        /// <summary>
        /// Starts an animated move of windowArea's top-left corner. LINEAR goes straight to the
        /// target. RECTANGLEY first moves vertically to (current X, y) and then horizontally, and
        /// RECTANGLEX does the reverse. For example, a move from (0,0) to (30,40) has length 50 for
        /// LINEAR and 70 for either rectangular style.
        /// </summary>
        public void MoveTo(int x, int y, WidgetMoveStyle style)
        {
            switch (style)
            {
                case WidgetMoveStyle.LINEAR:
                    distanceToTarget =
                        Math.Sqrt(
                            Math.Pow((Math.Abs(x - this.windowArea.X)), 2) +
                            Math.Pow((Math.Abs(y - this.windowArea.Y)), 2));

                    break;
                case WidgetMoveStyle.RECTANGLEY:
                    distanceToTarget =
                        (Math.Abs(x - this.windowArea.X) + Math.Abs(y - this.windowArea.Y));

                    rectangleTarget1 = new Vector2(this.windowArea.X, y);
                    rectangleTarget2 = new Vector2(x, y);

                    rectangleOriginalLocation = new Vector2(this.windowArea.X, this.windowArea.Y);

                    break;
                case WidgetMoveStyle.RECTANGLEX:
                    distanceToTarget =
                        (Math.Abs(x - this.windowArea.X) + Math.Abs(y - this.windowArea.Y));

                    rectangleTarget1 = new Vector2(x, this.windowArea.Y);
                    rectangleTarget2 = new Vector2(x, y);

                    rectangleOriginalLocation = new Vector2(this.windowArea.X, this.windowArea.Y);

                    break;
            }

            //are we there? no point in moving to the point we're already at
            if (distanceToTarget < 0.01)
            {
                // Snaps straight to the target and also cancels any move in progress.
                moving = false;
                SetPosition(x, y);
                return;
            }

            // Restarts the step state. A null moveTime makes the first Move frame only record the
            // start time.
            movePosition = new Vector2(this.windowArea.X, this.windowArea.Y);
            moveTime = null;
            moved = 0;

            moving = true;
            moveStyle = style;
            moveSpeed = 0;
            moveTarget = new Vector2(x, y);

            // Speed changes by 1% of the total distance on each 16 ms step. For example, a
            // 50-pixel move accelerates by 0.5 pixels per step and reaches 2.5 after five steps.
            acceleration = distanceToTarget / 100;
        }

        /// <summary>
        /// Called from UpdateAll only while moving. It advances the chosen style and then checks
        /// for completion.
        /// </summary>
        private void Move(TimeSpan currentTime)
        {
            if (!moving)
            {
                return;
            }

            switch (moveStyle)
            {
                case WidgetMoveStyle.LINEAR:
                    moved = MoveLinear(currentTime, moveTarget, distanceToTarget, moved);
                    break;

                case WidgetMoveStyle.RECTANGLEY:
                case WidgetMoveStyle.RECTANGLEX:
                    moved = MoveRectangular(currentTime);
                    break;
            }

            // Both values are rounded before comparing. For example, 49.6 covered of 50 rounds to
            // 50 and 50, so the move ends and the widget snaps exactly to moveTarget.
            if (Math.Abs(Math.Round(moved)) >= Math.Abs(Math.Round(distanceToTarget)))
            {
                moving = false;
                SetPosition((int)Math.Round(moveTarget.X), (int)Math.Round(moveTarget.Y));
            }
        }

        /// <summary>
        /// Moves in fixed 16 ms steps, as many as have fully elapsed since moveTime. Leftover time
        /// carries over because moveTime only advances by whole steps, and the first call after
        /// MoveTo only records the start time and returns 0.
        /// </summary>
        private double MoveLinear(TimeSpan currentTime, Vector2 target, double distance, double distanceCovered)
        {
            TimeSpan processedTotal = TimeSpan.FromSeconds(0.016);

            if (moveTime == null)
            {
                moveTime = currentTime;

                return 0;
            }

            //we only want to process about 60 steps a second, accounting for lag spikes - 
            //if it lags for a second, we want to move 60 steps to account for it and keep our speed constant
            for (TimeSpan timeSince = currentTime - moveTime.Value; timeSince > processedTotal; timeSince -= processedTotal)
            {
                moveTime += processedTotal;

                // Speeds up while less than half of the given distance is covered, then slows
                // down. It only slows when the speed would stay above 0.1, so the widget keeps
                // moving until the completion check.
                if (distanceCovered < distance / 2)
                {
                    moveSpeed += acceleration;
                }
                else if(moveSpeed - acceleration > 0.1)
                {
                    moveSpeed -= acceleration;
                }

                // The direction toward the target is worked out again on every step. After
                // normalising, its length is 1, so each step adds exactly moveSpeed to the
                // distance covered. Steps are not clamped to the target, and Move snaps the final
                // position.
                Vector2 moveVector = target - this.movePosition;

                if (moveVector != Vector2.Zero)
                {
                    moveVector.Normalize();
                    movePosition += moveVector * (float)moveSpeed;

                    float lengthTravelled = moveVector.Length();

                    distanceCovered += lengthTravelled * moveSpeed;
                }


            }

            // windowArea gets the rounded float position through the virtual SetPosition, so
            // overrides see every frame of the animation.
            SetPosition((int)Math.Round(movePosition.X), (int)Math.Round(movePosition.Y));

            // Move stores this as the new moved value.
            return distanceCovered;
        }

        /// <summary>
        /// Runs each leg as a linear move toward that leg's corner and works out the leg's progress
        /// from the real movePosition. Second-leg results have the first leg's length added, so the
        /// value stays a total path length. For example, RECTANGLEY from (0,0) to (30,40) has a
        /// first leg of 40 and a second of 30, for a total of 70.
        /// </summary>
        private double MoveRectangular(TimeSpan currentTime)
        {
            double returnDistanceCovered;

            if (moveStyle == WidgetMoveStyle.RECTANGLEY)
            {
                // Stays on the first leg until the total covered reaches the vertical leg's
                // length.
                if (Math.Abs(this.moved) < Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y))
                {
                    returnDistanceCovered = MoveLinear(currentTime, rectangleTarget1, Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y),
                        Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y) - Math.Abs(rectangleTarget1.Y - movePosition.Y));
                }
                else
                {
                    returnDistanceCovered = MoveLinear(currentTime, rectangleTarget2, Math.Abs(rectangleTarget2.X - rectangleOriginalLocation.X),
                        Math.Abs(rectangleTarget2.X - rectangleOriginalLocation.X) - Math.Abs(rectangleTarget2.X - movePosition.X));
                    returnDistanceCovered += Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y);
                }

                // Once the first leg is covered, windowArea's Y is snapped to the leg's exact Y
                // before the horizontal leg continues.
                if (Math.Abs(Math.Round(returnDistanceCovered)) >= Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y))
                {
                    SetY((int)Math.Round(rectangleTarget1.Y));
                }
            }
            else
            {
                // The same as above with the legs swapped: horizontal first, then vertical.
                if (Math.Abs(this.moved) < Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X))
                {
                    returnDistanceCovered = MoveLinear(currentTime, rectangleTarget1, Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X),
                        Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X) - Math.Abs(rectangleTarget1.X - movePosition.X));
                }
                else
                {
                    returnDistanceCovered = MoveLinear(currentTime, rectangleTarget2, Math.Abs(rectangleTarget2.Y - rectangleOriginalLocation.Y),
                        Math.Abs(rectangleTarget2.Y - rectangleOriginalLocation.Y) - Math.Abs(rectangleTarget2.Y - movePosition.Y));
                    returnDistanceCovered += Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X);
                }

                if (Math.Abs(Math.Round(returnDistanceCovered)) >= Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X))
                {
                    SetX((int)Math.Round(rectangleTarget1.X));
                }
            }
            
            return returnDistanceCovered;
        }


        /// <summary>
        /// A widget hidden with a fade keeps drawing until the fade ends. The caller must already
        /// have begun the batch, because it may be ended and restarted here.
        /// </summary>
        public void RenderAll(SpriteBatch batch, int x, int y, Rectangle clipRect)
        {
            if (!visible && !fading)
                return;

            // The clip passed to the children is this one, so each descendant is clipped to the
            // overlap of every ancestor's window rectangle that enforces clipping.
            Rectangle myClip = clipRect;

            if (enforceClipping)
            {
                //restrict this drawing to the widget's rectangle and our parent drawing window (if there is one)
                myClip = Rectangle.Intersect(clipRect,
                    new Rectangle(x + windowArea.X, y + windowArea.Y,
                    windowArea.Width, windowArea.Height));

                // The scissor rectangle and rasterizer state only take effect at Begin, so the
                // batch is restarted in immediate mode with scissor testing on.
                batch.End();

                Engine.GraphicsDevice.ScissorRectangle = myClip;

                RasterizerState scissor = new RasterizerState();
                scissor.ScissorTestEnable = true;

                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, scissor);
            }
            else if (Engine.GraphicsDevice.RasterizerState.ScissorTestEnable)
            {
                // When clipping is off but an ancestor left scissor testing on, the batch is
                // restarted with default states, so this subtree draws unclipped.
                batch.End();

                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            }

            // Render gets the absolute top-left of the window area, while children get offsets
            // from the client-area origin.
            Render(batch, x + windowArea.X, y + windowArea.Y);


            foreach (Widget child in children)
            {
                child.RenderAll(batch, x + this.clientArea.X, y + this.clientArea.Y, myClip);
            }
        }

        /// <summary>
        /// This function is to a widget what OnPaint is to a control on a Windows form - It's called every frame to redraw 
        /// the widget and is only called if the image is visible.  The best practice is to use this as a function to render the widget, and not just to handle all of it.
        /// </summary>
        protected virtual void Render(SpriteBatch batch, int x, int y)
        {
            
        }

        /// <summary>
        /// The first call after FadeToOpacity only records the start time. The fade time is
        /// fadeDuration scaled by the size of the change, and opacity blends linearly. For example,
        /// a fade from 1 to 0 at 0.25 s, 0.1 s in, gives step 0.4 and opacity 0.6. When the
        /// endpoints are equal the duration is zero, and the first timed frame ends the fade.
        /// </summary>
        private void UpdateOpacity(TimeSpan currentTime)
        {
            if (fadeStartTime == null)
            {
                fadeStartTime = currentTime;
                return;
            }

            TimeSpan fadeDistance = TimeSpan.FromSeconds(fadeDuration.TotalSeconds * Math.Min(Math.Max(Math.Abs(targetOpacity - fromOpacity), 0), 1f));

            float step;

            step = Math.Min(Math.Max((float)((currentTime - fadeStartTime.Value).TotalSeconds / fadeDistance.TotalSeconds), 0f), 1f);

            opacity = targetOpacity * step + fromOpacity * (1.0f - step);

            // At the end, the exact target is set and fading stops, which lets mouse input resume
            // and lets a faded-out widget stop rendering.
            if ((currentTime - fadeStartTime.Value).TotalSeconds >= fadeDistance.TotalSeconds)
            {
                opacity = targetOpacity;
                fading = false;
            }
        }

        #endregion

        #region Size And Position Functions

        public void SetWidth(int width)
        {
            SetSize(width, windowArea.Height);
        }

        public void SetHeight(int height)
        {
            SetSize(windowArea.Width, height);
        }

        /// <summary>
        /// Recovers the current padding from the gap between the two rectangles and then applies it
        /// to the new size. For example, a 100x50 window with 5-pixel padding resized to 200x80
        /// gets a 190x70 client area.
        /// </summary>
        public virtual void SetSize(int width, int height)
        {
            Padding padding = new Padding(clientArea.X - windowArea.X, clientArea.Y - windowArea.Y, 
                windowArea.Right - clientArea.Right, windowArea.Bottom - clientArea.Bottom);

            this.windowArea.Width = width;
            this.windowArea.Height = height;

            this.SetPadding(padding);
        }

        /// <summary>
        /// The client area is derived from windowArea, so this must run again after any change to
        /// the window rectangle.
        /// </summary>
        public void SetPadding(Padding padding)
        {
            this.clientArea.X = windowArea.X + padding.Left;
            this.clientArea.Y = windowArea.Y + padding.Top;
            this.clientArea.Width = windowArea.Width - (padding.Left + padding.Right);
            this.clientArea.Height = windowArea.Height - (padding.Top + padding.Bottom);
        }

        public void SetX(int x)
        {
            SetPosition(x, windowArea.Top);
        }

        public void SetY(int y)
        {
            SetPosition(windowArea.Left, y);
        }

        /// <summary>
        /// Moves both rectangles together and keeps the client area's offset inside the window.
        /// Size is unchanged.
        /// </summary>
        public virtual void SetPosition(int x, int y)
        {
            int clientX = clientArea.X - windowArea.X;
            int clientY = clientArea.Y - windowArea.Y;

            this.windowArea.X = x;
            this.windowArea.Y = y;

            this.clientArea.X = windowArea.X + clientX;
            this.clientArea.Y = windowArea.Y + clientY;
        }

        public void SetPosition(Point position)
        {
            SetPosition(position.X, position.Y);
        }

        /// <summary>
        /// Adds this widget's window offset to its parent's screen rectangle, recursing up the
        /// tree. A widget without a live parent returns its own windowArea.
        /// </summary>
        public Rectangle GetScreenArea()
        {
            Rectangle parentArea;

            if (Parent != null)
            {
                parentArea = Parent.GetScreenArea();
            }
            else
            {
                parentArea = new Rectangle(0, 0, 0, 0);
            }

            return new Rectangle(parentArea.X + windowArea.X, parentArea.Y + windowArea.Y,
                windowArea.Width, windowArea.Height);
        }

        #endregion

        #region Enable/Disable

        /// <summary>
        /// Disables the whole subtree, with each child losing focus before this widget calls
        /// LostFocus. Disabled widgets ignore presses for hit testing, raise no hover events, and
        /// cannot take focus.
        /// </summary>
        public void Disable()
        {
            disabled = true;

            //let subclasses do their thang
            Disabled();

            foreach (Widget child in children)
            {
                child.Disable();
            }

            LostFocus();
        }

        /// <summary>
        /// Re-enables the whole subtree. Focus lost on disable is not given back.
        /// </summary>
        public void Enable()
        {
            disabled = false;

            //let subclasses do their thang
            Enabled();

            foreach (Widget child in children)
            {
                child.Enable();
            }
        }

        protected virtual void Disabled()
        {
        }

        protected virtual void Enabled()
        {
        }

        #endregion

        #region Fading Functions

        /// <summary>
        /// Always updates the shown opacity. With a fade, a visible widget fades to it now, and a
        /// hidden one keeps it for the next Show. Without a fade, the value applies at once even
        /// while hidden.
        /// </summary>
        public void SetOpacity(float opacity, bool fade = true)
        {
            maxOpacity = opacity;

            if (fade)
            {
                if (this.visible)
                {
                    FadeToOpacity(maxOpacity);
                }
            }
            else
            {
                this.opacity = maxOpacity;
            }
        }

        /// <summary>
        /// Starts from the current opacity, so interrupting a fade carries on from where it was.
        /// Timing begins at the next update.
        /// </summary>
        private void FadeToOpacity(float opacity)
        {
            fromOpacity = this.opacity;
            targetOpacity = opacity;
            fading = true;
            fadeStartTime = null;
        }

        #endregion

        #region Show/Hide/SetVisible

        /// <summary>
        /// Immediately sets the widget's visibility
        /// </summary>
        public void SetVisible(bool visible)
        {
            // Cancels any fade in progress, so the change is immediate.
            fading = false;

            if (visible)
            {
                opacity = maxOpacity;
            }
            else
            {
                opacity = 0;
            }

            this.visible = visible;

            // The children's own visible flags are left alone. Only their opacity follows, and
            // hidden children stay hidden when shown again.
            if (visible)
            {
                ShowChildren(false);
            }
            else
            {
                HideChildren(false);
            }
        }

        public virtual bool Hide()
        {
            return Hide(true);
        }

        /// <summary>
        /// The Hidden hook can cancel, in which case false is returned and nothing changes. With a
        /// fade, visible is cleared at once, so input stops while RenderAll keeps drawing until the
        /// opacity reaches 0.
        /// </summary>
        public bool Hide(bool fade)
        {
            bool cancel = false;

            Hidden(ref cancel);

            if (cancel)
            {
                return false;
            }

            if (fade)
            {
                visible = false;
                FadeToOpacity(0);
            }
            else
            {
                SetVisible(false);
            }
            HideChildren(fade);


            return true;
        }

        public virtual bool Show()
        {
            return Show(true);
        }

        /// <summary>
        /// The Shown hook can cancel. With a fade, visible is set first so the fade-in is drawn and
        /// input resumes at once, and opacity rises from its current value to maxOpacity.
        /// </summary>
        public bool Show(bool fade)
        {
            bool cancel = false;

            Shown(ref cancel);

            if (cancel)
            {
                return false;
            }

            if (fade)
            {
                visible = true;
                FadeToOpacity(maxOpacity);
            }
            else
            {
                SetVisible(true);
            }

            ShowChildren(fade);


            return true;
        }

        /// <summary>
        /// Only children's opacity changes here, not their visible flag. They stop taking input
        /// because the parent passes its visibility down in UpdateAll. A child already hidden on
        /// its own goes straight to 0 without a fade.
        /// </summary>
        protected void HideChildren(bool fade)
        {
            foreach (Widget child in children)
            {
                if (fade && child.Visible)
                {
                    child.FadeToOpacity(0);
                }
                else
                {
                    child.opacity = 0;
                }
                child.HideChildren(fade && child.Visible);
            }
        }

        /// <summary>
        /// Children hidden on their own, and everything beneath them, are skipped so that they stay
        /// hidden.
        /// </summary>
        protected void ShowChildren(bool fade)
        {
            foreach (Widget child in children)
            {
                if (child.Visible)
                {
                    if (fade)
                    {
                        child.FadeToOpacity(child.maxOpacity);
                    }
                    else
                    {
                        child.opacity = child.maxOpacity;
                    }
                    child.ShowChildren(fade);
                }
            }
        }

        protected virtual void Hidden(ref bool cancel) 
        {
        }

        protected virtual void Shown(ref bool cancel)
        {
        }

        #endregion

        #region Focus/Locked/Ect Functions

        /// <summary>
        /// Only an enabled, focusable widget without focus proceeds. GuiManager must be set by
        /// then, because it is used directly to tell the manager about the change.
        /// </summary>
        public virtual void SetFocus()
        {
            if (hasFocus || !canFocus || disabled)
            {
                return;
            }

            hasFocus = true;

            GuiManager.SetFocus(this);

            if (!disabled && canFocus && OnFocus != null)
            {
                OnFocus(this);
            }
        }

        /// <summary>
        /// OnLostFocus is raised only when focus was actually held, so repeated calls raise it at
        /// most once.
        /// </summary>
        public virtual void LostFocus()
        {
            bool hadFocus = hasFocus;

            hasFocus = false;

            if (hadFocus && OnLostFocus != null)
            {
                OnLostFocus(this);
            }
        }

        public void Lock()
        {
            SetLocked(true);
        }

        public void Unlock()
        {
            SetLocked(false);
        }

        /// <summary>
        /// Only stores the flag. Subclasses can override it to react, and FromXml restores the flag
        /// through this method.
        /// </summary>
        public virtual void SetLocked(bool newState)
        {
            locked = newState;
        }

        #endregion

        #region Add/Remove Child

        /// <summary>
        /// A child without a font gets the parent's, even when the add is then refused. The add
        /// fails for a widget already in the list or for a non-empty name already used.
        /// </summary>
        public bool AddChild(Widget widget)
        {
            if (String.IsNullOrEmpty(widget.Font))
                widget.Font = this.Font;

            if (!children.Contains(widget))
            {
                if (String.IsNullOrEmpty(widget.Name) || !namedChildren.ContainsKey(widget.Name))
                {
                    // New children take on the parent's state: opacity 0 under a hidden parent,
                    // disabled under a disabled one, and the parent's GUI manager when they have
                    // none. Being appended last, a new child draws on top and gets mouse input
                    // first.
                    if (!this.visible)
                    {
                        widget.opacity = 0; //don't fade in - if the parent wasn't visisble then the child won't be either
                    }
                    if (this.disabled)
                    {
                        widget.Disable();
                    }

                    widget.SetParent(this);

                    if (widget.GuiManager == null)
                    {
                        widget.SetGuiManager(this.GuiManager);
                    }
                    children.Add(widget);

                    if (!String.IsNullOrEmpty(widget.Name))
                    {
                        namedChildren.Add(widget.Name, widget);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Detaches the widget from the parent link and both collections. It does not unload it or
        /// clear its GUI manager.
        /// </summary>
        public bool RemoveChild(Widget widget)
        {
            if (children.Contains(widget))
            {
                if (String.IsNullOrEmpty(widget.Name) || namedChildren.ContainsKey(widget.Name))
                {
                    widget.SetParent(null);
                    children.Remove(widget);

                    if (!String.IsNullOrEmpty(widget.Name))
                    {
                        namedChildren.Remove(widget.Name);
                    }
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Serialization

        public void SetParent(Widget parent)
        {
            if (parent != null)
            {
                this.parent = new WeakReference(parent);
            }
            else
            {
                this.parent = null;
            }
        }

        /// <summary>
        /// Builds a Widget element holding name and lock state, then this widget's own elements,
        /// and then a nested element for each serializable named child, recursively. Unnamed
        /// children are never written.
        /// </summary>
        public XElement ToXml()
        {
            if (!serializable)
                return null;

            XElement widget = new XElement("Widget", new XAttribute("name", name), new XAttribute("locked", locked));

            ElementsToXml(widget);

            foreach (Widget child in namedChildren.Values)
            {
                if (child.Serializable)
                {
                    widget.Add(child.ToXml());
                }
            }
            return widget;
        }

        /// <summary>
        /// Always adds a WidgetElements container, which holds the two rectangles only when
        /// SaveSizeAndPosition is on. Overrides can call the base method to keep it.
        /// </summary>
        protected virtual void ElementsToXml(XElement xml)
        {
            XElement element = new XElement("WidgetElements");
            xml.Add(element);

            if (saveSizeAndPosition)
            {
                element.Add(windowArea.ToXml("windowArea"));
                element.Add(clientArea.ToXml("clientArea"));
            }
        }

        /// <summary>
        /// Restores into the existing tree: it marks this widget serializable, reads its name and
        /// lock state, applies its elements, and passes each nested Widget element to the existing
        /// named child with the same name. Elements with no matching child are ignored and no
        /// widgets are created.
        /// </summary>
        public void FromXml(XElement xml)
        {
            serializable = true;
            name = xml.AttributeToString("name");
            SetLocked(xml.AttributeToBool("locked", this.locked));

            ElementsFromXml(xml);

            foreach (XElement widget in xml.Elements("Widget"))
            {
                string widgetName = widget.AttributeToString("name");

                if (!String.IsNullOrEmpty(widgetName) && namedChildren.ContainsKey(widgetName))
                {
                    namedChildren[widgetName].FromXml(widget);
                }
            }
        }

        /// <summary>
        /// Each child of WidgetElements is parsed into a key and value, and unknown keys are
        /// ignored. The rectangles are assigned directly, so SetPosition and SetSize overrides are
        /// not called.
        /// </summary>
        protected virtual void ElementsFromXml(XElement xml)
        {
            if (xml.Element("WidgetElements") != null && xml.Element("WidgetElements").HasElements)
            {
                foreach (XElement element in xml.Element("WidgetElements").Elements())
                {
                    KeyValuePair<string, object> pair = element.Parse();

                    switch (pair.Key)
                    {
                        case "windowArea":
                            if (saveSizeAndPosition)
                                windowArea = (Rectangle)pair.Value;
                            break;
                        case "clientArea":
                            if (saveSizeAndPosition)
                                clientArea = (Rectangle)pair.Value;
                            break;
                    }
                }
            }
        }

        #endregion

        #region Unload/Close

        /// <summary>
        /// Attempts to close this widget - While some base widget classes will block this, complex widgets such as windows can be made to be unclosable since they use OnClose.
        /// </summary>
        public virtual bool Close()
        {
            // OnClose can veto by setting its flag, which clears closing. Without a veto, Unload
            // runs unless it is already running, and the method returns whether the close went
            // ahead.
            closing = true;

            bool closeCheck = false;

            if (OnClose != null)
            {
                OnClose(this, ref closeCheck);
            }

            if (closeCheck)
            {
                closing = false;
            }

            if (!unloading && closing)
            {
                Unload();
            }

            return closing;
        }

        /// <summary>
        /// Forces the widget to close
        /// </summary>
        public virtual void Unload()
        {
            // Called directly, this first asks Close, which sees unloading set and does not call
            // back here. A veto stops the unload. When reached through Close, closing is already
            // set and that check is skipped.
            unloading = true;

            if (!closing && !Close())
            {
                return;
            }

            if (OnUnload != null)
            {
                OnUnload(this);
            }

            // Each child goes through its own Close check, but both collections are cleared
            // afterwards whatever the children returned.
            foreach (Widget widget in children)
            {
                widget.Unload();
            }

            children.Clear();
            namedChildren.Clear();
        }

        #endregion

        /// <summary>
        /// Subclasses call this to raise OnSubmit with any payload.
        /// </summary>
        protected void Submit(object submitEventInfo)
        {
            if (OnSubmit != null)
            {
                OnSubmit(this, submitEventInfo);
            }
        }

        public override string ToString()
        {
            // A Widget named main gives Widget:main, and an unnamed one gives only the type name.
            if (String.IsNullOrEmpty(name))
                return GetType().Name;
            else
                return GetType().Name + ":" + name;
        }

        /// <summary>
        /// A null manager is ignored, so this cannot clear it. The manager reaches only children
        /// that have none yet, and the recursion carries it further down.
        /// </summary>
        public void SetGuiManager(GUI manager)
        {
            if (manager == null)
            {
                return;
            }

            guiManager = new WeakReference(manager);

            foreach (Widget child in children)
            {
                if (child.GuiManager == null)
                {
                    child.SetGuiManager(GuiManager);
                }
            }
        }

        #region Public Properties

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Rectangle is a struct, so callers get a copy. Changes have to go through SetPosition and
        /// SetSize to keep the client area in step.
        /// </summary>
        public Rectangle WindowArea
        {
            get { return windowArea; }
        }

        public int X
        {
            get { return windowArea.X; }
        }

        public int Y
        {
            get { return windowArea.Y; }
        }

        public int Width
        {
            get { return windowArea.Width; }
        }

        public int Height
        {
            get { return windowArea.Height; }
        }

        public int Right
        {
            get { return windowArea.Right; }
        }

        public int Bottom
        {
            get { return windowArea.Bottom; }
        }

        public int ClientWidth
        {
            get
            {
                return clientArea.Width;
            }
        }

        public int ClientHeight
        {
            get
            {
                return clientArea.Height;
            }
        }

        public bool IsEnabled
        {
            get { return !disabled; }
        }

        public bool IsDisabled
        {
            get { return disabled; }
        }

        public bool Visible
        {
            get { return visible; }
        }

        public float Opacity
        {
            get { return opacity; }
        }

        public Point Position
        {
            get
            {
                return new Point(X, Y);
            }
        }

        public bool EnforceClipping
        {
            get { return enforceClipping; }
            set { enforceClipping = value; }
        }

        public bool HasFocus
        {
            get
            {
                return hasFocus;
            }
            // Sets the flag without raising OnFocus or OnLostFocus and without telling the GUI
            // manager.
            set
            {
                hasFocus = value;
            }
        }

        public bool CanFocus
        {
            get
            {
                return canFocus;
            }
        }

        public bool Locked
        {
            get
            {
                return locked;
            }
        }

        public bool Serializable
        {
            get { return serializable; }
            set { serializable = value; }
        }

        /// <summary>
        /// Indicates if when saving properties you want to save the window's size and position or not.
        /// </summary>
        public bool SaveSizeAndPosition
        {
            get { return saveSizeAndPosition; }
            set { saveSizeAndPosition = value; }
        }

        /// <summary>
        /// The live list. Adding or removing through it skips AddChild and RemoveChild, which set
        /// the parent and keep NamedChildren in step.
        /// </summary>
        public List<Widget> Children
        {
            get
            {
                return children;
            }
        }

        /// <summary>
        /// The live dictionary, which must stay consistent with Children for AddChild, RemoveChild
        /// and the XML methods.
        /// </summary>
        public Dictionary<string, Widget> NamedChildren
        {
            get
            {
                return namedChildren;
            }
        }

        /// <summary>
        /// Null when no manager was set or the referenced object is no longer alive.
        /// </summary>
        public GUI GuiManager
        {
            get
            {
                if (guiManager == null)
                {
                    return null;
                }
                else if (guiManager.IsAlive)
                {
                    return guiManager.Target as GUI;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Null for a root widget, after RemoveChild, or once the parent object is no longer alive.
        /// </summary>
        public Widget Parent
        {
            get
            {
                if (parent == null)
                {
                    return null;
                }
                else if (parent.IsAlive)
                {

                    return parent.Target as Widget;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only internal code can set it. AddChild fills it from the parent when a child has none.
        /// </summary>
        public string Font
        {
            get;
            internal set;
        }

        #endregion
    }
}
