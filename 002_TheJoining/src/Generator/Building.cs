/*
 * Lays out a building as a chain of overlapping rectangular sections inside a maxWidth by
 * maxHeight area, then places door tiles on their edges. Each new section is attached to one side
 * of the previous one and shares a one-tile wall with it, with sizes and offsets drawn from the
 * caller's Random. Sections are laid out from the area's origin and shifted by left and top
 * afterwards. Doors link each section to the one before it, the first section gets an outside
 * door, and the last sometimes gets a second one.
 */
using System;
using System.Collections.Generic;
using Indigo.Framework.Random;
using Microsoft.Xna.Framework;

namespace LudumDare.Client.Generator {
	/// <summary>
	/// Holds a section's rectangle plus Side, the direction it was attached in relative to the
	/// previous section: 0 left, 1 above, 2 right, 3 below, or -1 for the first section.
	/// </summary>
	struct Section {
		public Section(Rectangle rect, int side = -1) {
			FSide = side;
			FRectangle = rect;
		}

		private int FSide;
		public int Side {
			get { return FSide; }
			set { FSide = value; }
		}

		private Rectangle FRectangle;
		public Rectangle Rectangle {
			get { return FRectangle; }
			set { FRectangle = value; }
		}
	}
	class Building {
		private List<Section> FSections;
		public List<Section> Sections {
			get { return FSections; }
		}

		private List<Point> FDoors;
		public List<Point> Doors {
			get { return FDoors; }
		}

		public Building(Random rnd, int sections, int left, int top, int maxWidth, int maxHeight, int minSize) {
			FSections = new List<Section>();

			Section? prevSection = null;

			for (int i = 0; i < sections; i++) {
				// Each call grows off the section added just before it, so the sections form a
				// single chain; a failure ends the building early, with fewer sections than
				// requested.
				prevSection = Generate(rnd, left, top, maxWidth, maxHeight, minSize, prevSection);
				if (prevSection == null) {
					// Generation failed
					break;
				}
				FSections.Add(prevSection.Value);
			}

			// Section is a struct, so each shifted copy must be written back into the list.
			for (int i = 0; i < FSections.Count; i++) {
				Section s = FSections[i];
				var rect = s.Rectangle;
				rect.X += left;
				rect.Y += top;
				s.Rectangle = rect;
				FSections[i] = s;
			}

			FDoors = new List<Point>();

			for (int i = 0; i < FSections.Count; i++) {
				Section section = FSections[i];
				Section? prev = null;
				int door = 0;
				if (i > 0) {
					prev = FSections[i - 1];
				}
				if (i == 0) {
					// Find the first unused side on first section
					int exceptSide = -1;
					if (FSections.Count > 1) {
						// The second section's Side names the edge of the first section it is
						// joined to, so excluding it keeps this outside door off that shared wall.
						exceptSide = FSections[i + 1].Side;
					}
					List<int> sides = new List<int>(4) {
						0,
						1,
						2,
						3
					};
					sides.Remove(exceptSide);
					door = sides[rnd.Next(sides.Count)];
				} else {
					// Make sides
					if (section.Side == 0) {
						door = 2;
					}
					if (section.Side == 1) {
						door = 3;
					}
					if (section.Side == 2) {
						door = 0;
					}
					if (section.Side == 3) {
						door = 1;
					}
				}
				FDoors.Add(this.AddDoor(rnd, door, section, prev));
			}
			// With a one-in-three chance, a building of two or more sections gets an extra outside
			// door on the last section, on any side except the wall it shares with its
			// predecessor.
			if (rnd.Next(3) == 2 && FSections.Count > 1) {
				Section section = FSections[FSections.Count - 1];

				int exceptSide = -1;
				if (section.Side == 0) {
					exceptSide = 2;
				}
				if (section.Side == 1) {
					exceptSide = 3;
				}
				if (section.Side == 2) {
					exceptSide = 0;
				}
				if (section.Side == 3) {
					exceptSide = 1;
				}
				List<int> sides = new List<int>(4) {
						0,
						1,
						2,
						3
					};
				sides.Remove(exceptSide);
				int door = sides[rnd.Next(sides.Count)];
				FDoors.Add(this.AddDoor(rnd, door, section));
			}
		}

		/// <summary>
		/// Places the door on the given edge, at least two tiles from the ends of the stretch that
		/// edge shares with prevSection. With no prevSection, the section's own edge is used.
		/// </summary>
		private Point AddDoor(Random rnd, int side, Section section, Section? prevSection = null) {
			int x=0, y=0;
			Section prev;
			if (prevSection == null) {
				prev = section;
			} else {
				prev = prevSection.Value;
			}
			switch (side) {
				case 0:
					x = section.Rectangle.X;
					y = rnd.Next(Math.Max(prev.Rectangle.Y, section.Rectangle.Y) + 2, Math.Min(prev.Rectangle.Bottom, section.Rectangle.Bottom) - 2);
					break;
				case 1:
					y = section.Rectangle.Y;
					x = rnd.Next(Math.Max(prev.Rectangle.X, section.Rectangle.X) + 2, Math.Min(prev.Rectangle.Right, section.Rectangle.Right) - 2);
					break;
				case 2:
					x = section.Rectangle.Right - 1;
					y = rnd.Next(Math.Max(prev.Rectangle.Y, section.Rectangle.Y) + 2, Math.Min(prev.Rectangle.Bottom, section.Rectangle.Bottom) - 2);
					break;
				case 3:
				default:
					y = section.Rectangle.Bottom - 1;
					x = rnd.Next(Math.Max(prev.Rectangle.X, section.Rectangle.X) + 2, Math.Min(prev.Rectangle.Right, section.Rectangle.Right - 2));
					break;
			}
			return new Point(x, y);
		}

		private Section? Generate(Random rnd, int left, int top, int maxWidth, int maxHeight, int minSize, Section? prevSection = null) {
			int width=0, height=0, x=0, y=0;
			int side = -1;
			Rectangle? prev = null;
			if (prevSection != null) {
				prev = prevSection.Value.Rectangle;
			}
			if (prev == null) {
				// First section
				width = Math.Max(rnd.Next(maxWidth / 2), minSize);
				height = Math.Max(rnd.Next(maxHeight / 2), minSize);
				x = rnd.Next(maxWidth - width);
				y = rnd.Next(maxHeight - height);
			} else {
				List<int> allowed = new List<int>();
				int s = prevSection.Value.Side;
				// A side is allowed only if more than minSize tiles of room remain beyond the
				// previous section and the side does not turn back towards the section before that
				// one.
				if (prev.Value.X > minSize && s != 2) {
					allowed.Add(0);
				}
				if (prev.Value.Y > minSize && s != 3) {
					allowed.Add(1);
				}
				if (maxWidth - prev.Value.Right > minSize && s != 0) {
					allowed.Add(2);
				}
				if (maxHeight - prev.Value.Bottom > minSize && s != 1) {
					allowed.Add(3);
				}

				if (allowed.Count == 0) {
					return null;
				}

				switch (side = allowed[rnd.Next(allowed.Count)]) {
					case 0:
						width = Math.Max(rnd.Next(prev.Value.X / 2, prev.Value.X), minSize);
						height = Math.Max(rnd.Next(prev.Value.Height / 2, prev.Value.Height), minSize);
						x = prev.Value.X - width + 1;
						y = prev.Value.Y + rnd.Next(prev.Value.Height - height);
						break;
					case 1:
						width = Math.Max(rnd.Next(prev.Value.Width / 2, prev.Value.Width), minSize);
						height = Math.Max(rnd.Next(prev.Value.Y / 2, prev.Value.Y), minSize);
						y = prev.Value.Y - height + 1;
						x = prev.Value.X + rnd.Next(prev.Value.Width - width);
						break;
					case 2:
						// Example: with maxWidth 32, prev.Right 15 and minSize 11, width is drawn
						// from 8..16 and raised to at least 11. Then x = 14, so the new left wall
						// reuses prev's right wall column.
						width = Math.Max(rnd.Next((maxWidth - prev.Value.Right) / 2, maxWidth - prev.Value.Right), minSize);
						height = Math.Max(rnd.Next(prev.Value.Height / 2, prev.Value.Height), minSize);
						x = prev.Value.Right - 1;
						y = prev.Value.Y + rnd.Next(prev.Value.Height - height);
						break;
					case 3:
					default:
						width = Math.Max(rnd.Next(prev.Value.Width / 2,prev.Value.Width), minSize);
						height = Math.Max(rnd.Next((maxHeight - prev.Value.Bottom) / 2, maxHeight - prev.Value.Bottom), minSize);
						y = prev.Value.Bottom - 1;
						x = prev.Value.X + rnd.Next(prev.Value.Width - width);
						break;
				}
			}
			return new Section(new Rectangle(x, y, width, height), side);
		}

		
	}
}
