/*
 * Holds one battle-map tile's type, height and top and side textures, and draws it as a raised
 * block. Constructors either take textures directly or pick them from the type; the texture
 * setters choose a random numbered variant through MathExtra.GetRandomInt, whose upper bound is
 * exclusive. Draw turns the grid position into pixels with room.TILE_SIZE and room.HEIGHT_CHANGE,
 * draws the side strip and then the lifted top face, and finally outlines and shades the edges
 * that face lower neighbours. Because Draw reads neighbouring tiles from the room, those tiles
 * need their heights set before any tile is drawn.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using YCOM.Support;

namespace YCOM.BattleRoomElements
{
    // the class that describes one battles tile, which could be
    // walking area, or an obstructition. 
    public class Tile
    {
        public const int REALLY_TALL = 100;
        public Texture2D MyTexture;
        public Texture2D MySideTexture;
        public TileType MyType;
        public int Height;

        private const int CONCRETE_TYPES = 5;
        private const int SAND_TYPES = 4;
        private const int ROAD_TYPES = 6;
        private const int ASH_TYPES = 6;
        private const int END_GROUND_TYPES = 3;

        public Tile(TileType type, int Height, Texture2D topTex, Texture2D sideTex)
        {
            MyType = type;
            this.Height = Height;
            MyTexture = topTex;
            MySideTexture = sideTex;
        }

        /// <summary>
        /// Chains to the height-taking constructor with height 0, so a ground tile made this way is
        /// flat.
        /// </summary>
        public Tile(TileType type)
            : this(type,0)
        {

        }


        public Tile(TileType type, int Height)
        {
            this.Height = Height;
            MyType = type;
            // the height is ignored for walls,
            // and all grounds are 0 height
            switch (type)
            {
                case TileType.Ground:
                    SetToGrassTexture();
                    break;
                case TileType.Wall:
                    // Walls replace whatever height was passed in with REALLY_TALL.
                    this.Height = REALLY_TALL;
                    MyTexture = TextureBin.GetTexture("dirt");
                    MySideTexture = TextureBin.GetTexture("dirt");
                    break;
                default:
                    MyTexture = TextureBin.GetTexture("pixel");
                    break;
            }
        }

        // we store the height of the tile, how tall the object
        // that's drawn is, which can be different in different
        // rooms




        #region Textures

        public void SetToGrassTexture()
        {
            int texType = 0;

            // The roll falls in 1..31 and is weighted: 1 to 23 gives variant 0 (23 of 31
            // outcomes), 24 and 25 give 1, 26 and 27 give 2, 28 and 29 give 3, 30 gives 4 and 31
            // gives 5.
            int max = MathExtra.GetRandomInt(1, 32); // last one is white, 

            if (max < 24) texType = 0;
            else if (max < 26) texType = 1;
            else if (max < 28) texType = 2;
            else if (max < 30) texType = 3;
            else if (max < 31) texType = 4;
            else if (max < 32) texType = 5;


            MyTexture = TextureBin.GetTexture("ground" + texType.ToString());
            MySideTexture = TextureBin.GetTexture("dirt");
        }

        public void SetToSandTexture()
        {
            // GetRandomInt excludes its maximum, so with SAND_TYPES of 4 the suffix is 0 to 3; the
            // other setters follow the same pattern with their own counts.
            MyTexture = TextureBin.GetTexture("sandGround" + 
                MathExtra.GetRandomInt(0, SAND_TYPES).ToString());
            MySideTexture = TextureBin.GetTexture("dirt");
        }

        public void SetToRoadTexture()
        {
            MyTexture = TextureBin.GetTexture("road" +
                MathExtra.GetRandomInt(0, ROAD_TYPES).ToString());
            MySideTexture = TextureBin.GetTexture("dirt");
        }

        public void SetToAshTexture()
        {
            // Only the top texture is set here, so the side texture keeps whatever value it
            // already had.
            MyTexture = TextureBin.GetTexture("ash" +
                MathExtra.GetRandomInt(0, ASH_TYPES).ToString());
        }

        public void SetToConcreteTexture()
        {
            MyTexture = TextureBin.GetTexture("concrete" +
                MathExtra.GetRandomInt(0, CONCRETE_TYPES).ToString());
            MySideTexture = TextureBin.GetTexture("bricks");
        }

        public void SetToEndGroundTexture()
        {
            MyTexture = TextureBin.GetTexture("endGround" +
                MathExtra.GetRandomInt(0, END_GROUND_TYPES).ToString());
            MySideTexture = TextureBin.GetTexture("dirt");
        }
        #endregion
        #region Logic

        public void Draw(SpriteBatch spriteBatch, Rooms.BattleRoom room, Vector2Int gridPosition)
        {


            int tileSize = room.TILE_SIZE;
            // Checkerboard tint: tiles where X+Y is even draw untinted, and odd ones get a faint
            // colour shift so neighbouring tiles can be told apart.
            Color fudgeColor = ((gridPosition.X + gridPosition.Y) % 2 == 0) ? Color.White : new Color(255, 240, 255);
            float drawLayer = room.GetGridDrawLayer(gridPosition, Height, 0);
            Vector2Int realPos = new Vector2Int(gridPosition.X * tileSize,
                                                    gridPosition.Y * tileSize);
            // if its ground, we draw a black lines on the next tile
            // from the start of each side, which will only show if the neighboring
            // tile is higher
            if (Height == 0)
            {
                // Flat tiles draw only their top face, at a fixed layer depth of 1 rather than the
                // computed drawLayer.
                spriteBatch.Draw(MyTexture, new Rectangle(realPos.X,
                                                            realPos.Y, tileSize, tileSize), null, fudgeColor, 0, Vector2.Zero,
                                SpriteEffects.None, 1);
            }
            else
            {
                // Pixel lift of the tile; with a HEIGHT_CHANGE of 8, a height of 2 lifts the top
                // face by 16 pixels.
                int heightRelative = Height * room.HEIGHT_CHANGE;
                // The side strip is heightRelative pixels tall and ends at the tile's bottom edge,
                // and its source rectangle crops the top rows of the side texture instead of
                // stretching it.
                spriteBatch.Draw(MySideTexture,
                                                    new Rectangle(gridPosition.X * tileSize,
                                                        (gridPosition.Y + 1) * tileSize - heightRelative,
                                                        tileSize, heightRelative),
                                                    new Rectangle(0, 0, MySideTexture.Width, heightRelative),
                                                    fudgeColor, 0, Vector2.Zero,
                                                    SpriteEffects.None, drawLayer);
                spriteBatch.Draw(MyTexture,
                    new Rectangle(gridPosition.X * tileSize,
                        gridPosition.Y * tileSize - heightRelative,
                        tileSize,tileSize),
                    null, fudgeColor, 0, Vector2.Zero,
                    SpriteEffects.None, drawLayer);

                Color darkColor = Color.Black * 0.4f;
                // Edge lines use a layer offset of 0.1 rather than the tile's offset of 0.
                drawLayer = room.GetGridDrawLayer(gridPosition, Height, 0.1f);

                if (gridPosition.Y > 0 &&
                    room.GetTileAtGrid(gridPosition - Vector2Int.UnitY).Height < Height)
                {
                    DrawHelper.DrawHorizontalLine(spriteBatch,
                        realPos + new Vector2Int(0, -heightRelative), tileSize,
                        darkColor, drawLayer, 1);
                }
                // When the southern neighbour is lower, two lines are drawn: one along the lower
                // edge of the lifted top face, and one where this tile's side meets the
                // neighbour's top surface.
                if (gridPosition.Y < room.Height - 1 &&
                    room.GetTileAtGrid(gridPosition + Vector2Int.UnitY).Height < Height)
                {
                    DrawHelper.DrawHorizontalLine(spriteBatch,
                        realPos + new Vector2Int(0, -heightRelative + tileSize - 1), tileSize,
                        darkColor, drawLayer, 1);

                    int neighborsHeight = room.GetTileAtGrid(gridPosition + Vector2Int.UnitY).Height * room.HEIGHT_CHANGE;
                    DrawHelper.DrawHorizontalLine(spriteBatch,
                        realPos + new Vector2Int(0, tileSize - neighborsHeight - 1), tileSize,
                        darkColor, drawLayer, 1);
                }
                // For a lower western neighbour, the vertical line runs from the top face down to
                // the neighbour's surface; with a tileSize of 32, a HEIGHT_CHANGE of 8, a height
                // of 3 and a neighbour height of 1, its length is 32 + 24 - 8 = 48.
                if (gridPosition.X > 0 &&
                    room.GetTileAtGrid(gridPosition - Vector2Int.UnitX).Height < Height)
                {
                    int neighborsHeight = room.GetTileAtGrid(gridPosition - Vector2Int.UnitX).Height * room.HEIGHT_CHANGE;
                    DrawHelper.DrawVerticleLine(spriteBatch,
                        realPos + new Vector2Int(0, -heightRelative), tileSize + heightRelative - neighborsHeight,
                        darkColor, drawLayer, 1);

                    // Casts a shadow westward in half-tile steps: step i samples the tile (i+1)/2
                    // to the left, so i of 1 and 2 both look one tile over. The shadow ends when
                    // height drops below neighbour height plus i; for a height-3 tile over flat
                    // ground, steps 1 to 3 draw and step 4 stops, giving three half-tile
                    // rectangles.
                    for (int i = 1; ; i++)
                    {
                        Vector2Int neighbor = gridPosition - Vector2Int.UnitX * ((i + 1) / 2);
                        if (!room.IsGridOnMap(neighbor)) break;

                        int nHeight = room.GetTileAtGrid(neighbor).Height;
                        int test = (-Height + i + nHeight);
                        if (test > 0) break;
                        // Each shadow rectangle is shifted left by i half-tiles and lifted to the
                        // sampled neighbour's own surface height.
                        Vector2 topCenter = (realPos.ToVector2() + new Vector2(-tileSize * (i / 2f), -nHeight * room.HEIGHT_CHANGE));
                        DrawHelper.DrawRectangle(spriteBatch,topCenter,new Vector2(tileSize/2f,tileSize),
                            Color.Black * 0.2f, drawLayer);
                    }
                }
                // The eastern side gets an outline only, with no shadow loop.
                if (gridPosition.X < room.Width - 1 &&
                    room.GetTileAtGrid(gridPosition + Vector2Int.UnitX).Height < Height)
                {
                    int neighborsHeight = room.GetTileAtGrid(gridPosition + Vector2Int.UnitX).Height * room.HEIGHT_CHANGE;
                    DrawHelper.DrawVerticleLine(spriteBatch,
                        realPos + new Vector2Int(tileSize - 1, -heightRelative), tileSize + heightRelative - neighborsHeight,
                        darkColor, drawLayer, 1);
                }
            }
            #endregion
        }
    }
}
