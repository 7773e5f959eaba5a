/*
 * Runs one tactical battle: it builds a tile grid, either generated from the mission difficulty or
 * read from a level file, puts two teams on it, and then updates and draws the battle each frame.
 * The constructor picks which way to build the grid, then reveals the fog around each member of
 * your team, and only then creates the battle controller and camera. Each Update runs the battle
 * controller first, then the active entity, then every other entity, and then flushes each team's
 * list buffer. Fog is a coarse boolean grid with one cell for each 8×8 block of tiles, and a tile
 * is drawn only when its fog cell is lit. Grid and pixel positions convert through TILE_SIZE:
 * multiply to get pixels, floor-divide to get the grid cell.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using YCOM.Entities;
using YCOM.Support;
using YCOM.BattleRoomElements;
using YCOM.BattleRoomElements.BattleEvents;
using YCOM.HQ;
using YCOM.HQ.Stats;
using static YCOM.HQ.Stats.Constants;

namespace YCOM.Rooms
{
    public class BattleRoom : IRoom
    {
        /// <summary>
        /// Size of one grid tile in pixels, used by every grid/pixel conversion and every spawn
        /// position; HEIGHT_CHANGE is half of it, 8 pixels at this value.
        /// </summary>
        public int TILE_SIZE = 16;
        public int HEIGHT_CHANGE { get { return TILE_SIZE / 2; } }

        /// <summary>
        /// Indexed [x, y] and sized Width × Height, allocated by either GenerateTerrain or
        /// LoadWorld.
        /// </summary>
        protected Tile[,] map;

        public int Width { get; protected set; }

        public int Height { get; protected set; }

        public const int FOG_CELL_SIZE = 8;
        /// <summary>
        /// One flag for each FOG_CELL_SIZE × FOG_CELL_SIZE block of tiles; true means revealed. It
        /// stays null until BuildFogMap runs.
        /// </summary>
        protected bool[,] fogMap;

        public SmogBox smog = new SmogBox();

        public List<Team> Teams { get; private set; }
        /// <summary>
        /// These two accessors depend on the order set in the constructor: index 0 is YCOM and
        /// index 1 is Aliens.
        /// </summary>
        public Team YourTeam { get { return Teams[0]; } }
        public Team EnemyTeam { get { return Teams[1]; } }

        public List<Entity> Entities
        {
            get
            {
                // Builds a new list on every call by chaining the members of each team in team
                // order, so callers such as FindEntityAtGrid and Draw each get a fresh snapshot.
                IEnumerable<Entity> totalEntities = new List<Entity>();
                foreach (Team team in Teams)
                    totalEntities = totalEntities.Concat(team.TeamMembers);
                return totalEntities.ToList();
            }
        }

        private List<Decal> Decals = new List<Decal>();

        private Mission missionInfo;

        public BattleControl battleControl;
        public Camera2D Camera;

        public BattleRoom(int Width, int Height, Mission mission, List<Soldier> soldiers = null)
        {
            List<string> possiblemusic = new List<string>() { "surrounded", "sneaking", "infiltrate" };
            // Chooses one of the three songs at random when the battle starts.
            SoundBin.PlaySong(possiblemusic[MathExtra.GetRandomInt(0, possiblemusic.Count)]);
          
            Teams = new List<Team>();

            Teams.Add(new Team("YCOM", this));
            Teams.Add(new Team("Aliens", this));

            missionInfo = mission;

            // A null loadMap means procedural generation; otherwise the map is read from a file
            // under Content/Levels.
            if (mission.loadMap == null)
                BuildWorld(mission, soldiers);
            else
                LoadWorld(mission, soldiers);

            // This must come after the world is built, because both build paths call BuildFogMap,
            // which allocates fogMap; every member is cast to LivingEntity here.
            foreach (LivingEntity entity in YourTeam.TeamMembers)
                IlluminateFogMap(entity.GridPosition);

            battleControl = new BattleControl(this);
            Camera = new Camera2D(Engine.Resolution);
        }

        private void BuildWorld(Mission mission, List<Soldier> soldiers)
        {
            // Any difficulty that is not listed, including Extreme and Boss, falls through to a
            // 45×45 map.
            if (mission.difficulty == Mission.Difficulty.Easy)
            {
                Width = 26;
                Height = 26;
            }
            else if (mission.difficulty == Mission.Difficulty.Beginner)
            {
                Width = 24;
                Height = 24;
            }
            else if (mission.difficulty == Mission.Difficulty.Medium)
            {
                Width = 35;
                Height = 35;
            }
            else if (mission.difficulty == Mission.Difficulty.Challenging)
            {
                Width = 38;
                Height = 38;
            }
            else
            {
                Width = 45;
                Height = 45;
            }

            GenerateTerrain();

            // With no roster, three default players stand at tiles (4,6), (6,4) and (6,6).
            // Otherwise soldiers go along row 1 in every other column, so four soldiers land at
            // columns 1, 3, 5 and 7.
            if (soldiers == null)
            {
                YourTeam.TeamMembers.Add(new Player(new Vector2(4, 6) * TILE_SIZE, YourTeam, this));
                YourTeam.TeamMembers.Add(new Player(new Vector2(6, 4) * TILE_SIZE, YourTeam, this));
                YourTeam.TeamMembers.Add(new Player(new Vector2(6, 6) * TILE_SIZE, YourTeam, this));
            }
            else
            {
                int cx = 1;
                foreach (Soldier soldier in soldiers)
                {
                    YourTeam.TeamMembers.Add(new Player(new Vector2(cx, 1) * TILE_SIZE, YourTeam, this, new EntityStats(soldier)));
                    cx += 2;
                }
            }

            // These defaults stay in place when the difficulty matches no case: one grunt and no
            // angry or hulk enemies.
            int numEnemies = 1;
            int numAngry = 0;
            int numHulk = 0;

            switch (mission.difficulty)
            {
                case Mission.Difficulty.Beginner: numEnemies = 3; break;
                case Mission.Difficulty.Easy: numEnemies = 4; break;
                case Mission.Difficulty.Medium: numEnemies = 4; numAngry = 1; break;
                case Mission.Difficulty.Challenging: numEnemies = 4; numAngry = 2; numHulk = 1; break;
                case Mission.Difficulty.Extreme: numEnemies = 4; numAngry = 3; numHulk = 1; break;
                case Mission.Difficulty.Boss: numEnemies = 5; numAngry = 3; numHulk = 2; break;
            }

            for (int i = 0; i < numEnemies; i++)
            {
                // The x position can be anywhere across the width, but y starts at row 8, away
                // from the top rows where the player soldiers start. Spawns are not checked
                // against each other or against terrain.
                Enemy newEnemy = new Enemy(new Vector2(MathExtra.GetRandomInt(0, Width), MathExtra.GetRandomInt(8, Height)) * TILE_SIZE, EnemyTeam, this);

                // In a boss battle every grunt gets super-grunt stats. The first one (i == 0) is
                // then overwritten with boss values, so that block has to stay after the
                // super-grunt block.
                if (mission.bossBattle)
                {
                    newEnemy.Animation.MyColor = Color.LightGoldenrodYellow;
                    newEnemy.Stats.MaxHealth = Settings.SuperGruntHealth;
                    newEnemy.Stats.Health = Settings.SuperGruntHealth;
                    newEnemy.Stats.MoveSpeed = 2;
                    newEnemy.Stats.Attack = Settings.SuperGruntAttack;

                    if (i == 0)
                    {
                        newEnemy.Animation.MyColor = Color.Red;
                        newEnemy.Stats.MaxHealth = Settings.BossHealth;
                        newEnemy.Stats.Health = Settings.BossHealth;
                        newEnemy.Stats.Aim = Settings.BossAim;
                        newEnemy.Stats.LaserColor = Color.White;
                        newEnemy.Stats.MoveSpeed = 1.7f;
                        newEnemy.Stats.Attack = Settings.BossAttack;
                    }
                }

                EnemyTeam.TeamMembers.Add(newEnemy);
            }

            for (int i = 0; i < numAngry; i++)
                EnemyTeam.TeamMembers.Add(new AngryEnemy(new Vector2(MathExtra.GetRandomInt(0, Width), MathExtra.GetRandomInt(8, Height)) * TILE_SIZE, EnemyTeam, this));

            for (int i = 0; i < numHulk; i++)
                EnemyTeam.TeamMembers.Add(new HulkEnemy(new Vector2(MathExtra.GetRandomInt(0, Width), MathExtra.GetRandomInt(8, Height)) * TILE_SIZE, EnemyTeam, this));
        }

        /// <summary>
        /// The file is read as one value per line: width, height and object count, then three lines
        /// per tile (height, texture, wastedTexName) with y varying fastest inside x, then three
        /// lines per object (x, y, type). It returns true once parsing finishes, and the
        /// constructor ignores the result.
        /// </summary>
        protected bool LoadWorld(Mission mission, List<Soldier> soldiers)
        {
            int currLine = 0;

            string[] lines = File.ReadAllLines("Content/Levels/" + mission.loadMap);

            // Both queues are always filled. humans is used only for "P" markers when no roster is
            // given, and aliens only for "EP" markers. Queue.Dequeue throws if the file has more
            // of those markers than the queue holds.
            Queue<Soldier> aliens = new Queue<Soldier>(Soldier.CreateVersusTeam());
            Queue<Soldier> humans = new Queue<Soldier>(Soldier.CreateVersusTeam());

            Width = int.Parse(lines[currLine++]);
            Height = int.Parse(lines[currLine++]);
            int numObjects = int.Parse(lines[currLine++]);

            map = new Tile[Width, Height];
            for (int x = 0; x < map.GetLength(0); x++)
            {
                for (int y = 0; y < map.GetLength(1); y++)
                {
                    int height = int.Parse(lines[currLine++]);
                    string texName = lines[currLine++];
                    string wastedTexName = lines[currLine++];

                    map[x, y] = new Tile(TileType.Ground, height, TextureBin.GetTexture(texName), TextureBin.GetTexture(wastedTexName));
                }
            }

            // This has to run after Width and Height are read, since the fog grid is sized from
            // them.
            BuildFogMap();

            int soldierCount = 0;

            for (int currObject = 0; currObject < numObjects; currObject++)
            {
                Vector2Int pos = new Vector2Int(int.Parse(lines[currLine++]), int.Parse(lines[currLine++]));
                string type = lines[currLine++];
                if (type == "P")
                {
                    if (soldiers == null)
                    {
                        YourTeam.TeamMembers.Add(new Player(pos.ToVector2() * TILE_SIZE, YourTeam, this, new EntityStats(humans.Dequeue())));
                    }
                    else if (soldiers.Count > soldierCount)
                        YourTeam.TeamMembers.Add(new Player(pos.ToVector2() * TILE_SIZE, YourTeam, this, new EntityStats(soldiers[soldierCount++])));
                }
                else if (type == "E")
                {
                    Enemy newEnemy = new Enemy(pos.ToVector2() * TILE_SIZE, EnemyTeam, this);
                    EnemyTeam.TeamMembers.Add(newEnemy);
                }
                else if (type == "EP")
                {
                    // "EP" makes a Player with an alien animation on the enemy team, and the fog
                    // around it is revealed at load time.
                    Player newEnemy = new Player(pos.ToVector2() * TILE_SIZE, EnemyTeam, this, new EntityStats(aliens.Dequeue()));
                    newEnemy.Animation = new LivingAnimationSet(AnimationCharacter.Alien);
                    EnemyTeam.TeamMembers.Add(newEnemy);
                    
                    IlluminateFogMap(newEnemy.GridPosition);
                }
            }

            return true;
        }

        protected void GenerateTerrain()
        {
            map = new Tile[Width, Height];

            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                {
                    // A tile gets a raised height of GetRandomInt(1, 3) only when a
                    // GetRandomInt(0, 24) roll comes up 0; every other tile is height 0.
                    map[x, y] = new Tile(TileType.Ground, MathExtra.GetRandomInt(0, 24) == 0 ? MathExtra.GetRandomInt(1, 3) : 0);
                }
        
            // The generator is built only for what it does to the map it is given; the new object
            // itself is not kept.
            new LevelGenerator(this, missionInfo, map);
            
            BuildFogMap();
        }

        public virtual void Update()
        {
            battleControl.Update();

            if (battleControl.ActiveEntity != null)
            {
                // The active entity gets the pause state here and is skipped in the team loop
                // below, so it updates only once per frame.
                battleControl.ActiveEntity.Update(!battleControl.Paused);
                Camera.Target = battleControl.ActiveEntity.GetCameraTarget();

                battleControl.OverrideCameraIfNecessary();
            }

            Camera.Update();
            // Zoom is set to 2 after every camera update, so any other zoom value is replaced
            // before drawing.
            Camera.Zoom = 2;

            smog.Update(fogMap, this);


            foreach (Team t in Teams)
            {
                foreach (LivingEntity e in t.TeamMembers)
                {
                    if (e == battleControl.ActiveEntity) continue;
                    e.Update();
                }

                // Each team's buffer is applied only after the loop over its TeamMembers has
                // finished.
                t.ApplyTeamListBuffer();
            }

            if (Input.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.P) && Input.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.O) && Input.IsKeyTapped(Microsoft.Xna.Framework.Input.Keys.I))
            {
                foreach (LivingEntity e in YourTeam.TeamMembers)
                    e.Stats.AmIAKiller = true;

                EndGame(EnemyTeam);
            }
        }

        public virtual void EndGame(Team losingTeam)
        {
            // A failure title is scheduled with 250 and a success title with 150; the room change
            // is scheduled right after the title.
            if (losingTeam == YourTeam)
                battleControl.ScheduleEvent(new BattleTitle(250, new List<string>() { "MISSION", "FAILED" }, new List<Color>() { Color.White, Color.Red }));
            else
                battleControl.ScheduleEvent(new BattleTitle(150, new List<string>() { "MISSION", "SUCCESS" }, new List<Color>() { Color.White, Color.LawnGreen }));

            battleControl.ScheduleEvent(new BattleDelegate(30, delegate()
            {
                // The win flag passed to ResultsRoom is true only when the losing team is the
                // enemy team.
                Engine.Room = new TransferRoom(new ResultsRoom(this, missionInfo, losingTeam == EnemyTeam), "Returning to YCOM HQ...");
            }));
        }

        public virtual void Draw(SpriteBatch spr)
        {
            // The first pass draws the world with the camera transform and sorts by layer depth,
            // so the values from GetGridDrawLayer decide overlap.
            spr.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, Camera.ComputeTranslation());

            Vector2Int min = GetGridFromPixel(Camera.TopLeftCorner);
            // The visible range runs from the camera's top-left cell to the cell at Position plus
            // half the viewport. Three extra tiles are added and the result is clamped to the map,
            // so max.X 20 on a 26-wide map gives maxX 23.
            Vector2Int max = GetGridFromPixel(Camera.Position + (Camera.CameraViewportSize / 2));

            int maxX = Math.Min(Width, max.X + 3);
            int maxY = Math.Min(Height, max.Y + 3);
            for (int x = Math.Max(0, min.X); x < maxX; x++)
            {
                for (int y = Math.Max(0, min.Y); y < maxY; y++)
                {
                    // Tiles in unlit fog cells are skipped, but entities and decals below are
                    // drawn either way.
                    if (CheckFogMap(new Vector2Int(x, y)))
                        map[x, y].Draw(spr, this, new Vector2Int(x, y));
                }
            }

            foreach (Entity e in Entities)
                e.Draw(spr);

            foreach (Decal d in Decals)
                d.Draw(spr);

            spr.End();

            spr.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, Camera.ComputeTranslation());

            smog.Draw(spr);

            spr.End();

            // The final pass has no camera transform, so battleControl draws in screen space.
            spr.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise);

            battleControl.Draw(spr);

            spr.End();
        }

        public void SplatterBlood(Vector2Int grid, int height)
        {
            Texture2D bloodTex = Decal.GetBloodTexture();
            // The random offset runs from 0 to TILE_SIZE minus the texture size, which keeps the
            // decal inside its tile. Its height comes from the tile, not from the height argument.
            Decals.Add(new Decal(bloodTex, GetPixelFromGrid(grid) + new Vector2(MathExtra.GetRandomInt(0, TILE_SIZE - bloodTex.Width), MathExtra.GetRandomInt(0, TILE_SIZE - bloodTex.Height)), GetTileAtGrid(grid).Height, this));
        }

        public void SplatterDecal(Vector2Int grid, int height, Texture2D tex)
        {
            Decals.Add(new Decal(tex, GetPixelFromGrid(grid) + new Vector2(MathExtra.GetRandomInt(0, TILE_SIZE - tex.Width), MathExtra.GetRandomInt(0, TILE_SIZE - tex.Height)), GetTileAtGrid(grid).Height, this, true));
        }

        public Team GetOtherTeam(Team myTeam)
        {
            // Any team other than YourTeam maps to YourTeam.
            if (myTeam == YourTeam)
                return EnemyTeam;
            else
                return YourTeam;
        }

        public float GetGridDrawLayer(Vector2Int pos, int height, float extra)
        {
            // Rows further down get lower depths, for example Height 26 with Y 13 gives 0.5 and Y
            // 25 gives about 0.04. Tile height and extra push the value lower by 0.2 per height
            // step plus extra.
            return 1f - (pos.Y + 0.2f * height + extra) / Height;
        }

        public bool IsGridReachable(Vector2Int pos, int yourHeight)
        {
            // A cell counts as reachable when it is on the map, holds no entity and is at most one
            // step higher: with yourHeight 0, a height-1 tile passes and a height-2 tile does not.
            if (!IsGridOnMap(pos))
                return false;
            else if (FindEntityAtGrid(pos) != null)
                return false;
            else if (GetTileAtGrid(pos).Height > yourHeight + 1)
                return false;
            else
                return true;
        }

        public bool IsGridOnMap(Vector2Int pos)
        {
            if (pos.X < 0)
                return false;
            else if (pos.X > Width - 1)
                return false;
            else if (pos.Y < 0)
                return false;
            else if (pos.Y > Height - 1)
                return false;
            else
                return true;
        }

        public Tile GetTileAtGrid(Vector2Int pos)
        {
            // There is no bounds check here; GetTileAtGridSafe is the checked version.
            return map[pos.X, pos.Y];
        }

        public Tile GetTileAtGridSafe(Vector2Int pos)
        {
            if (IsGridOnMap(pos))
                return map[pos.X, pos.Y];
            else
                return new Tile(TileType.Ground, Tile.REALLY_TALL);
        }

        public Entity FindEntityAtGrid(Vector2Int pos)
        {
            // This is a linear scan over a fresh Entities list, and it returns the first match in
            // team order.
            foreach (Entity e in Entities)
            {
                if (e.GridPosition == pos)
                    return e;
            }

            return null;
        }

        public Vector2Int GetGridFromPixel(Vector2 vec)
        {
            // Math.Floor keeps negative pixels in negative cells: pixel -1 gives cell -1, whereas
            // plain integer division would give 0.
            return new Vector2Int(
                (int)Math.Floor(vec.X / TILE_SIZE),
                (int)Math.Floor(vec.Y / TILE_SIZE));
        }

        public Vector2 GetPixelFromGrid(Vector2Int vec)
        {
            return new Vector2(vec.X * TILE_SIZE, vec.Y * TILE_SIZE);
        }

        public void BuildFogMap()
        {
            // The grid has Width / 8 + 1 cells per side. A 26-wide map gets 4 columns covering
            // tiles 0–31; a 24-wide map also gets 4, one more than the tiles need.
            fogMap = new bool[Width / FOG_CELL_SIZE + 1, Height / FOG_CELL_SIZE + 1];

            for (int x = 0; x < fogMap.GetLength(0); x++)
                for (int y = 0; y < fogMap.GetLength(1); y++)
                {
                    fogMap[x, y] = false;
                }
        }

        public bool CheckFogMap(Vector2Int gridCell)
        {
            // There is no bounds check; a tile's fog cell is its coordinates divided by
            // FOG_CELL_SIZE.
            return fogMap[gridCell.X / FOG_CELL_SIZE, gridCell.Y / FOG_CELL_SIZE];
        }

        public void IlluminateFogMap(Vector2Int gridCell)
        {
            Vector2Int gridActual = new Vector2Int(gridCell.X / FOG_CELL_SIZE, gridCell.Y / FOG_CELL_SIZE);

            // This lights the 3×3 block of fog cells around the one holding the tile, trimmed at
            // the edges. Tile (4,6) falls in cell (0,0), so the range is 0..1 on both axes and
            // four cells are lit.
            int min_x = gridActual.X > 0 ? -1 : 0;
            int min_y = gridActual.Y > 0 ? -1 : 0;
            int max_x = gridActual.X < fogMap.GetLength(0) - 1 ? 1 : 0;
            int max_y = gridActual.Y < fogMap.GetLength(1) - 1 ? 1 : 0;

            for (int x = min_x; x <= max_x; x++)
            {
                for (int y = min_y; y <= max_y; y++)
                    fogMap[gridActual.X + x, gridActual.Y + y] = true;
            }
        }

        public void ClearAllFog()
        {
            // Sets every fog cell to revealed, so every tile is drawn from then on.
            for (int x = 0; x < fogMap.GetLength(0); x++)
            {
                for (int y = 0; y < fogMap.GetLength(1); y++)
                    fogMap[x, y] = true;
            }
        }
    }
}
