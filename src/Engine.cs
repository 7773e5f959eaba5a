#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using YCOM.Rooms;
using YCOM.Support;
using YCOM.Entities;
using YCOM.HQ;
#endregion

namespace YCOM
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Engine : Microsoft.Xna.Framework.Game
    {
       
        private const int GRID_WIDTH = 48;
        private const int GRID_HEIGHT = 48;

        public static bool ARCADE = false;
        public static GameTime GlobalGameTime;
        public static bool Debug = false;
        //stuff that controls screen size so I don't ever have to use magic numbers
        public static int SCREEN_WIDTH = 1024;
        public static int SCREEN_HEIGHT = 768;
        /// <summary>
        /// Resolution is built once from the starting values and is only rebuilt by the Fullscreen
        /// setter. Any other change to SCREEN_WIDTH or SCREEN_HEIGHT leaves it out of date.
        /// </summary>
        public static Vector2 Resolution = new Vector2(SCREEN_WIDTH, SCREEN_HEIGHT);


        //the text box manager that draws everything like a dumb
        public static TextBoxManager TextBoxManager = new TextBoxManager();


        public static Engine engineInstance;
        public static GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public static bool ShowInfoDuringAttack = false;
        public static bool UsingController = false;

        //SO MANY STATES
        public static IRoom Room;
        /// <summary>
        /// HelpRoom is created once and reused. BadProgrammingExtraRoom holds the room that help
        /// returns to, and PausedRoom holds the room that the pause title screen returns to.
        /// </summary>
        public static IRoom HelpRoom;        
        public static IRoom PausedRoom;        
        public static IRoom BadProgrammingExtraRoom;        
        //USING A COMBINATION OF CLEVER CODING AND POINTER MAGIC TO PAUSE, HELP, AND ESCAPE 
        //THE HELP AND PAUSE ROOMS

        private static bool _fullscreen = false;
        public static bool Fullscreen
        {
            get
            {
                return _fullscreen;
            }
            set
            {
                _fullscreen = value;
                if (value)
                {
                    // Fullscreen takes the desktop's current display mode, so the back buffer
                    // matches the monitor instead of the fixed 1024x768.
                    SCREEN_WIDTH = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
                    SCREEN_HEIGHT = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
                }
                else
                {
                    SCREEN_WIDTH = 1024;
                    SCREEN_HEIGHT = 768;
                }
                Resolution = new Vector2(SCREEN_WIDTH, SCREEN_HEIGHT);

                
                // The back buffer settings only take effect once ApplyChanges is called. graphics
                // must already exist, so this setter must not run before the constructor has
                // created it.
                graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
                graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
                graphics.IsFullScreen = value;
                graphics.ApplyChanges();
            }
        }
        public Engine()
        {
            graphics = new GraphicsDeviceManager(this);

            Window.Title = "YCOM";
            // Fullscreen is set after graphics is created because its setter uses graphics.
            if (ARCADE)
            {
                graphics.IsFullScreen = true;
                Fullscreen = true;
            }
            graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
            graphics.ApplyChanges();
            Content.RootDirectory = "Content";
            
            engineInstance = this;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            this.IsMouseVisible = false;
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Textures and sounds load before any room is built, because rooms may use them right
            // away.
            TextureBin.LoadTextures(Content);
            
            SoundBin.Load(Content);
            GameStats.Instance.InitalizeNewGame();
            Tutorial.SetUpTutorials();

            HelpRoom = new HelpRoom();

            // The argument false marks a fresh start, not a pause; pausing passes true.
            Room = new TitleRoom(false);
            if (ARCADE)
                InputWrapper.SetArcadeControls();
        }

     

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }


        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            GlobalGameTime = gameTime;


            SoundBin.Update();
            Input.Update();

            //universal controls
            if (Input.IsKeyTapped(Keys.F12))
                this.Exit();

            //DEBUG
            if (Input.IsKeyTapped(Keys.F11))
            {
                Debug = !Debug;
            }
            //DEBUG
            if (Input.IsKeyTapped(Keys.F10))
            {
                MediaPlayer.IsMuted = !MediaPlayer.IsMuted;
            }

            // The arcade handling runs before the pause and help keys, so a room switch made there
            // is seen by them in the same frame.
            if (ARCADE)
            {
                UpdateArcade();
            }

            //pause button
            if (Input.IsKeyTapped(Keys.F1) ||
                Input.IsGamePadButtonTapped(Buttons.Start))
            {
                // The title screen ignores pause. Pausing from help goes back to the room help was
                // opened from, without showing the pause screen.
                if (Room is TitleRoom)
                {
                }
                else if(Room is HelpRoom)
                {
                    Room = BadProgrammingExtraRoom;
                }
                else
                {
                    PausedRoom = Room;
                    Room = new TitleRoom(true);
                }
            }

            //help button
            if (Input.IsKeyTapped(Keys.F2) || 
                Input.IsGamePadButtonTapped(Buttons.Back))
            {
                if (Room is HelpRoom)
                {
                    Room = BadProgrammingExtraRoom;
                }
                else
                {
                    // The current room is remembered so that pressing help again returns to it.
                    // Opening help from the pause screen therefore returns to the pause screen.
                    BadProgrammingExtraRoom = Room;
                    Room = HelpRoom;                
                }
            }

            //LAST LINE RESTRICTS input so while text boxes are depicted, no one else can do 
            //anything.
            if (!TextBoxManager.Update())
            {
                Room.Update();               
            }

            //DEBUG: opens the map editor on a generated map, after the room's update so that the
            //editor's own F9 does not see the same tap
            if (Debug && Input.IsKeyTapped(Keys.F9) && !(Room is EditBattleRoom))
            {
                Room = new EditBattleRoom(0, 0, new Mission());
            }
            

            base.Update(gameTime);
        }
        /// <summary>
        /// You can only play the game by quitting. quit! quit now! do it!
        /// Except for the pause button in the arcade edition
        /// </summary>
        public void UpdateArcade()
        {

            if (Input.IsKeyTapped(Keys.I))
            {

                if (Room is HelpRoom)
                {
                    this.Exit();
                }
                else
                {
                    // Remembered for the help and pause keys too, which leave help to this room.
                    PausedRoom = BadProgrammingExtraRoom = Room;
                    Room = Engine.HelpRoom;
                }
            }

            if( Room is HelpRoom)
            {
                if (Input.IsKeyTapped(Keys.Z))
                {
                    Room = PausedRoom;
                    // PausedRoom is null if the game was never paused, so Z falls back to a new
                    // headquarters room.
                    if (Room == null)
                        Room = new YCOM.HQ.HeadQuatersRoom();
                }
            }
        }
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // The room draws first and sets up its own sprite batch. Text boxes are drawn
            // afterwards in a separate batch so they appear on top.
            Room.Draw(spriteBatch);
            if (TextBoxManager.IsDrawing())
            {
                // Point sampling keeps scaled pixel art sharp instead of blurring it.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                               SamplerState.PointClamp,
                               DepthStencilState.Default,
                               RasterizerState.CullCounterClockwise);
                //draw the necessary text boxes on the screen
                TextBoxManager.Draw(spriteBatch);
                spriteBatch.End();
            }


            base.Draw(gameTime);
        }
    }
}
