/*
 * Extends the battle room with an F9 edit mode. While not paused, the battle updates normally;
 * while paused, the tile under the mouse can have its height and textures changed, named nodes can
 * be placed and removed, the camera can be dragged, and the map can be saved, loaded or reset.
 * SaveMap and LoadMap share a plain-text format with one value per line, so their read and write
 * orders must stay in step.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;
using YCOM.BattleRoomElements;

namespace YCOM.Rooms
{
    public class EditBattleRoom : BattleRoom
    {
        Vector2Int mouseTile;
        bool paused = false;
        List<EditNode> nodes = new List<EditNode>();

        public EditBattleRoom(int Width, int Height, HQ.Mission mission) : base(Width, Height, mission, null) { }

        /// <summary>
        /// The file holds width, height and node count, then height, top texture name and side
        /// texture name for each tile (x outer, y inner), then x, y and name for each node.
        /// </summary>
        public bool SaveMap(string fname)
        {
            List<string> str = new List<string>();
            str.Add(Width.ToString());
            str.Add(Height.ToString());
            str.Add(nodes.Count.ToString());
            for (int x = 0; x < map.GetLength(0); x++)
            {
                for (int y = 0; y < map.GetLength(1); y++)
                {
                    str.Add(map[x, y].Height.ToString());
                    // TextureBin.LoadTextures sets each texture's Name to its lookup key, so
                    // LoadMap can turn these names back into textures.
                    str.Add(map[x, y].MyTexture.Name);
                    str.Add(map[x, y].MySideTexture.Name);
                }
            }
            for (int i = 0; i < nodes.Count; i++)
            {
                str.Add(nodes[i].pos.X.ToString());
                str.Add(nodes[i].pos.Y.ToString());
                str.Add(nodes[i].name);
            }
            File.WriteAllLines(fname, str.ToArray());
            return true;
        }
        public bool LoadMap(string fname)
        {
            int index = 0;
            string[] str = File.ReadAllLines(fname);
            // Width and Height are set from the file before GenerateTerrain runs, and only then is
            // map filled.
            Width = int.Parse(str[index++]);
            Height = int.Parse(str[index++]);
            int numNodes = int.Parse(str[index++]);
            // Clearing first makes loaded nodes replace the current ones rather than add to them.
            nodes.Clear();
            GenerateTerrain();
            for (int x = 0; x < map.GetLength(0); x++)
            {
                for (int y = 0; y < map.GetLength(1); y++)
                {
                    int h = int.Parse(str[index++]);
                    string tex = str[index++];
                    string sidetex = str[index++];
                    // Tile type is not saved, so every loaded tile comes back as ground.
                    map[x, y] = new BattleRoomElements.Tile(TileType.Ground, h, Support.TextureBin.GetTexture(tex), Support.TextureBin.GetTexture(sidetex));
                }
            }
            for (int i = 0; i < numNodes; i++)
            {
                // C# evaluates arguments left to right, so x, y and name are read in the order
                // SaveMap wrote them.
                nodes.Add(new EditNode(new Support.Vector2Int(int.Parse(str[index++]), int.Parse(str[index++])), str[index++]));
            }
            // So the whole edited map is visible after loading.
            ClearAllFog();
            return true;
        }

        public override void Update()
        {
            // While paused, base.Update is skipped, so the battle does not advance during editing.
            if (Input.IsKeyTapped(Keys.F9)) paused = !paused;

            if (!paused)
            {
                base.Update();
            }
            else
            {
                // get selected 
                mouseTile = GetGridFromPixel(Vector2.Transform(Input.MousePosition, Camera.GetInverseTraslation()));

                // off the map: no tile is under the mouse, so none is edited below
                bool onMap = IsGridOnMap(mouseTile);

                // With LeftShift held, each click steps the height once, and lowering stops at 0.
                if (Input.IsKeyDown(Keys.LeftShift))
                {
                    if (onMap && Input.MouseLeftButtonTapped)
                    {
                        map[mouseTile.X, mouseTile.Y].Height++;
                    }
                    if (onMap && Input.MouseRightButtonTapped)
                    {
                        map[mouseTile.X, mouseTile.Y].Height--;
                        if (map[mouseTile.X, mouseTile.Y].Height < 0) map[mouseTile.X, mouseTile.Y].Height = 0;
                    }
                }
                else
                {
                    if (Input.MouseRightButtonDown)
                    {
                        // Subtracting the mouse delta, in screen pixels, makes the view follow a
                        // right-button drag.
                        Camera.Position -= Input.MousePosition - Input.MousePrevPosition;
                    }
                }

                // Every indexed edit below is guarded by this check.
                if (onMap)
                {
                    // tiles
                    if (Input.IsKeyDown(Keys.A)) map[mouseTile.X, mouseTile.Y].SetToEndGroundTexture();
                    // Texture and height keys use IsKeyDown, so holding one while moving the mouse
                    // paints every tile passed over.
                    if (Input.IsKeyDown(Keys.S)) map[mouseTile.X, mouseTile.Y].SetToConcreteTexture();
                    if (Input.IsKeyDown(Keys.D)) map[mouseTile.X, mouseTile.Y].SetToSandTexture();
                    if (Input.IsKeyDown(Keys.F)) map[mouseTile.X, mouseTile.Y].SetToGrassTexture();
                    if (Input.IsKeyDown(Keys.G)) map[mouseTile.X, mouseTile.Y].SetToRoadTexture();
                    // Keys 1–3 set the side texture and 4 the top texture, all by name lookup.
                    if (Input.IsKeyDown(Keys.D1)) map[mouseTile.X, mouseTile.Y].MySideTexture = TextureBin.GetTexture("bricksDecal0");
                    if (Input.IsKeyDown(Keys.D2)) map[mouseTile.X, mouseTile.Y].MySideTexture = TextureBin.GetTexture("bricksDecal1");
                    if (Input.IsKeyDown(Keys.D3)) map[mouseTile.X, mouseTile.Y].MySideTexture = TextureBin.GetTexture("bricksDecal2");
                    if (Input.IsKeyDown(Keys.D4)) map[mouseTile.X, mouseTile.Y].MyTexture = TextureBin.GetTexture("concreteDecal0");

                    // height
                    if (Input.IsKeyDown(Keys.Z)) map[mouseTile.X, mouseTile.Y].Height = 3;
                    // Z, X, C and V set absolute heights 3, 2, 1 and 0.
                    if (Input.IsKeyDown(Keys.X)) map[mouseTile.X, mouseTile.Y].Height = 2;
                    if (Input.IsKeyDown(Keys.C)) map[mouseTile.X, mouseTile.Y].Height = 1;
                    if (Input.IsKeyDown(Keys.V)) map[mouseTile.X, mouseTile.Y].Height = 0;

                    // nodes
                    if (Input.IsKeyTapped(Keys.E)) nodes.Add(new EditNode(mouseTile, "E"));
                    // Node keys use IsKeyTapped, so each press adds one node, and a tile can hold
                    // several.
                    if (Input.IsKeyTapped(Keys.P)) nodes.Add(new EditNode(mouseTile, "P"));
                    if (Input.IsKeyTapped(Keys.O)) nodes.Add(new EditNode(mouseTile, "EP"));
                    // Removes every node on the tile while Delete is held, including during the
                    // Home+Delete reset below.
                    if (Input.IsKeyDown(Keys.Delete)) nodes.RemoveAll(node => node.pos == mouseTile);
                }

                // save / load
                if (Input.IsKeyTapped(Keys.PageUp) && Input.IsKeyDown(Keys.LeftControl))
                    SaveMap("hatless.map");

                // Save and load both need LeftControl held and use the same fixed file name.
                if (Input.IsKeyTapped(Keys.PageDown) && Input.IsKeyDown(Keys.LeftControl))
                    LoadMap("hatless.map");

                // Runs on every update while both keys are held, resetting all tiles to flat
                // ground, reapplying the border and clearing fog; only nodes under the mouse are
                // removed.
                if(Input.IsKeyDown(Keys.Home) && Input.IsKeyDown(Keys.Delete))
                {
                    for (int x = 0; x < map.GetLength(0); x++)
                    {
                        for (int y = 0; y < map.GetLength(1); y++)
                            map[x, y] = new Tile(TileType.Ground, 0);
                    }
                    LevelGenerator.SetBorder(this, map);
                    ClearAllFog();
                }
            }
        }

        public override void Draw(SpriteBatch spr)
        {
            // The overlay text is drawn after the room, in screen space without the camera matrix.
            base.Draw(spr);

            spr.Begin();
            spr.DrawString(TextureBin.MainFont, "EDIT MODE - press F9", Vector2.Zero, Color.Black * 0.5f);
            if (paused)
            {
                spr.DrawString(TextureBin.MainFont, "(ZXCV, PE, LCtrl-PgUp/PgDown, HOME+DELETE, LeftShift+Click)", Vector2.UnitY * 32, Color.Black * 0.5f);
                spr.Draw(TextureBin.Pixel, Input.MousePosition, null, Color.Black, 0, Vector2.One / 2, 10, SpriteEffects.None, 0);
            }
            spr.End();

            if (paused)
            {
                // ComputeTranslation also refreshes the matrix cached for GetTranslation, and the
                // selector and node labels are drawn in world coordinates.
                spr.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, Camera.ComputeTranslation());
                spr.Draw(TextureBin.GetTexture("selector"), GetPixelFromGrid(mouseTile), Color.Black);
                foreach (EditNode node in nodes)
                {
                    spr.DrawString(TextureBin.SmallFont, node.name, GetPixelFromGrid(node.pos), Color.Red);
                }
                spr.End();
            }
        }

        /// <summary>
        /// A labelled grid marker ("E", "P" or "EP") that is saved with the map and drawn only
        /// while editing.
        /// </summary>
        class EditNode
        {
            public Vector2Int pos;
            public string name;

            public EditNode(Vector2Int pos, string name)
            {
                this.pos = pos;
                this.name = name;
            }
        }
    }
}
