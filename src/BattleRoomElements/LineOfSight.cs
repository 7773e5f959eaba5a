using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using YCOM.Rooms;
using YCOM.Entities;
using YCOM.Support;

namespace YCOM.BattleRoomElements
{
    /// <summary>
    /// Works out once, when it is built, whether Me and You can see each other; the result and the
    /// peek flags are not recomputed when either fighter moves.
    /// </summary>
    public class LineOfSight
    {
        public LivingEntity Me { get; private set; }
        public LivingEntity You { get; private set; }
        public bool CanSeeOther { get; private set; }
        public bool MePeeking { get; private set; }
        public bool YouPeeking { get; private set; }
        public bool HalfCoverInWay { get; private set; }
        public int Distance { get; private set; }
        //how far can you see in tiles squared
        public float MAX_SEE_DISTANCE_SQUARED = 20 * 20;

        /// <summary>
        /// Tiles of the last clear line found, each with the line's height at that tile in Z; empty
        /// when no line was found.
        /// </summary>
        private List<Vector3> savedLine = new List<Vector3>();
        /// <summary>
        /// -1 marks "not yet computed", so the cover lookup runs lazily and only once per instance.
        /// </summary>
        private float myCover = -1; //how much cover one has when attacking the other, -1 if unassigned
        private float yourCover = -1;
        public float MyCover
        {
            get
            {
                //if cover's not assigned assign it
                if (myCover == -1)
                {
                    // Cover Me has against an attack coming from You's tile.
                    myCover = Me.coverSet.GetMaximumCoverFromOtherPos(You.GridPosition);
                }
                return myCover;
            }
        }
        public float YourCover
        {
            get
            {
                //if cover's not assigned assign it
                if (yourCover == -1)
                {
                    yourCover = You.coverSet.GetMaximumCoverFromOtherPos(Me.GridPosition);
                }
                return yourCover;
            }
        }

        /// <summary>
        /// All the visibility work happens here, so the properties are fixed as soon as the
        /// constructor returns.
        /// </summary>
        public LineOfSight(LivingEntity me, LivingEntity other)
        {
            Me = me;
            You = other;
            //do the dirty work, find out what's up
            CanSeeOther = CalculateOtherVisibility();
        }

        /// <summary>
        /// Finds out if you can see the other guy and what to do about it.
        /// </summary>
        /// <returns></returns>
        private bool CalculateOtherVisibility()
        {
            // Both of Me's lines use the height of the tile under Me, while every line uses
            // You.Height at the far end.
            int myHeight = Me.GetTileHeightBelowMe();

            //if we're too far apart, we can't see each other
            if ((Me.GridPosition-You.GridPosition).ToVector2().LengthSquared() > MAX_SEE_DISTANCE_SQUARED)
                return false;

            //if we can see each other right off the bat
            if (CheckVisibilityLine(Me.room, Me.GridPosition, myHeight, You.GridPosition, You.Height))
                return true;

            //get the cover positions
            List<Vector2Int> myCoverPositions = Me.coverSet.GetCoverPeekPositionsFromOtherPos(You.GridPosition);

            //if i can see him when peaking from cover
            foreach (Vector2Int mycoveringPosition in myCoverPositions)
            {
                if (CheckVisibilityLine(Me.room, mycoveringPosition, myHeight, You.GridPosition, You.Height))
                    return true;
            }

            List<Vector2Int> yourCoverPositions = You.coverSet.GetCoverPeekPositionsFromOtherPos(Me.GridPosition);

            //if he can see me when peeking from cover
            foreach (Vector2Int yourCoverPos in yourCoverPositions)
            {
                // Me stays on Me's own tile here and only You's end moves to You's peek tiles.
                if (CheckVisibilityLine(Me.room, Me.GridPosition, myHeight, yourCoverPos, You.Height))
                    return true;
            }

            //last check, if I can peek and he can peek.
            foreach (Vector2Int mycoveringPosition in myCoverPositions)
            {
                // Tries every pair, so the cost is the number of Me's peek tiles times the number
                // of You's.
                foreach (Vector2Int yourCoverPos in yourCoverPositions)
                {
                    if (CheckVisibilityLine(Me.room, mycoveringPosition, myHeight, yourCoverPos, You.Height))
                        return true;
                }
            }

            //none of the combinations work, return false
            return false;
        }

        private bool CheckVisibilityLine(BattleRoom room, Vector2Int start, int startHeight, Vector2Int end, int endHeight)
        {
            //if we can see each other
            if (IsLineOfSightClear3D(room, start, startHeight, end, endHeight))
            {
                // The saved line is the one that passed the clear test.
                SaveLineOfSight3D(Me.room, start, startHeight, end, endHeight);

                //Store what the hell happened.
                MePeeking = start != Me.GridPosition;
                YouPeeking = end != You.GridPosition;
                return true;
            }
            return false;
        }

        

        /// <summary>
        /// Figures out who can see what.
        /// </summary>
        /// <param name="room"></param>
        /// <param name="start"></param>
        /// <param name="startHeight"></param>
        /// <param name="end"></param>
        /// <param name="endHeight"></param>
        private void SaveLineOfSight3D(BattleRoom room, Vector2Int start, int startHeight, Vector2Int end, int endHeight)
        {
            List<Vector3> positions = new List<Vector3>();
            // Distance counts the tiles the saved line visits, both ends included, so it is not
            // the grid distance.
            Distance = 0;
            //1: set up the line drawing algorithm
            PlotFunction3D clearPlotChecker = (int x, int y, int z) =>
            {
                // A tile exactly one above the line's height is low enough to see past but still
                // counts as half cover. HalfCoverInWay is only ever set to true and never cleared.
                if (room.GetTileAtGrid(new Vector2Int(x, y)).Height == z+1)
                    HalfCoverInWay =true;
                // Same rule as IsLineOfSightClear3D: a tile blocks only when it stands more than
                // one above the line at that point.
                if (room.GetTileAtGrid(new Vector2Int(x, y)).Height <= z + 1)
                {
                    positions.Add(new Vector3(x,y,z));
                    Distance += 1;
                    return true;
                }
                else
                {
                    return false;
                }
            };
            //2: call your line drawing algorithm
            PlotLine3D(start.X,start.Y,startHeight, end.X, end.Y, endHeight, clearPlotChecker);

            //3: SAVE THE MOTHERFUCKING EFFERCKING DATA

            this.savedLine = positions;

        }

        public void DrawVisibleLine(SpriteBatch spr)
        {
            foreach (Vector3 position in savedLine)
            {
                // Converts grid coordinates to pixels by multiplying by the tile size.
                Vector2 v = new Vector2(position.X,position.Y) * Me.room.TILE_SIZE;
                DrawHelper.DrawRectangle(spr, v, Vector2.One * Me.room.TILE_SIZE, Color.Yellow * .8f, 0f);
                spr.DrawString(TextureBin.MainFont, position.Z + "", v, Color.Black);
            }
        }

        /// <summary>
        /// Give me a list of all the heights the thing finds
        /// </summary>
        /// <returns></returns>
        public List<int> GetHeightList()
        {
            List<int> heights = new List<int>();
            foreach (Vector3 position in savedLine)
            {
                // Reads the room's tile heights along the saved line, not the line's own Z values.
                heights.Add(Me.room.GetTileAtGrid(new Vector2Int((int)position.X,
                    (int)position.Y)).Height);
            }
            return heights;
        }

        public string GetStatString()
        {
            string s = "";
            if (CanSeeOther)
            {
                s += "Can see other! \n";
                s += "MeCover:" + MyCover + " YouCover:" + YourCover + "\n";
                s += "MePeek:" + MePeeking + " YouPeek:" + YouPeeking + "\n";
                s += "Distance:" + Distance +"\n";
                s += "HalfCoverInwWay:" + HalfCoverInWay + "\n";
            }
            else
                s += "Cannot see other guys!";
            
            return s;
        }

        /// <summary>
        /// Walks the line tile by tile and stops at the first tile whose height exceeds z+1. For
        /// example, at z=2 a tile of height 3 passes and a tile of height 4 blocks.
        /// </summary>
        public static bool IsLineOfSightClear3D(BattleRoom room, Vector2Int start, int startHeight, Vector2Int end, int endHeight)
        {
            PlotFunction3D clearPlotChecker = (int x, int y, int z) =>
                {
                    return (room.GetTileAtGrid(new Vector2Int(x, y)).Height <= z + 1);
                };
            return PlotLine3D(start.X, start.Y, startHeight, end.X, end.Y, endHeight, clearPlotChecker);
        }



        static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        delegate bool PlotFunction(int x, int y);

        /// <summary>
        /// 2D Bresenham line: it swaps axes so that x is the long axis, then steps y whenever the
        /// error term goes negative. It returns false at the first tile the plot callback rejects.
        /// </summary>
        private static bool PlotLine(int x0, int y0, int x1, int y1, PlotFunction plot)
        {
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep)
            {
                Swap<int>(ref x0, ref y0);
                Swap<int>(ref x1, ref y1);
            }
            // Always walks from the smaller x, so with a reversed line the callback sees the tiles
            // in reverse order.
            if (x0 > x1)
            {
                Swap<int>(ref x0, ref x1);
                Swap<int>(ref y0, ref y1);
            }
            int deltax = x1 - x0;
            int deltay = Math.Abs(y1 - y0);
            int error = deltax / 2;
            int ystep;
            int y = y0;

            if (y0 < y1)
                ystep = 1;
            else
                ystep = -1;
            // start is x
            for (int x = x0; x <= x1; x++)
            {
                if (steep? !plot(y,x) : !plot(x, y))
                {
                    return false;
                }
                error = error - deltay;
                if (error < 0)
                {
                    y = y + ystep;
                    error = error + deltax;
                }
            }
            return true;
        }

        delegate bool PlotFunction3D(int x, int y, int z);

        /// <summary>
        /// the new problem is that Z serves as a limiter that reduces our view.
        /// what happens if we round the corner or something really drastic? 
        /// we should try and make sure that line will always hit every square
        /// as close as possible
        /// </summary>
        /// <param name="plot"></param>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="z0"></param>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="z1"></param>
        /// <returns></returns>
        private static bool PlotLine3D(int x0, int y0, int z0, int x1, int y1, int z1, PlotFunction3D plot)
        {
            // Same scheme as PlotLine, carried into 3D: axes are swapped until the driving axis x
            // is at least as long as the other two, and y and z each keep their own error term.
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep)
            {
                Swap<int>(ref x0, ref y0);
                Swap<int>(ref x1, ref y1);
            }
            // Compares z's span with the span that is now on x, after the first swap, so z takes
            // over as the driving axis only when it is longer than both flat spans.
            bool steepZ = Math.Abs(z1 - z0) > Math.Abs(x1 - x0);
            if (steepZ)
            {
                Swap<int>(ref x0, ref z0);
                Swap<int>(ref x1, ref z1);
            }

            // All three coordinates are swapped together so the end points stay matched.
            if (x0 > x1)
            {
                Swap<int>(ref x0, ref x1);
                Swap<int>(ref y0, ref y1);
                Swap<int>(ref z0, ref z1);
            }
            int deltax = x1 - x0;
            int deltay = Math.Abs(y1 - y0);
            // Starting both error terms at half of deltax puts each step halfway along, which is
            // the usual rounding in Bresenham's method.
            int errorY = deltax / 2;
            int ystep;
            int y = y0;
            if (y0 < y1)
                ystep = 1;
            else
                ystep = -1;
            int deltaz = Math.Abs(z1 - z0);
            int errorZ = deltax / 2;
            int zstep;
            int z = z0;
            if (z0 < z1)
                zstep = 1;
            else
                zstep = -1;
            // start is x
            for (int x = x0; x <= x1; x++)
            {
                // Undoes the axis swaps so the callback always receives real (x, y, z). After
                // steep, the real x is held in y; after steepZ, the real z is held in x and what x
                // held is in z.
                if (steep?
                    (steepZ? !plot(y, z, x) : !plot(y, x, z))
                    : (steepZ? !plot(z, y, x) : !plot(x, y, z)))
                {
                    // Stops at the first blocked tile, so the callback is never called for tiles
                    // past the block.
                    return false;
                }
                errorY = errorY - deltay;
                errorZ = errorZ - deltaz;
                if (errorY < 0)
                {
                    y = y + ystep;
                    errorY = errorY + deltax;
                }
                if (errorZ < 0)
                {
                    z = z + zstep;
                    errorZ = errorZ + deltax;
                }
            }
            return true;
        }
    }
}
