/*
 * Runs an open world built from generated chunks around a float player position moved by the arrow
 * keys. Update reads input, moves the view, syncs the camera, spawns particles on fresh mouse
 * presses and rebuilds the minimap when the player enters another chunk. Draw then reads the same
 * camera and chunk cache to paint tiles, grass-edge overlays, the player frame, particles and the
 * minimap, with the GUI on top. Chunks live in one dictionary keyed by chunk coordinates and are
 * generated the first time a tile in them is needed. LoadContent must run before Update and Draw,
 * because it creates the batch, GUI, camera and every texture they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Indigo.Framework.Random;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Input;
using LudumDare.Client.Generator;
using LudumDare.WorldState.Interface;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LudumDare.Client
{
    // The client: the world around the player, the player, the particles, the minimap and the chat GUI.
    // The art is placeholder: plain colours made at load.
    public class TheJoiningGame : Game
    {
        const string FontName = "Bitstream Vera Sans";
        const float TilesPerSecond = 5;

        // By TileType: Grass, Dirt, Water, Floor, Wall.
        static readonly List<Color> TileColors = new List<Color> { Color.ForestGreen, Color.SaddleBrown, Color.RoyalBlue, Color.BurlyWood, Color.DimGray };
        /// <summary>
        /// One colour per sheet column, picked by x / 32, so the column order stand, walk, walk,
        /// shoot, shoot follows this array.
        /// </summary>
        static readonly Color[] FrameColors = { Color.MediumPurple, Color.Purple, Color.DarkViolet, Color.OrangeRed, Color.Orange };
        /// <summary>
        /// Index k stands for an angle of k × 45°; screen y grows downward, so 90° is South.
        /// ToDirection relies on this order.
        /// </summary>
        static readonly Direction[] Octants = { Direction.East, Direction.SouthEast, Direction.South, Direction.SouthWest, Direction.West, Direction.NorthWest, Direction.North, Direction.NorthEast };

        GraphicsDeviceManager FGraphics;
        SpriteBatch FBatch;
        GUI FGui;
        Label FChat;
        TextBox FChatLine;

        WorldGenerator FGenerator;
        Dictionary<Point, Chunk> FChunks = new Dictionary<Point, Chunk>();
        /// <summary>
        /// Starts at the middle of chunk (0, 0).
        /// </summary>
        PlayerView FView = new PlayerView(WorldGenerator.ChunkSize / 2, WorldGenerator.ChunkSize / 2);
        Camera FCamera;
        List<SourceTexture> FTileTextures;
        TileTransition FTransition;
        MiniMap FMiniMap = new MiniMap(TileColors);
        SourceTexture FMiniMapTexture;
        /// <summary>
        /// The chunk the minimap texture was last built for; Update compares it with the player's
        /// chunk every frame.
        /// </summary>
        Point FMiniMapChunk;

        /// <summary>
        /// Passed to every FAnimation.GetTexture call; Draw reads its Anim and LastDir to choose
        /// the shoot frames and the horizontal flip.
        /// </summary>
        EntityData FPlayer = new EntityData();
        Animation FAnimation;
        Direction FMoveDir = Direction.Center;
        Direction FShootDir;

        List<Particle> FParticles = new List<Particle>();
        SourceTexture FPingTexture;
        SourceTexture FBulletTexture;
        SourceTexture FExplosionTexture;
        Random FRandom = new MersenneTwister();
        /// <summary>
        /// Mouse state from the previous Update, so a click acts only on the frame its button goes
        /// from released to pressed.
        /// </summary>
        MouseState FLastMouse;

        public TheJoiningGame(WorldGenerator generator)
        {
            FGenerator = generator;
            FGraphics = new GraphicsDeviceManager(this);
            FGraphics.PreferredBackBufferWidth = Engine.ScreenWidth;
            FGraphics.PreferredBackBufferHeight = Engine.ScreenHeight;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;

            // Engine holds these as shared static state, and setting them in the constructor means
            // they already exist when LoadContent runs.
            Engine.GameManager = this;
            Engine.Content = Content;
            Engine.TextInput = new TextInput(Window);
        }

        protected override void LoadContent()
        {
            FBatch = new SpriteBatch(GraphicsDevice);
            Engine.DefaultFont = Engine.LoadFont(FontName);

            FGui = new GUI();
            FChat = new Label("Seed: " + FGenerator.Seed, FontName, 8, 8);
            FChatLine = new TextBox(FontName, 8, Engine.ScreenHeight - 40, Engine.ScreenWidth - 16);
            FChatLine.OnSubmit += ChatSubmitted;
            FGui.Add(FChat);
            FGui.Add(FChatLine);

            // Screen size in whole tiles plus one, so a tile that is only partly on screen still
            // counts.
            FCamera = new Camera(FView.WorldX, FView.WorldY, Engine.ScreenWidth / Engine.TileSize + 1, Engine.ScreenHeight / Engine.TileSize + 1);
            // One solid texture per TileColors entry, in the same order, so TileState.Index picks
            // the matching texture.
            FTileTextures = TileColors.Select(color => CreateTexture(Engine.TileSize, Engine.TileSize, (x, y) => color)).ToList();

            // Quarter pieces: 0-11 carry grass onto the tile, 12-15 leave it bare.
            SourceTexture edge = CreateTexture(Engine.TileSize / 2, Engine.TileSize / 2, (x, y) => TileColors[(int)TileType.Grass] * 0.6f);
            SourceTexture bare = CreateTexture(Engine.TileSize / 2, Engine.TileSize / 2, (x, y) => Color.Transparent);
            // TileTransition gets 16 quarter pieces: indices 0–11 share the tinted edge texture
            // and 12–15 the transparent one.
            FTransition = new TileTransition(TileType.Grass, Enumerable.Range(0, 16).Select(i => i < 12 ? edge : bare).ToList());

            // Rows south, west, north, south-west, north-west; columns stand, walk, walk, shoot, shoot.
            SourceTexture sheet = CreateTexture(5 * 32, 5 * 48, (x, y) => Color.Lerp(FrameColors[x / 32], Color.White, y / 48 * 0.15f));
            // Frames are 32 by 48 pixels, matching the five-by-five sheet built above.
            FAnimation = new Animation(sheet, 32, 48, 1, 2, 2, true);

            FPingTexture = CreateTexture(16, 16, (x, y) => Color.White);
            FBulletTexture = CreateTexture(6, 6, (x, y) => Color.Yellow);
            FExplosionTexture = CreateTexture(20, 20, (x, y) => Color.OrangeRed);
        }

        protected override void Update(GameTime gameTime)
        {
            Engine.Now = gameTime.TotalGameTime;
            Engine.IsActive = IsActive;
            MouseState mouse = Mouse.GetState();
            Engine.Cursor = new Point(mouse.X, mouse.Y);
            FGui.Update(Engine.Now);

            KeyboardState keys = Keyboard.GetState();
            // Each axis is -1, 0 or 1; holding Left and Right together gives 0 on that axis.
            var move = new Vector2((keys.IsKeyDown(Keys.Right) ? 1 : 0) - (keys.IsKeyDown(Keys.Left) ? 1 : 0), (keys.IsKeyDown(Keys.Down) ? 1 : 0) - (keys.IsKeyDown(Keys.Up) ? 1 : 0));
            FMoveDir = ToDirection(move);
            // Each axis moves 5 tiles per second times the frame time, so a 1/60 s frame moves
            // about 0.083 tile. Diagonal input moves the full amount on both axes.
            FView.X += move.X * TilesPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
            FView.Y += move.Y * TilesPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The camera is synced before the click position is worked out, so clicks use this
            // frame's position.
            FCamera.UpdateFromView(FView);

            Vector2 clicked = FCamera.Untransform(mouse.X, mouse.Y) + new Vector2(FCamera.X, FCamera.Y);

            // Fires only while the window is active and only on the frame the button goes down.
            if (IsActive && mouse.LeftButton == ButtonState.Pressed && FLastMouse.LeftButton == ButtonState.Released)
            {
                FParticles.Add(new PingParticle((int)clicked.X, (int)clicked.Y, FPingTexture, Engine.Now));
            }

            if (IsActive && mouse.RightButton == ButtonState.Pressed && FLastMouse.RightButton == ButtonState.Released)
            {
                // Measured from the screen centre: a cursor equally far right and below gives 45°,
                // index 1, SouthEast.
                FShootDir = ToDirection(new Vector2(mouse.X - Engine.ScreenWidth / 2, mouse.Y - Engine.ScreenHeight / 2));
                // The frame returned here is not used. The call passes FPlayer with
                // AnimationType.Shoot, and Draw checks FPlayer.Anim for Shoot.
                FAnimation.GetTexture(FPlayer, AnimationType.Shoot, FShootDir, Engine.Now);

                for (int i = 0; i < 8; i++)
                {
                    // Eight bullets start from the camera's tile plus the player's pixel offset
                    // inside it; with a 32-pixel tile, FractionX 0.25 gives 8.
                    FParticles.Add(new BulletParticle(FCamera.X, FCamera.Y, (int)(FView.FractionX * Engine.TileSize), (int)(FView.FractionY * Engine.TileSize), FRandom, FBulletTexture, Engine.Now));
                }

                FParticles.Add(new ExplosionParticle((int)clicked.X, (int)clicked.Y, 0, 0, FExplosionTexture, Engine.Now));
            }

            // Saved after both button checks, so the next frame compares against this one.
            FLastMouse = mouse;

            Point chunk = ChunkOf(FView.WorldX, FView.WorldY);

            // The null check makes the first Update build the minimap; after that it is rebuilt
            // only when the chunk changes.
            if (FMiniMapTexture == null || chunk != FMiniMapChunk)
            {
                FMiniMapChunk = chunk;
                FMiniMapTexture = FMiniMap.GenerateFromChunk(GraphicsDevice, GetChunk(chunk));
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            FBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // Draws one extra tile beyond the camera's half-size on every side, so tiles at the
            // edges are painted while scrolling; Height 16 gives y from -9 to 9.
            for (int y = -FCamera.Height / 2 - 1; y <= FCamera.Height / 2 + 1; y++)
            {
                for (int x = -FCamera.Width / 2 - 1; x <= FCamera.Width / 2 + 1; x++)
                {
                    TileState tile = GetTile(FCamera.X + x, FCamera.Y + y);
                    DrawTexture(FTileTextures[tile.Index], FCamera.Transform(FTileTextures[tile.Index], x, y), SpriteEffects.None, 0);

                    // Grass tiles get no overlay. Edge quarters are drawn only on non-grass tiles,
                    // to carry grass in from their neighbours.
                    if (tile.Type == TileType.Grass)
                    {
                        continue;
                    }

                    var around = new TileState[9];

                    for (int i = 0; i < 9; i++)
                    {
                        // Row-major 3×3 block: i % 3 - 1 is dx and i / 3 - 1 is dy, so i = 0 is
                        // up-left, 4 the tile itself and 8 down-right.
                        around[i] = GetTile(FCamera.X + x + i % 3 - 1, FCamera.Y + y + i / 3 - 1);
                    }

                    SourceTexture[] quarters = FTransition.GetTextures(around);

                    for (int i = 0; quarters != null && i < 4; i++)
                    {
                        // Quarter i sits in column i % 2 and row i / 2: offsets (-0.25, 0), (0.25,
                        // 0), (-0.25, 0.5), (0.25, 0.5).
                        DrawTexture(quarters[i], FCamera.Transform(quarters[i], x, y, i % 2 * 0.5f - 0.25f, i / 2 * 0.5f), SpriteEffects.None, 0);
                    }
                }
            }

            bool shooting = FPlayer.Anim == AnimationType.Shoot;
            // Shooting wins over movement; otherwise the player stands when no arrow key is held
            // and walks when one is.
            AnimationType type = shooting ? AnimationType.Shoot : (FMoveDir == Direction.Center ? AnimationType.Stand : AnimationType.Walk);
            SourceTexture frame = FAnimation.GetTexture(FPlayer, type, shooting ? FShootDir : FMoveDir, Engine.Now);

            // The sheet's east frames are its west ones, flipped.
            bool east = FPlayer.LastDir == Direction.East || FPlayer.LastDir == Direction.NorthEast || FPlayer.LastDir == Direction.SouthEast;
            DrawTexture(frame, FCamera.Transform(frame), east ? SpriteEffects.FlipHorizontally : SpriteEffects.None, FCamera.GetDepth(FCamera.Width / 2, FCamera.Height / 2));

            // Each particle advances and draws in one call. Expired ones are removed only after
            // the loop, because removing items from a List while a foreach enumerates it throws.
            foreach (Particle particle in FParticles)
            {
                particle.UpdateAndDraw(FBatch, FCamera, Engine.Now);
            }

            FParticles.RemoveAll(particle => particle.Expired);

            // Drawn at scale 2 in the top-right corner with an 8-pixel margin, so its left edge is
            // the screen width minus twice the texture width minus 8.
            FBatch.Draw(FMiniMapTexture, new Vector2(Engine.ScreenWidth - 2 * FMiniMapTexture.Width - 8, 8), null, Color.White, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
            FBatch.End();

            // Rendered after the batch ends, so the GUI appears over the world.
            FGui.Render();

            base.Draw(gameTime);
        }

        void ChatSubmitted(Widget source, object submitEventInfo)
        {
            // The as cast gives null for anything that is not a string, so only non-empty text
            // replaces the label; the input box is cleared either way.
            if (!string.IsNullOrEmpty(submitEventInfo as string))
            {
                FChat.Text = (string)submitEventInfo;
            }

            FChatLine.Text = string.Empty;
        }

        void DrawTexture(SourceTexture texture, Vector2 position, SpriteEffects effects, float layerDepth)
        {
            FBatch.Draw(texture, position, null, Color.White, 0, Vector2.Zero, 1, effects, layerDepth);
        }

        SourceTexture CreateTexture(int width, int height, Func<int, int, Color> colorAt)
        {
            var texture = new Texture2D(GraphicsDevice, width, height);
            // Pixel i is placed row by row at (i % width, i / width): with width 16, i = 17 is at
            // (1, 1).
            texture.SetData(Enumerable.Range(0, width * height).Select(i => colorAt(i % width, i / width)).ToArray());

            return new SourceTexture(texture);
        }

        static Direction ToDirection(Vector2 heading)
        {
            if (heading == Vector2.Zero)
            {
                return Direction.Center;
            }

            // The angle in radians divided by π/4 and rounded gives the nearest octant, and & 7
            // wraps negative values: up (0, -1) gives -2, and & 7 turns that into 6, North.
            return Octants[(int)Math.Round(Math.Atan2(heading.Y, heading.X) / MathHelper.PiOver4) & 7];
        }

        static Point ChunkOf(int worldX, int worldY)
        {
            // Dividing as doubles and flooring keeps negative tiles in the right chunk: tile -1
            // lands in chunk -1, not 0, as plain integer division would give.
            return new Point((int)Math.Floor(worldX / (double)WorldGenerator.ChunkSize), (int)Math.Floor(worldY / (double)WorldGenerator.ChunkSize));
        }

        // Chunks are made as the view reaches them, and kept.
        Chunk GetChunk(Point position)
        {
            Chunk chunk;

            // Each chunk position is generated at most once and then served from the cache.
            if (!FChunks.TryGetValue(position, out chunk))
            {
                chunk = FGenerator.GetChunk(position.X, position.Y);
                FChunks[position] = chunk;
            }

            return chunk;
        }

        TileState GetTile(int worldX, int worldY)
        {
            Point chunk = ChunkOf(worldX, worldY);

            // Local coordinates are the world tile minus the chunk origin: with a chunk size of
            // 32, tile -1 in chunk -1 is local 31.
            return GetChunk(chunk)[worldX - chunk.X * WorldGenerator.ChunkSize, worldY - chunk.Y * WorldGenerator.ChunkSize];
        }

        /// <summary>
        /// Hands out the live cache itself, so changes made through it affect the game.
        /// </summary>
        internal Dictionary<Point, Chunk> Chunks
        {
            get { return FChunks; }
        }
    }
}
