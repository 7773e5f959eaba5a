using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using YCOM.Rooms;
using YCOM.Support;

namespace YCOM.Entities
{
    /// <summary>
    /// Axis-aligned box in pixel space, plus a whole-tile Height used for gravity, ground collision
    /// and draw order.
    /// </summary>
    public class Entity
    {
        public Vector2 Size {
            get; private set; } //Used because of the Convinience
        public BattleRoom room;     //The BattleRoom maintaining the Entity (Used because of the convinience)

        public int Height;      //The Current height in tiles
        public Vector2 Position;//The Current position of the Entity. The (0,0) is the topleft corner("most negative" in all metrics).

        //The Current Gridposition of the Entity. 
        public Vector2Int GridPosition {
            // Grid cell is taken from the Center, not the Position, so an entity straddling tiles
            // belongs to the one holding its middle.
            get { return room.GetGridFromPixel(Center); }
            // Places the Center at the middle of the tile. With TILE_SIZE 32, grid (2,3) puts the
            // Center at the tile origin plus (16,16).
            set { Center = room.GetPixelFromGrid(value)+Vector2.One*room.TILE_SIZE/2; }
        }

        /// <summary>
        /// The Center of the entiy. This is the Position of the Entity plus half the size of the entiy.
        /// </summary>
        public Vector2 Center { get { return Position + Size / 2; } set { Position = value - Size / 2; } }

        /// <summary>
        /// This is the Entity's constructor
        /// </summary>
        /// <param name="Position">The Position of this Entity</param>
        /// <param name="Size">The Size of this entity</param>
        /// <param name="room">The Room that this entity is created in</param>
        public Entity(Vector2 Position, Vector2 Size, BattleRoom room)
        {
            this.room = room;
            this.Size = Size;
            this.Position = Position;
        }
        
        /// <summary>
        /// Another constructor. This one takes the Position and room, and uses the tile size of the room for it's size (and calls the the main constructor).
        /// </summary>
        /// <param name="Position">The position of the entity</param>
        /// <param name="room">The room the Entity is created in.</param>
        public Entity(Vector2 Position, BattleRoom room)  : this(Position, Vector2.One * (room.TILE_SIZE - 2), room) { }

        /// <summary>
        /// The Entity's Update method. Needs to be overridden by childclasses.
        /// </summary>
        public virtual void Update() { }


        /// <summary>
        /// Called when the Entity collides with another entity.
        /// </summary>
        /// <param name="other">The other entity</param>
        public virtual void ReactToCollision(Entity other)
        {

        }

        public virtual void Draw(SpriteBatch spr)
        {
            float layer = GetDrawLayer(0f);
            // Each tile of Height lifts the drawing up by HEIGHT_CHANGE pixels on screen.
            spr.Draw(TextureBin.Pixel, new Rectangle((int)Position.X, (int)Position.Y - Height * room.HEIGHT_CHANGE, (int)Size.X, (int)Size.Y), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer);
        }




        //Begin utility methods, could be seen as helper methods of the entity. Can (and probably should) be overwritten if the need arises.

        protected float GetDrawLayer(float extra )
        {
            // Layers are taken from the row below, so the entity sorts with the tile in front of
            // it. The extra parameter is not used.
            return room.GetGridDrawLayer(GridPosition + Vector2Int.UnitY, this.Height, 0.1f);
        }

        /// <summary>
        /// Gets the height of the tile the entity is currently in.
        /// </summary>
        /// <returns>Returns the height of the tile the entity is currently in.</returns>
        public int GetTileHeightBelowMe()
        {
            return room.GetTileAtGridSafe(GridPosition).Height;
        }

        /// <summary>
        /// Gets the highest tile height below the corners of the entity. Used for gravity.
        /// </summary>
        /// <returns></returns>
        public int GetHeightBelowMe()
        {
            // Samples the four corner pixels (the far edges are offset by -1 to stay inside the
            // box). The ground counts as the highest tile under any corner, so an entity rests on
            // a ledge it only partly covers. The floor is 0.
            int maxHeight = 0;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(Position)).Height > maxHeight)
                maxHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(Position)).Height;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(Position + Size - Vector2.One)).Height > maxHeight)
                maxHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(Position + Size - Vector2.One)).Height;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(Position + Vector2.UnitX * (Size.X -1))).Height > maxHeight)
                maxHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(Position + Vector2.UnitX * (Size.X - 1))).Height;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(Position + Vector2.UnitY * (Size.Y - 1))).Height > maxHeight)
                maxHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(Position + Vector2.UnitY * (Size.Y - 1))).Height;
            return maxHeight;
        }
        public int GetLowestHeightBelowMe(float buffer = 0f)
        {
            // Shrinks the box by buffer on every side first, so slightly overhanging corners are
            // ignored. It returns int.MaxValue only if every tile height is at least that.
            int lowestHeight = int.MaxValue;
            Vector2 topLeft = Position + Vector2.One * buffer;
            Vector2 size = Size - Vector2.One * buffer * 2f;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft)).Height < lowestHeight)
                lowestHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft)).Height;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft + size - Vector2.One)).Height < lowestHeight)
                lowestHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft + size - Vector2.One)).Height;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft + Vector2.UnitX * (size.X - 1))).Height < lowestHeight)
                lowestHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft + Vector2.UnitX * (size.X - 1))).Height;
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft + Vector2.UnitY * (size.Y - 1))).Height < lowestHeight)
                lowestHeight = room.GetTileAtGridSafe(room.GetGridFromPixel(topLeft + Vector2.UnitY * (size.Y - 1))).Height;
            return lowestHeight;
        }

        /// <summary>
        /// Will check if two entites ( (this) and "other)" ) have collided.
        /// </summary>
        /// <param name="other">The other entity</param>
        /// <returns>True if the two has collided, false if they have not.</returns>
        public bool IntersectsWith(Entity other)
        {
            // Strict comparisons, so boxes that only share an edge do not intersect.
            return (Position.X + Size.X > other.Position.X && Position.X < other.Position.X + other.Size.X && Position.Y + Size.Y > other.Position.Y && Position.Y < other.Position.Y + other.Size.Y);
            
        }

        public Vector2Int? IntersectsWithGround()
        {
            Vector2Int? groundTile;
            // Returns the first corner, in this order, that lies over a tile taller than the
            // entity's own Height. It returns null if there is none.
            if ((groundTile = IntersectsWithTileAt(Position)) != null)
                return groundTile;
            if ((groundTile = IntersectsWithTileAt(Position + Size - Vector2.One * 1)) != null)
                return groundTile;
            if ((groundTile = IntersectsWithTileAt(Position + Vector2.UnitX * (Size.X - 1))) != null)
                return groundTile;
            if ((groundTile = IntersectsWithTileAt(Position + Vector2.UnitY * (Size.Y - 1))) != null)
                return groundTile;
            return groundTile;
        }
        private Vector2Int? IntersectsWithTileAt(Vector2 pos)
        {
            if (room.GetTileAtGridSafe(room.GetGridFromPixel(pos)).Height > this.Height)
                return room.GetGridFromPixel(pos);
            return null;
        }
    }
}
