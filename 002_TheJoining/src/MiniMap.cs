/*
 * Turns a chunk into a texture with one pixel per tile, coloring each pixel by looking up the
 * tile's Index in the color list given at construction. That list therefore needs an entry for
 * every index that appears.
 */
using System;
using System.Collections.Generic;
using Indigo.Framework.Xna;
using LudumDare.Client.Generator;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LudumDare.Client {
	public class MiniMap {
		public MiniMap(List<Color> tileColors) {
			this.FTileColors = tileColors;
		}

		private List<Color> FTileColors;

		public SourceTexture GenerateFromChunk(GraphicsDevice graphics, Chunk chunk) {
			Texture2D texture = new Texture2D(graphics, chunk.Width, chunk.Height);
			Color[] data = new Color[texture.Width * texture.Height];
			texture.GetData<Color>(data);
			for (int y = 0; y < texture.Height; y++) {
				for (int x = 0; x < texture.Width; x++) {
					data[y * texture.Width + x] = this.FTileColors[chunk[x, y].Index];
				}
			}
			texture.SetData<Color>(data);
			return new SourceTexture(texture);
		}
	}
}
