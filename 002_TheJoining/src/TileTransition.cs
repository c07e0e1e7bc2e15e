/*
 * Chooses up to four corner overlay pieces (top-left, top-right, bottom-left, bottom-right) for a
 * tile from which neighbours in its 3×3 block are grass. First, pairs of grass cardinals pick
 * pieces 4–7. Each corner still empty then takes a side piece 0–3, or a diagonal piece 8–11 when
 * neither adjacent cardinal is grass. If any corner was filled, the rest get pieces 12–15;
 * otherwise the method returns null. The texture list is indexed up to 15.
 */
using System;
using System.Collections.Generic;
using Indigo.Framework.Xna;
using LudumDare.WorldState.Interface;
using Microsoft.Xna.Framework;

namespace LudumDare.Client
{
    public class TileTransition
    {
        List<SourceTexture> FTextures;
        TileType FType;

        public TileTransition(TileType type, List<SourceTexture> textures)
        {
            FType = type;

            FTextures = textures;
        }

        /// <summary>
        /// tiles is a row-major 3×3 block with the tile itself at index 4. For example, west reads
        /// index 3 and south reads index 7.
        /// </summary>
        public SourceTexture[] GetTextures(params TileState[] tiles)
        {
            var results = new SourceTexture[4];

            bool west = IsGrass(tiles, -1, 0);

            bool north = IsGrass(tiles, 0, -1);

            bool south = IsGrass(tiles, 0, 1);

            bool east = IsGrass(tiles, 1, 0);

            // These apply only when both cardinals on that corner are grass, and they take
            // priority over all later choices.
            if (west && north)
            {
                results[0] = FTextures[4];
            }

            if (north && east)
            {
                results[1] = FTextures[5];
            }

            if (west && south)
            {
                results[2] = FTextures[6];
            }

            if (east && south)
            {
                results[3] = FTextures[7];
            }

            if (results[0] == null)
            {
                // Now pick top left.
                if (west && !north)
                {
                    results[0] = FTextures[1];
                }

                if (!west)
                {
                    if (north)
                    {
                        results[0] = FTextures[0];
                    }
                }

                // A diagonal neighbour matters only when neither adjacent cardinal is grass. It
                // gives piece 8 for north-west, 9 north-east, 10 south-west and 11 south-east.
                if (!west && !north)
                {
                    if (IsGrass(tiles, -1, -1))
                    {
                        results[0] = FTextures[8];
                    }
                }
            }

            if (results[1] == null)
            {
                // Top right.
                if (east && !north)
                {
                    results[1] = FTextures[3];
                }

                if (!east)
                {
                    if (north)
                    {
                        results[1] = FTextures[0];
                    }
                }

                if (!east && !north)
                {
                    if (IsGrass(tiles, 1, -1))
                    {
                        results[1] = FTextures[9];
                    }
                }
            }

            if (results[2] == null)
            {
                // Bottom left.
                if (west && !south)
                {
                    results[2] = FTextures[1];
                }

                if (!west)
                {
                    if (south)
                    {
                        results[2] = FTextures[2];
                    }
                }

                if (!west && !south)
                {
                    if (IsGrass(tiles, -1, 1))
                    {
                        results[2] = FTextures[10];
                    }
                }
            }

            if (results[3] == null)
            {
                // Bottom right.
                if (east && !south)
                {
                    results[3] = FTextures[3];
                }

                if (!east)
                {
                    if (south)
                    {
                        results[3] = FTextures[2];
                    }
                }

                if (!east && !south)
                {
                    if (IsGrass(tiles, 1, 1))
                    {
                        results[3] = FTextures[11];
                    }
                }
            }

            // Null means no grass touches any corner, so there is no overlay to draw.
            if (results[0] == null &&
                results[1] == null &&
                results[2] == null &&
                results[3] == null)
            {
                return null;
            }

            // Fills the remaining corners so the array is complete. Example: only north grass
            // gives piece 0 for both top corners and pieces 14 and 15 below.
            if (results[0] == null)
            {
                results[0] = FTextures[12];
            }

            if (results[1] == null)
            {
                results[1] = FTextures[13];
            }

            if (results[2] == null)
            {
                results[2] = FTextures[14];
            }

            if (results[3] == null)
            {
                results[3] = FTextures[15];
            }

            return results;
        }

        /// <summary>
        /// Offsets -1..1 are shifted to 0..2. Example: (1, 1) reads index 8. An offset outside that
        /// range reads the wrong cell or throws IndexOutOfRangeException.
        /// </summary>
        bool IsGrass(TileState[] tiles, int x, int y)
        {
            ++y;
            ++x;

            return (tiles[y * 3 + x].Type == TileType.Grass);
        }

        /// <summary>
        /// Same lookup as IsGrass, testing for Dirt instead.
        /// </summary>
        bool IsDirt(TileState[] tiles, int x, int y)
        {
            ++y;
            ++x;

            return (tiles[y * 3 + x].Type == TileType.Dirt);
        }
    }
}
