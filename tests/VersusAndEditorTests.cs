/*
 * Loads versus maps and the map editor inside the game harness. The map theory checks that each
 * file yields equal teams of the listed size, every alien uses the enemy1 sprites and every human
 * stands at a lower column than every alien. The round test pauses on the next player's title,
 * kills all aliens and waits for TitleRoom. The editor test sets up one tile by key presses over a
 * fixed mouse point, then saves, clears, reloads and saves again to show the file round-trips.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using YCOM.BattleRoomElements;
using YCOM.Entities;
using YCOM.HQ;
using YCOM.Room;
using YCOM.Rooms;
using YCOM.Support;
using static YCOM.Tests.GameHarness;

namespace YCOM.Tests
{
    public class VersusAndEditorTests
    {
        [Theory]
        [InlineData("versus3v3.map", 3)]
        [InlineData("versus4v4.map", 4)]
        [InlineData("versus5v5.map", 5)]
        [InlineData("versus6v6.map", 6)]
        [InlineData("labyrinth.map", 6)]
        public void VersusMapsPutBothSidesOnTheField(string map, int size)
        {
            Start();
            VersusRoom room = new VersusRoom(map);
            Assert.Equal(size, room.YourTeam.TeamMembers.Count);
            Assert.Equal(size, room.EnemyTeam.TeamMembers.Count);
            // Each enemy must be a Player, and the name of its dead sprite shows it uses the
            // enemy1 set.
            Assert.All(room.EnemyTeam.TeamMembers, alien => Assert.StartsWith("enemy1", Assert.IsType<Player>(alien).Animation.DeadSprite.Name));
            Assert.True(room.YourTeam.TeamMembers.Max(p => p.GridPosition.X) < room.EnemyTeam.TeamMembers.Min(a => a.GridPosition.X));
        }

        [Fact]
        public void VersusTitlesWaitForTheNextPlayerAndTheWinnerGoesBackToTheTitle()
        {
            Start();
            VersusRoom room = new VersusRoom("versus3v3.map");
            Engine.Room = room;
            // After 200 frames the battle is paused on a title waiting for the next player, and Z
            // resumes it.
            Run(room, 200);
            Assert.True(room.battleControl.Paused);
            Tap(room, Keys.Z);
            RunUntil(room, () => !room.battleControl.Paused);

            LivingEntity human = room.YourTeam.TeamMembers[0];
            // Each alien takes 100 damage from the first human; the game then runs for at most
            // 1000 frames until TitleRoom comes back.
            foreach (LivingEntity alien in room.EnemyTeam.TeamMembers.ToList())
                alien.Damage(100, human);
            RunGameUntil(() => Engine.Room is TitleRoom, 1000);
        }

        [Fact]
        public void EditorSavesAndLoadsPaintedTilesHeightsAndMarkers()
        {
            Start();
            // The old save is deleted so the read below sees only this test's output.
            File.Delete("hatless.map");
            EditBattleRoom room = new EditBattleRoom(0, 0, new Mission());
            Tap(room, Keys.F9);
            Vector2Int tile = new Vector2Int(5, 6);
            // Points the mouse at the centre of tile (5,6): the tile centre in world pixels is
            // mapped through the camera's translation to screen space.
            Vector2 screen = Vector2.Transform((tile.ToVector2() + Vector2.One * 0.5f) * room.TILE_SIZE, room.Camera.ComputeTranslation());
            MouseState mouse = new MouseState((int)screen.X, (int)screen.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

            // Each Press feeds an empty state and then the keys, so every key counts as newly
            // pressed, and runs one editor update.
            void Press(params Keys[] keys)
            {
                Support.Input.Update(new KeyboardState(), new GamePadState(), mouse);
                Support.Input.Update(new KeyboardState(keys), new GamePadState(), mouse);
                room.Update();
            }

            // These presses leave the tile at height 2 with a concrete texture.
            Press(Keys.S, Keys.X);
            Press(Keys.P);
            Assert.Equal(2, room.GetTileAtGrid(tile).Height);
            Assert.StartsWith("concrete", room.GetTileAtGrid(tile).MyTexture.Name);
            // Ctrl+PageUp saves; the file ends with the marker's column, row and letter.
            Press(Keys.LeftControl, Keys.PageUp);
            string[] saved = File.ReadAllLines("hatless.map");
            Assert.Equal(new[] { "5", "6", "P" }, saved.Skip(saved.Length - 3));

            Press(Keys.F, Keys.V);
            // Delete puts the tile back to height 0 so the reload can be seen.
            Press(Keys.Delete);
            Assert.Equal(0, room.GetTileAtGrid(tile).Height);
            // Ctrl+PageDown loads the saved map and brings back the height and texture.
            Press(Keys.LeftControl, Keys.PageDown);
            Assert.Equal(2, room.GetTileAtGrid(tile).Height);
            Assert.StartsWith("concrete", room.GetTileAtGrid(tile).MyTexture.Name);
            Press(Keys.LeftControl, Keys.PageUp);
            // Saving the reloaded map writes exactly the same lines.
            Assert.Equal(saved, File.ReadAllLines("hatless.map"));
            Release();
        }
    }
}
