using System;
using LudumDare.WorldState.Interface;

namespace LudumDare.Client
{
    /// <summary>
    /// Animation state for one entity. All members are freely settable and are not checked.
    /// </summary>
    public class EntityData
    {
        public AnimationType Anim { get; set; }

        public int CurFrame { get; set; }

        public TimeSpan LastUpdateTime { get; set; }

        // Center until the entity has faced a way: Animation then starts it facing south.
        public Direction LastDir { get; set; } = Direction.Center;
    }
}
