/*
 * Holds a tile-state array as a read-only grid indexed [x, y], where Width is the array's first
 * dimension and Height its second.
 */
using LudumDare.WorldState.Interface;

namespace LudumDare.Client.Generator {
	public class Chunk {
		private TileState[,] FTiles;

		public Chunk(int x, int y, long id, TileState[,] tiles) {
			FTiles = tiles;
		}

		public TileState this[int x, int y] {
			get { return FTiles[x, y]; }
		}

		public int Width {
			get { return FTiles.GetLength(0); }
		}

		public int Height {
			get { return FTiles.GetLength(1); }
		}
	}
}
