/*
 * Shared world types: nine directions, where Center means no movement; five tile kinds; a tile
 * value; and the position interface the client's view implements.
 */
namespace LudumDare.WorldState.Interface
{
    public enum Direction
    {
        North,
        South,
        East,
        West,
        NorthEast,
        NorthWest,
        SouthEast,
        SouthWest,
        Center
    }

    public enum TileType
    {
        Grass,
        Dirt,
        Water,
        Floor,
        Wall
    }

    public struct TileState
    {
        TileType FType;

        public TileState(TileType type)
        {
            FType = type;
        }

        public TileType Type
        {
            get
            {
                return FType;
            }
        }

        /// <summary>
        /// Follows enum order, Grass 0 to Wall 4. The client indexes its colour and texture lists
        /// by this, so reordering TileType changes which colour each tile gets.
        /// </summary>
        public int Index
        {
            get
            {
                return (int)FType;
            }
        }
    }

    public interface IWorldView
    {
        int WorldX { get; }

        int WorldY { get; }

        float FractionX { get; }

        float FractionY { get; }
    }
}
