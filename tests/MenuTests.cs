/*
 * Drives the title, pause, help and intro rooms by tapping keys through the shared game harness,
 * then checks which room Engine.Room holds and which global settings flipped. Most tests begin
 * with RaisedTitle, which places a fresh main TitleRoom and taps Z once so the menu accepts arrows
 * and select. Menu entries are then reached by counting Down taps from the top entry. Settings
 * such as MediaPlayer.IsMuted, Engine.UsingController and Tutorial.TutorialsActivated are static
 * and shared between tests, so some tests put them back before they end.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using YCOM.HQ;
using YCOM.HQ.Stats;
using YCOM.Room;
using YCOM.Rooms;
using static YCOM.Tests.GameHarness;

namespace YCOM.Tests
{
    public class MenuTests
    {
        [Fact]
        public void GameStartsOnTheTitleScreenWithItsContent()
        {
            Start();
            Assert.IsType<TitleRoom>(FirstRoom);
            // The screen size is checked as the fixed constants 1024 by 768 right after start.
            Assert.Equal(1024, Engine.SCREEN_WIDTH);
            Assert.Equal(768, Engine.SCREEN_HEIGHT);
        }

        /// <summary>
        /// Select raises the title; the menu then takes the arrows and select.
        /// </summary>
        private static TitleRoom RaisedTitle()
        {
            Start();
            // False builds the main title menu; the pause test passes true for the variant whose
            // first entry resumes Engine.PausedRoom.
            TitleRoom title = new TitleRoom(false);
            // The title must be the current room, because Back from help is later expected to
            // return to this same instance.
            Engine.Room = title;
            Tap(title, Keys.Z);
            return title;
        }

        [Fact]
        public void CampaignGoesThroughTheIntroToHeadquarters()
        {
            NewCampaign();
            TitleRoom title = RaisedTitle();
            // The first select opens the top entry's submenu and the second picks its first item,
            // which leads into IntroRoom.
            Tap(title, Keys.Z);
            Tap(title, Keys.Z);
            Assert.Equal("IntroRoom", Engine.Room.GetType().Name);
            // Keyboard taps leave the controller flag off.
            Assert.False(Engine.UsingController);

            IRoom intro = Engine.Room;
            // A Z tap alone does not leave the intro, even after five more frames; X skips
            // straight to headquarters.
            Tap(intro, Keys.Z);
            Run(intro, 5);
            Assert.Same(intro, Engine.Room);
            Tap(intro, Keys.X);
            Assert.IsType<HeadQuatersRoom>(Engine.Room);
        }

        [Fact]
        public void IntroTypedToTheEndWaitsForSelect()
        {
            NewCampaign();
            TitleRoom title = RaisedTitle();
            Tap(title, Keys.Z);
            Tap(title, Keys.Z);
            IRoom intro = Engine.Room;
            // Taps Z at most 200 times and stops as soon as the room changes, so the loop ends on
            // leaving the intro rather than running all 200 taps.
            for (int i = 0; i < 200 && Engine.Room == intro; i++)
                Tap(intro, Keys.Z);
            Assert.IsType<HeadQuatersRoom>(Engine.Room);
        }

        [Fact]
        public void OptionsToggleTheirSettings()
        {
            TitleRoom title = RaisedTitle();
            // The starting values are kept so each toggle can be checked against its opposite and
            // restored at the end.
            bool muted = MediaPlayer.IsMuted, stats = Engine.ShowInfoDuringAttack, controller = Engine.UsingController;
            // Two Downs reach the third main entry, and Z opens the options list, whose first item
            // is music.
            Tap(title, Keys.Down);
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);

            Tap(title, Keys.Z);
            Assert.Equal(!muted, MediaPlayer.IsMuted);
            // The label reports whether music plays, the inverse of IsMuted: starting unmuted, the
            // tap mutes and the label reads MUSIC: False.
            Assert.Equal("MUSIC: " + muted, title.MusicMenuString());
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);
            Assert.Equal(!stats, Engine.ShowInfoDuringAttack);
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);
            Assert.Equal(!controller, Engine.UsingController);
            // Two Downs step past one unchecked item to the tutorial entry.
            Tap(title, Keys.Down);
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);
            Assert.True(Tutorial.TutorialsActivated);
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);
            // Difficulty cycles on each select: one tap gives Hardcore and the next gives Normal.
            Assert.Equal("Hardcore", Constants.Settings.GameDifficulty);
            Assert.Equal("DIFFICULTY: Hardcore", title.DifficultyMenuString());
            Tap(title, Keys.Z);
            Assert.Equal("Normal", Constants.Settings.GameDifficulty);

            // Only these three static settings are restored here.
            MediaPlayer.IsMuted = muted;
            Engine.ShowInfoDuringAttack = stats;
            Engine.UsingController = controller;
        }

        [Fact]
        public void HelpOpensFromTheMenuAndBackReturns()
        {
            TitleRoom title = RaisedTitle();
            // Three Downs reach the fourth main entry, which opens the shared Engine.HelpRoom.
            Tap(title, Keys.Down);
            Tap(title, Keys.Down);
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);
            Assert.Same(Engine.HelpRoom, Engine.Room);

            // One Right and two Lefts keep the help room open; only X returns to the title that
            // opened it.
            Tap(Engine.Room, Keys.Right);
            Tap(Engine.Room, Keys.Left);
            Tap(Engine.Room, Keys.Left);
            Assert.Same(Engine.HelpRoom, Engine.Room);
            Tap(Engine.Room, Keys.X);
            Assert.Same(title, Engine.Room);
        }

        [Fact]
        public void VersusMenuStartsTheChosenMapWithoutTutorials()
        {
            TitleRoom title = RaisedTitle();
            // Tutorials are switched on first, so the final assertion shows that starting a versus
            // map turns them off.
            Tutorial.TutorialsActivated = true;
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);
            Tap(title, Keys.Down);
            Tap(title, Keys.Z);
            VersusRoom versus = Assert.IsType<VersusRoom>(Engine.Room);
            // The second item of the versus submenu yields a four-member team.
            Assert.Equal(4, versus.YourTeam.TeamMembers.Count);
            Assert.False(Tutorial.TutorialsActivated);
        }

        [Fact]
        public void PauseMenuResumesOrEndsTheGame()
        {
            NewCampaign();
            HeadQuatersRoom hq = new HeadQuatersRoom();
            // PausedRoom is set first because the pause menu's first entry resumes by making it
            // the current room again.
            Engine.PausedRoom = hq;
            TitleRoom pause = new TitleRoom(true);
            Engine.Room = pause;
            Tap(pause, Keys.Z);
            Assert.Same(hq, Engine.Room);

            // A fresh pause menu is built, since the first one has already handed control back.
            pause = new TitleRoom(true);
            Engine.Room = pause;
            // Three Downs reach END GAME, the fourth pause entry.
            Tap(pause, Keys.Down);
            Tap(pause, Keys.Down);
            Tap(pause, Keys.Down);
            Tap(pause, Keys.Z);
            // END GAME brings back the full main menu, whose first entry plays the campaign.
            Tap(pause, Keys.Z);
            Tap(pause, Keys.Z);
            Assert.Equal("IntroRoom", Engine.Room.GetType().Name);
        }

        [Fact]
        public void ArcadeKeysOpenHelpAndResume()
        {
            Engine engine = Start();
            NewCampaign();
            HeadQuatersRoom hq = new HeadQuatersRoom();
            Engine.Room = hq;
            // Release runs before each Input.Update so the key given next counts as a new press.
            Release();
            Support.Input.Update(new KeyboardState(Keys.I), new GamePadState(), new MouseState());
            engine.UpdateArcade();
            Assert.Same(Engine.HelpRoom, Engine.Room);
            Assert.Same(hq, Engine.PausedRoom);

            Release();
            // Z in help with a parked room resumes that exact room.
            Support.Input.Update(new KeyboardState(Keys.Z), new GamePadState(), new MouseState());
            engine.UpdateArcade();
            Assert.Same(hq, Engine.Room);

            // With no parked room, Z from help goes to a new HeadQuatersRoom instead.
            Engine.PausedRoom = null;
            Engine.Room = Engine.HelpRoom;
            Release();
            Support.Input.Update(new KeyboardState(Keys.Z), new GamePadState(), new MouseState());
            engine.UpdateArcade();
            Assert.IsType<HeadQuatersRoom>(Engine.Room);
            Release();
        }

        [Fact]
        public void TutorialTipsShowOnceAndOnlyWhenEnabled()
        {
            Start();
            // Tutorials are off after Start, so Show returns false and no text box opens.
            Assert.False(Tutorial.Show("Barracks"));
            Assert.False(Engine.TextBoxManager.IsDrawing());

            Tutorial.TutorialsActivated = true;
            // While tutorials are enabled, Show returns true only the first time a given key is
            // shown.
            Assert.True(Tutorial.Show("Barracks"));
            Assert.False(Tutorial.Show("Barracks"));
            Assert.True(Engine.TextBoxManager.IsDrawing());

            Release();
            Support.Input.Update(new KeyboardState(Keys.Z), new GamePadState(), new MouseState());
            // TextBoxManager.Update reports true on the Z press, and once the keys are released
            // nothing is drawing.
            Assert.True(Engine.TextBoxManager.Update());
            Release();
            Assert.False(Engine.TextBoxManager.IsDrawing());
            // Resets the static flag so other tests start with tutorials off.
            Tutorial.TutorialsActivated = false;
        }
    }
}
