/*
 * Cuts a sprite sheet into frame lists per facing and picks the frame to draw for an entity from
 * its stored animation state. The constructor reads one row each for South, West and North, with
 * stand, walk and shoot frames side by side in that order. East reuses the West list, and optional
 * extra rows hold diagonal shoot frames. GetTexture is called with the current game time and
 * updates the EntityData it is given (Anim, CurFrame, LastUpdateTime, LastDir). It advances frames
 * at fixed durations, resolves a facing that has frames through GetDirection, and indexes the list
 * at StartFrame plus CurFrame.
 */
using System;
using System.Collections.Generic;
using Indigo.Framework.Xna;
using LudumDare.WorldState.Interface;
using Microsoft.Xna.Framework;

namespace LudumDare.Client
{
    /// <summary>
    /// In the helper switches, None has one frame lasting 10 seconds, starting at index 0.
    /// </summary>
    public enum AnimationType
    {
        None,
        Stand,
        Walk,
        Shoot
    }

    public class Animation
    {
        /// <summary>
        /// These counts set both how many frames each action cycles through and where each action
        /// starts within a row.
        /// </summary>
        int FStandFrames;
        int FWalkFrames;
        int FShootFrames;

        /// <summary>
        /// East points at the same list instance as West, and SouthEast and NorthEast share the
        /// SouthWest and NorthWest lists. Diagonal keys exist only when the constructor ran with
        /// shootEight, and their lists hold shoot frames only.
        /// </summary>
        Dictionary<Direction, List<SourceTexture>> FDirections = new Dictionary<Direction, List<SourceTexture>>();

        /// <summary>
        /// Example: width 32, height 48, stand 1, walk 4, shoot 2 gives 7 frames per row. South is
        /// at y 0, West at y 48 and North at y 96. With shootEight, SouthWest is at y 144 and
        /// NorthWest at y 192, each starting at x 160.
        /// </summary>
        public Animation(SourceTexture texture, int width, int height, int standFrames, int walkFrames, int shootFrames, bool shootEight = false)
        {
            FStandFrames = standFrames;
            FWalkFrames = walkFrames;
            FShootFrames = shootFrames;

            int y = 0;

            // South, West, North
            for (int i = 0; i < 3; ++i)
            {
                Direction dir = Direction.North;

                switch (i)
                {
                    case 0: dir = Direction.South; break;
                    case 1: dir = Direction.West; break;
                    case 2: dir = Direction.North; break;
                }

                var list = new List<SourceTexture>();

                // Rectangle is a struct, so each SourceTexture gets the rectangle as it stands
                // before X moves one frame width to the right.
                var rect = new Rectangle(0, y, width, height);

                for (int j = 0; j < standFrames + walkFrames + shootFrames; ++j)
                {
                    list.Add(new SourceTexture(texture, rect));

                    rect.X += width;
                }

                FDirections[dir] = list;

                // y moves down after every row, so the diagonal rows are read directly below the
                // North row.
                y += height;

                // The sheet has no East row, so East shares West's frames without any separate
                // image.
                if (dir == Direction.West)
                {
                    FDirections[Direction.East] = list;
                }
            }

            if (shootEight)
            {
                // SW, NW
                for (int i = 0; i < 2; ++i)
                {
                    Direction dir = Direction.North;

                    switch (i)
                    {
                        case 0: dir = Direction.SouthWest; break;
                        case 1: dir = Direction.NorthWest; break;
                    }

                    // For each diagonal row, x restarts at the column where shoot frames begin in
                    // the cardinal rows, and the stand and walk columns are skipped. Because the
                    // list holds only shoot frames, StartFrame returns 0 for these directions.
                    var x = (walkFrames + standFrames) * width;

                    var list = new List<SourceTexture>();

                    for (int j = 0; j < shootFrames; ++j)
                    {
                        list.Add(new SourceTexture(texture, new Rectangle(x, y, width, height)));

                        x += width;
                    }

                    FDirections[dir] = list;

                    y += height;

                    if (dir == Direction.SouthWest)
                    {
                        FDirections[Direction.SouthEast] = list;
                    }
                    else if (dir == Direction.NorthWest)
                    {
                        FDirections[Direction.NorthEast] = list;
                    }
                }
            }
        }

        /// <summary>
        /// A change of type resets the frame and timer first. The loop then uses up whole frame
        /// durations since LastUpdateTime. Example: Walk with 4 frames of 0.2 s, last update at 1.0
        /// s and now 1.5 s gives diff 0.5. Two steps run (0.5 &gt; 0.2, then 0.3 &gt; 0.2), so
        /// CurFrame goes from 0 to 2 and LastUpdateTime becomes 1.4. The comparison is strict, so
        /// exactly one elapsed duration waits for a later call.
        /// </summary>
        public SourceTexture GetTexture(EntityData data, AnimationType type, Direction dir, TimeSpan totalGameTime)
        {
            if (type != data.Anim)
            {
                SwitchAnimation(data, type, totalGameTime);
            }

            // Go to the next frame, if we're current.
            TimeSpan diff = totalGameTime - data.LastUpdateTime;

            TimeSpan frameDuration = FrameDuration(type);

            int maxFrames = MaxFrames(type);

            while (diff > frameDuration && maxFrames > 1)
            {
                data.CurFrame++;

                if (data.CurFrame >= maxFrames)
                {
                    // A shoot cycle plays once. Running past its last frame puts the entity into
                    // Stand at frame 0 and stops advancing for this call.
                    if (data.Anim == AnimationType.Shoot)
                    {
                        SwitchAnimation(data, AnimationType.Stand, totalGameTime);

                        break;
                    }
                    else
                    {
                        data.CurFrame = 0;
                    }
                }

                diff -= frameDuration;

                data.LastUpdateTime += frameDuration;
            }

            // The resolved facing is stored in LastDir, so the next call's Center or diagonal
            // handling builds on it.
            Direction dir2 = GetDirection(data, type, dir);

            int startFrame = StartFrame(type, dir2);

            data.LastDir = dir2;

            // Example: Shoot facing West with stand 1 and walk 4 starts at 5. With CurFrame 1 it
            // returns list entry 6.
            return FDirections[dir2][startFrame + data.CurFrame];
        }

        /// <summary>
        /// Center means no heading, so the last facing is kept, or South if there is none yet. For
        /// Shoot, any direction that has its own list is returned as is. Otherwise a diagonal
        /// becomes one of its two neighbouring cardinals, keeping LastDir if it is one of them. The
        /// fallbacks are SouthWest to South, NorthWest to West, SouthEast to South and NorthEast to
        /// East.
        /// </summary>
        Direction GetDirection(EntityData data, AnimationType type, Direction dir)
        {
            if (dir == Direction.Center)
            {
                if (data.LastDir == Direction.Center)
                {
                    dir = Direction.South;
                }
                else
                {
                    dir = data.LastDir;
                }
            }

            if (type == AnimationType.Shoot && FDirections.ContainsKey(dir))
            {
                return dir;
            }
            else if (dir == Direction.SouthWest)
            {
                if (data.LastDir == Direction.South || data.LastDir == Direction.West)
                {
                    return data.LastDir;
                }

                return Direction.South;
            }
            else if (dir == Direction.NorthWest)
            {
                if (data.LastDir == Direction.North || data.LastDir == Direction.West)
                {
                    return data.LastDir;
                }

                return Direction.West;
            }
            else if (dir == Direction.SouthEast)
            {
                if (data.LastDir == Direction.South || data.LastDir == Direction.East)
                {
                    return data.LastDir;
                }

                return Direction.South;
            }
            else if (dir == Direction.NorthEast)
            {
                if (data.LastDir == Direction.North || data.LastDir == Direction.East)
                {
                    return data.LastDir;
                }

                return Direction.East;
            }

            return dir;
        }

        /// <summary>
        /// Restarting the timer at the current time gives the new animation's first frame a full
        /// duration.
        /// </summary>
        void SwitchAnimation(EntityData data, AnimationType type, TimeSpan totalGameTime)
        {
            data.Anim = type;

            data.LastUpdateTime = totalGameTime;

            data.CurFrame = 0;
        }

        TimeSpan FrameDuration(AnimationType type)
        {
            switch (type)
            {
                case AnimationType.Walk: return TimeSpan.FromSeconds(0.2);
                case AnimationType.Shoot: return TimeSpan.FromSeconds(0.1);
                case AnimationType.Stand: return TimeSpan.FromSeconds(0.2);
                default: return TimeSpan.FromSeconds(10);
            }
        }

        int MaxFrames(AnimationType type)
        {
            switch (type)
            {
                case AnimationType.Walk: return FWalkFrames;
                case AnimationType.Shoot: return FShootFrames;
                case AnimationType.Stand: return FStandFrames;
                default: return 1;
            }
        }

        /// <summary>
        /// Returns the column offset of an action within a facing's list: Walk follows the stand
        /// frames, and Shoot follows stand and walk. Diagonal facings start at 0 only when their
        /// shoot-only list exists.
        /// </summary>
        int StartFrame(AnimationType type, Direction dir)
        {
            switch (type)
            {
                case AnimationType.Walk: return FStandFrames;
                case AnimationType.Shoot:
                {
                    if (dir == Direction.SouthEast || dir == Direction.NorthEast || dir == Direction.NorthWest || dir == Direction.SouthWest)
                    {
                        if (FDirections.ContainsKey(dir)) return 0;
                    }

                    return FStandFrames + FWalkFrames;
                }
                default: return 0;
            }
        }
    }
}
