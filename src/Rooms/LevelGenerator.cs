/*
 * Fills a battle map in place: the constructor stores the room, the mission and the tile grid,
 * then runs Generate at once. Generate gives the outer ring the end-ground texture and then stamps
 * rectangles of new ground tiles, first large sand patches and then small concrete ones. Later
 * patches overwrite earlier tiles at the same cells. Easy and Beginner missions get half again as
 * many patches.
 */
using YCOM.Entities;
using YCOM.Support;
using Microsoft.Xna.Framework;

namespace YCOM.Rooms
{
    /// <summary>
    /// Simple level generator
    /// </summary>
    public class LevelGenerator
    {
        BattleRoom room;

        BattleRoomElements.Tile[,] map;

        int Height { get { return room.Height; } }
        int Width { get { return room.Width; } }

        HQ.Mission mission;

        public LevelGenerator(BattleRoom room, HQ.Mission mission, BattleRoomElements.Tile[,] map)
        {
            this.mission = mission;
            this.room = room;
            this.map = map;

            Generate();
        }

        /// <summary>
        /// Only retextures the existing tiles on the outer rows and columns; the map must cover
        /// room.Width by room.Height.
        /// </summary>
        public static void SetBorder(BattleRoom room, BattleRoomElements.Tile[,] map)
        {
            for (int i = 0; i < room.Width; i++)
            {
                map[i, 0].SetToEndGroundTexture();
                map[i, room.Height - 1].SetToEndGroundTexture();
            }
            for (int i = 0; i < room.Height; i++)
            {
                map[0, i].SetToEndGroundTexture();
                map[room.Width - 1, i].SetToEndGroundTexture();
            }
        }

        void Generate()
        {
            // border lock
            SetBorder(room, map);
            // The loops compare against 6 and 7 times this value, so 1.5 gives 9 large and 11
            // small patches instead of 6 and 7.
            float multiBig = 1f;
            if (mission.difficulty == HQ.Mission.Difficulty.Easy || mission.difficulty == HQ.Mission.Difficulty.Beginner)
            {
                multiBig = 1.5f;
            }
            // big ground patterns
            for (int i = 0; i < 6f * multiBig; i++)
            {
                // generate size of building
                int length = MathExtra.GetRandomInt(4, 9);
                // The position limit keeps every patch inside the border; it assumes the map is
                // wider and taller than the largest patch.
                int posX = MathExtra.GetRandomInt(1, Width - length - 1);
                int height = MathExtra.GetRandomInt(4, 9);
                int posY = MathExtra.GetRandomInt(1, Height - height - 1);

                for (int l = 0; l < length; l++)
                    for (int h = 0; h < height; h++)
                    {
                        // Height 0 appears with roughly 1 in 48 odds, else 1.
                        map[posX + l, posY + h] = new BattleRoomElements.Tile(BattleRoomElements.TileType.Ground, MathExtra.GetRandomInt(0, 48) == 0 ? 0 : 1);
                        map[posX + l, posY + h].SetToSandTexture();
                    }
            }

            // small gorund pattarns
            for (int i = 0; i < 7f * multiBig; i++)
            {
                // generate size of building
                int length = MathExtra.GetRandomInt(2, 6);
                int posX = MathExtra.GetRandomInt(1, Width - length - 1);
                int height = MathExtra.GetRandomInt(2, 6);
                int posY = MathExtra.GetRandomInt(1, Height - height - 1);

                for (int l = 0; l < length; l++)
                    for (int h = 0; h < height; h++)
                    {
                        // Small concrete patches are mostly height 2 and rarely 1, so they stand
                        // above the sand patches, which are mostly height 1.
                        map[posX + l, posY + h] = new BattleRoomElements.Tile(BattleRoomElements.TileType.Ground, MathExtra.GetRandomInt(0, 48) == 0 ? 1 : 2);
                        map[posX + l, posY + h].SetToConcreteTexture();
                    }
            }
        }
    }
}
