using System;
using System.Collections.Generic;
using Indigo.Framework.Random;
using LibNoise.Xna.Generator;
using LudumDare.WorldState.Interface;
using Microsoft.Xna.Framework;

namespace LudumDare.Client.Generator {
	public class WorldGenerator {
		public const int ChunkSize = 64;
		private int FSeed;

		public WorldGenerator()
			: this(new MersenneTwister().Next()) {
		}
		int FBuildingMinSize = 11;
		public WorldGenerator(int seed) {
			FSeed = seed;
		}

		/// <summary>
		/// x fills the low 32 bits and y the high 32 bits, both taken unsigned, so negative
		/// coordinates stay distinct. (1, 2) gives 0x0000000200000001.
		/// </summary>
		private long GetChunkID(int x, int y) {
			ulong x2 = unchecked((uint)x);
			ulong y2 = unchecked((uint)y);
			if (x2 == 0 && y2 == 0) {
				//Make (0,0) not 0
				x2 = 100000000;
				y2 = 100000000;
			}
			return unchecked((long)x2 | ((long)y2 << 32));
		}

		public Chunk GetChunk(int chunkX, int chunkY) {
			TileState[,] tiles = new TileState[ChunkSize, ChunkSize];

			long id = GetChunkID(chunkX,chunkY);
			// The random source depends on the world seed and chunk ID, so a chunk regenerates
			// identically. The noise uses only the world seed and world coordinates, so water
			// continues across chunk borders.
			Random rnd = new MersenneTwister(SeedGenerator.GetSeed(FSeed, id));
			Perlin p = new Perlin();
			p.Seed = FSeed;
			int buildingCount = 4;
			var buildings = new List<Building>();

			int x = 0, y = 0;
			// One building per 32x32 quadrant: x steps 0 then 32, and then wraps to the next row.
			for (int i = 0; i < buildingCount; i++) {
				buildings.Add(new Building(rnd, rnd.Next(1, 4), x, y, ChunkSize / 2, ChunkSize / 2, FBuildingMinSize));
				x += ChunkSize / 2;
				if (x >= ChunkSize) {
					x = 0;
					y += ChunkSize / 2;
				}
			}
			float waterScale = 10.302036f;
			for (int tY = 0; tY < ChunkSize; tY++) {
				for (int tX = 0; tX < ChunkSize; tX++) {
					TileState? tile = null;
					foreach (var building in buildings) {
						foreach (var section in building.Sections) {
							if (section.Rectangle.Contains(tX, tY)) {
								// Inside a building
								if (PointOnEdge(section.Rectangle, tX, tY)) {
									foreach (var door in building.Doors) {
										// This is a door
										if (door.X == tX && door.Y == tY) {
											tile = new TileState(TileType.Floor);
											break;
										}
									}
									if (tile != null) {
										break;
									}
									// This is an edge
									tile = new TileState(TileType.Wall);
									break;
								}
								// Inside building
								tile = new TileState(TileType.Floor);
								break;
							}
						}
					}
					if (tile == null) {
						// Not inside building
						if (p.GetValue(new Vector3((chunkX * ChunkSize + tX) / waterScale, (chunkY * ChunkSize + tY) / waterScale, 0)) > 0.5) {
							//Grass
							tile = new TileState(TileType.Grass);
						} else {
							//Water
							tile = new TileState(TileType.Water);
						}
					}
					tiles[tX, tY] = tile.Value;
				}
			}
			return new Chunk(
				chunkX, //Chunk's X in the world
				chunkY, //Chunk's Y in the world
				id,
				tiles //2D Array with all the tiles that make up this chunk
			);
		}

		/// <summary>
		/// Checks whether the point is on the rectangle's edge.
		/// </summary>
		/// <param name="rect">Rectangle</param>
		/// <param name="x">X coordinate</param> 
		/// <param name="y">Y coordinate</param>
		/// <returns>True/False</returns>
		private bool PointOnEdge(Rectangle rect, int x, int y) {
			if(rect.X == x || rect.Y == y ||
			   rect.Right - 1 == x || rect.Bottom - 1 == y) {
				return true;
			}
			return false;
		}

		public int Seed {
			get { return FSeed; }
		}
	}
}
