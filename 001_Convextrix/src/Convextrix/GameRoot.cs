using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using GarsaNor;

namespace Convextrix
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameRoot : Game
    {
        #region Declarations
        /// <summary>
        /// Centre of the 1024x768 back buffer set in the constructor: (512, 384).
        /// </summary>
        public static Vector2 ScreenCenter = new Vector2(1024 / 2, 768 / 2);
        public static List<PopUpMessage> PopUpList = new List<PopUpMessage>();
        public static bool canSaveLoad = true;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        GamerServicesComponent gsc;


        #region Textures
        /// <summary>
        /// The texture used as a board element. If there are 7 elements in this array, then
        /// 7 textures should be loaded in LoadContent. 
        /// </summary>
        Texture2D[] boardTex = new Texture2D[7];

        /// <summary>
        /// Connector textures for the left, right, top and bottom directions.
        /// </summary>
        Texture2D[] connectorTex = new Texture2D[4];

        /// <summary>
        /// Thumbnail textures shown in the level select.
        /// </summary>
        public Texture2D[] levelThumbTexture = new Texture2D[10];
        
        /// <summary>
        /// Safeframe texture with appropriate transparency to mask images that should be 
        /// removed from drawing off the visible region of the screen.
        /// </summary>
        Texture2D safeFrame;

        /// <summary>
        /// Background object that houses all the rotating shapes and gradient colors.
        /// </summary>
        private ConvexBG background;

        /// <summary>
        /// Sprite sheet for the connector
        /// </summary>
        public static Rectangle[][] connectorRect = {
                   new Rectangle[] {new Rectangle(0,0,50,50),  new Rectangle(0,50,50,50), //left
                            new Rectangle(0,100,50,50), new Rectangle(0,150,50,50), //left
                            new Rectangle(0,200,50,50), new Rectangle(0,250,50,50),//left
                            new Rectangle(0,300,50,50), new Rectangle(0,350,50,50),//left
                            new Rectangle(0,400,50,50)},//left
        
        
                    new Rectangle[]
                    {new Rectangle(0,0,50,50),  new Rectangle(50,0,50,50),//right
                             new Rectangle(100,0,50,50), new Rectangle(150,0,50,50),//right
                             new Rectangle(200,0,50,50), new Rectangle(250,0,50,50),//right
                            new Rectangle(300,0,50,50), new Rectangle(350,0,50,50),//right
                            new Rectangle(400,0,50,50)} //RIGHT
        };

        /// <summary>
        /// Rounded rectangle corner texture used for interface.
        /// </summary>
        Texture2D interfaceCorner;
        /// <summary>
        /// Straight line texture used for interface.
        /// </summary>
        Texture2D interfaceLine;
        /// <summary>
        /// Temporary: Progress bar texture (frame).
        /// </summary>
        Texture2D progessBar;
        /// <summary>
        /// Temporary: Progresss bar texture (inner part).
        /// </summary>
        Texture2D progressFill;
        /// <summary>
        /// Convextrix title logo texture.
        /// </summary>
        public METexture2D ConvextrixTitle;
        /// <summary>
        /// Convextrix results texture.
        /// </summary>
        public METexture2D ConvextrixResults;

        /// <summary>
        /// Pixel texture used for BG color
        /// </summary>
        Texture2D pixelTexture;

        /// <summary>
        /// Texture that contains the menu backgrounds
        /// </summary>
        public Texture2D MenuTexture;
        #endregion

        #region Fonts
        /// <summary>
        /// Font used for debugging purposes only.
        /// </summary>
        SpriteFont debugFont;
        /// <summary>
        /// Bitmap font used for scoring the game.
        /// </summary>
        public static SpriteFont convexFont;
        SpriteFont largeFont;
        SpriteFont scoreFont;

        /// <summary>
        /// A list of colors that can be used to tell an enum block what color it should be,
        /// based off of the block's ID.
        /// </summary>
        public static Color[] BlockColor = 
         {new Color(105, 105, 105),  new Color(234, 236, 21), new Color(  0,  88,252),
         new Color(236,  21,  21),  new Color(255, 125,  6),  new Color( 41, 104, 13)};

        
        /// <summary>
        /// An array of effects that can be set to standardize the 3d aspects of the game
        /// </summary>
        Effect[] effectArray;

        /// <summary>
        /// The custom component the holds all of the game specific updates, etc...
        /// </summary>
        ConvexGame convexGame;
        public ConvexMenu convexMenu;

        public MESaveLoad oldSaveLoad;
        public MESaveLoad saveLoad;

        public static Texture2D convexInstructions;
        public static Texture2D convexCredits;
        public static Texture2D convexDemo;
        public static char CharZero = '0';
        #endregion

        public static Color BackgroundColor = new Color(16, 16, 16);
        /// <summary>
        /// Static fields initialise in the order written, so BackgroundColor must stay above this
        /// line. Moved below it, this would convert the default color instead.
        /// </summary>
        public static Vector3 BackgroundColorVec = BackgroundColor.ToVector3();
        public static MERandom Random = new MERandom();
        /// <summary>
        /// Inset of 3% on each side of the 1024x768 screen, floored. For example, 0.03*1024 = 30.72
        /// gives 30, 0.03*768 = 23.04 gives 23, 0.94*1024 = 962.56 gives 962 and 0.94*768 = 721.92
        /// gives 721.
        /// </summary>
        public static Rectangle ScreenRect = new Rectangle((int)Math.Floor(30.72f),
                                         (int)Math.Floor(23.04),
                                         (int)Math.Floor(962.56f),
                                         (int)Math.Floor(721.92f));

        public Texture2D[] ConnectorTex
        {
            get { return connectorTex; }
        }

        /// <summary>
        /// Pixel texture accessor.
        /// </summary>
        public Texture2D PixelTexure
        {
            get { return pixelTexture; }
        }

        /// <summary>
        /// Debug font accessor.
        /// </summary>
        public SpriteFont DebugFont
        {
            get { return debugFont; }
        }

        /// <summary>
        /// Large font accessor
        /// </summary>
        public SpriteFont LargeFont
        {
            get { return largeFont; }
        }

        /// <summary>
        /// Score font accessor
        /// </summary>
        public SpriteFont ScoreFont
        {
            get { return scoreFont; }
        }

        
        /// <summary>
        /// Progress bar accessor
        /// </summary>
        public Texture2D ProgressBar
        {
            get { return progessBar; }
        }

        /// <summary>
        /// Progress bar fill accessor
        /// </summary>
        public Texture2D ProgessFill
        {
            get { return progressFill; }
        }

        #region 3D
        /// <summary>
        /// An array of models that can be used as multiple difficulties in the background.
        /// </summary>
        Model[] bgModels;
        public Matrix cameraProjectMatrix;
        public Matrix cameraViewMatrix;
        public static bool PLAYER_ASSIGNED = false;
        public static PlayerIndex CURRENT_PLAYER_INDEX;
        #endregion

        #region Camera
        public Vector3 cameraPosition = new Vector3(0, 0, 100);
        public Vector3 cameraLookAt = new Vector3(0, 0, 0);
        #endregion
        #endregion

        #region Audio
        Dictionary<string, Song> song_dict = new Dictionary<string, Song>();
        string loadingSong = "";

        public static Song CURRENT_SONG;

        public static SoundEffect SFX_DROP;
        public static SoundEffect SFX_EXPLOSION;
        public static SoundEffect SFX_ROTATE;
        public static SoundEffect SFX_SWAP;
        public static SoundEffect SFX_ROTATE_DENY;
        public static SoundEffect SFX_LEVEL_SELECT;
        public static SoundEffect SFX_PAUSE;
        public static SoundEffect SFX_RESUME;
        public static SoundEffect SFX_LOSE;
        public static SoundEffect SFX_LEVEL_UP;
        public static SoundEffect SFX_LEVEL_SWAP;
        public static SoundEffect SFX_MOVE;


        #endregion

        #region Particle Textures
        public static Texture2D PARTICLE;
        #endregion





        /// <summary>
        /// Requests a fixed 1024x768 back buffer, which ScreenCenter and ScreenRect assume.
        /// </summary>
        public GameRoot()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            //STANDARD SCREEN/////////////
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            graphics.ApplyChanges();
            
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Added before base.Initialize so the component is initialised along with the others.
            // saveLoad also exists before the first Update.
            gsc = new GamerServicesComponent(this);
            Components.Add(gsc);

            saveLoad = new MESaveLoad(this);
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(this.GraphicsDevice);
            // Registered as a service so components such as PopUpMessage can fetch this same batch
            // in Draw. It must happen before any component draws.
            Services.AddService(typeof(SpriteBatch), spriteBatch);

            #region TextureLoading

            #region Container
            // Slot 0 is the grid, slot 1 the blocker and slots 2 to 6 the five shapes.
            // GetPieceTexture clamps to this 0..6 range.
            boardTex[0] = Content.Load<Texture2D>("WhiteGrid");
            #endregion

            #region Block
            boardTex[1] = Content.Load<Texture2D>(@"NewSymbols\BLOCKER");

            boardTex[2] = Content.Load<Texture2D>(@"NewSymbols\Square");
            boardTex[3] = Content.Load<Texture2D>(@"NewSymbols\Diamond");
            boardTex[4] = Content.Load<Texture2D>(@"NewSymbols\HourGlass");
            boardTex[5] = Content.Load<Texture2D>(@"NewSymbols\Hexagon");
            boardTex[6] = Content.Load<Texture2D>(@"NewSymbols\Circle");

            #endregion

            #region Connectors
            connectorTex[0] = Content.Load<Texture2D>(@"NewSymbols\ConnectorFlicker_LEFT");
            connectorTex[1] = Content.Load<Texture2D>(@"NewSymbols\ConnectorFlicker_RIGHT");
            connectorTex[2] = Content.Load<Texture2D>(@"NewSymbols\ConnectorFlicker_TOP");
            connectorTex[3] = Content.Load<Texture2D>(@"NewSymbols\ConnectorFlicker_BOTTOM");
            #endregion

            #region HUD
            //Load temp textures here
            progessBar = Content.Load<Texture2D>("ProgressBar");
            progressFill = Content.Load<Texture2D>("ProgressFill");
            interfaceCorner = Content.Load<Texture2D>("InterfaceCorner");
            interfaceLine = Content.Load<Texture2D>("InterfaceLine");

            ConvextrixTitle = new METexture2D(Content.Load<Texture2D>("Title"));
            ConvextrixResults = new METexture2D(Content.Load<Texture2D>("Results"));
            #endregion

            #region Fonts
            //Load fonts here
            debugFont = Content.Load<SpriteFont>(@"Fonts\debugFont");
            largeFont = Content.Load<SpriteFont>(@"Fonts\LargeFont");
            scoreFont = Content.Load<SpriteFont>(@"Fonts\scoreFont");
            convexFont = Content.Load<SpriteFont>(@"Fonts\BitMapTest");
            #endregion

            #region Misc
            pixelTexture = Content.Load<Texture2D>("pixel");
            MenuTexture = Content.Load<Texture2D>("MenuBackgrounds");

            PARTICLE = Content.Load<Texture2D>("particle");
            #endregion

            #region Level Select Textures
            // Loads Level0Thumb through Level9Thumb, one per slot of levelThumbTexture.
            for (int i = 0; i < levelThumbTexture.Length; i++)
                levelThumbTexture[i] = Content.Load<Texture2D>(@"LevelThumbs\Level" + i.ToString() + "Thumb");
            #endregion

            #region Instructions
            convexInstructions = Content.Load<Texture2D>("Instructions");
            convexCredits = Content.Load<Texture2D>("CreditsPage");
            convexDemo = Content.Load<Texture2D>("TrialPage");
            #endregion

            #endregion

            #region 3D
            /////////////Background Models///////////////
            bgModels = new Model[] { 
                Content.Load<Model>(@"Shapes\boxShape"),
                Content.Load<Model>(@"Shapes\diamondShape"),
                Content.Load<Model>(@"Shapes\hourglassShape"),
                Content.Load<Model>(@"Shapes\hexagonShape"),
                Content.Load<Model>(@"Shapes\circleShape")
            };

            // Built only after bgModels is filled, since the background receives the array.
            background = new ConvexBG(this, bgModels);
            effectArray = new Effect[] { new BasicEffect(GraphicsDevice) };
            #endregion

            #region Audio

            // The first request only loads the song and marks it pending; Update starts it on the
            // next frame. IsRepeating then makes every song loop.
            ChangeSong("MainMenu");
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = true;
            SFX_DROP = Content.Load<SoundEffect>(@"SFX\BlockDrop");
            SFX_EXPLOSION = Content.Load<SoundEffect>(@"SFX\BlockExplosion");
            SFX_ROTATE = Content.Load<SoundEffect>(@"SFX\Rotate");
            SFX_SWAP = Content.Load<SoundEffect>(@"SFX\Swap");
            SFX_ROTATE_DENY = Content.Load<SoundEffect>(@"SFX\RotateDeny");
            SFX_LEVEL_SELECT = Content.Load<SoundEffect>(@"SFX\LevelSelect");
            SFX_RESUME = Content.Load<SoundEffect>(@"SFX\Resume");
            SFX_LOSE = Content.Load<SoundEffect>(@"SFX\LoseExplosion");
            SFX_LEVEL_UP = Content.Load<SoundEffect>(@"SFX\LevelUp");
            SFX_LEVEL_SWAP = Content.Load<SoundEffect>(@"SFX\SwapLevelChoice");
            // Pause shares the level select sound; no separate asset is loaded.
            SFX_PAUSE = SFX_LEVEL_SELECT;
            SFX_MOVE = Content.Load<SoundEffect>(@"SFX\MoveBlock");
            #endregion

            // Created last, so every texture, font and sound above is already loaded when the menu
            // is constructed.
            convexMenu = new ConvexMenu(this, PlayerIndex.One);
            Components.Add(convexMenu);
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
          

            #region Audio
            // Starts a song that ChangeSong loaded for the first time, then clears the pending
            // name so it is started once. ChangeSong always adds the key before setting the name,
            // so the lookup finds it.
            if (loadingSong != "" && song_dict[loadingSong] != null) 
            {
                MediaPlayer.Play(song_dict[loadingSong]);
                loadingSong = "";
            }
            #endregion

            // The background animates every frame, whether the menu or a game is active.
            background.Update(gameTime);

            if (saveLoad != null)
                saveLoad.Update(gameTime);

            base.Update(gameTime);
            
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(BackgroundColor);
            // Depth testing is set each frame before the 3D background draws, so models occlude
            // each other correctly.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // Drawn before base.Draw so the menu and game components appear on top of the
            // background.
            background.Draw(gameTime);

            base.Draw(gameTime);

        }

        /// <summary>
        /// Out of range indexes clamp to the ends. For example, -1 gives the grid texture and 9
        /// gives the Circle texture.
        /// </summary>
        public Texture2D GetPieceTexture(int index)
        {
            int ind = index;
            if (index < 0)
                ind = 0;
            if (index > 6)
                ind = 6;
            return boardTex[ind];
        }

        #region Effects
        /// <summary>
        /// Index is clamped to the array. With the single BasicEffect loaded, every index returns
        /// it.
        /// </summary>
        public Effect GetEffect(int index)
        {
            return effectArray[MathHelper.Clamp(index, 0, effectArray.Length - 1)];
        }
        #endregion

        

        public void drawFrame(Vector2 upperCorner, float width, float height)
        {
            spriteBatch.Draw(interfaceCorner, upperCorner, Color.White);

            spriteBatch.Draw(interfaceLine,
                             upperCorner + new Vector2(interfaceCorner.Width, 0),
                             null,
                             Color.White,
                             0,
                             Vector2.Zero,
                             new Vector2(((width - (interfaceCorner.Width * 2)) / interfaceLine.Width), 1),
                             SpriteEffects.None,
                             0.05f);

            spriteBatch.Draw(interfaceCorner, upperCorner + new Vector2(width - (interfaceCorner.Width), 0),
                             null,
                             Color.White,
                             0,
                             Vector2.Zero,
                             1,
                             SpriteEffects.FlipHorizontally,
                             0.05f);
        }


        #region Level Select
        /// <summary>
        /// The menu is removed but kept, so ReturnToMainMenu can add the same instance back. level
        /// indexes both BoardLayouts.layout and the music name; level 3 plays "Song3".
        /// </summary>
        public void StartGame(int level)
        {
            Components.Remove(convexMenu);
            convexGame = new ConvexGame(this, BoardLayouts.layout[level]);
            Components.Add(convexGame);

            ChangeSong("Song" + level.ToString());
        }
        #endregion

        public void ReturnToMainMenu()
        {
            Components.Add(convexMenu);
            ChangeSong("MainMenu");
            convexMenu.TestPopUp();

            // Saving is allowed only while the gamer at CURRENT_PLAYER_INDEX is still signed in.
            canSaveLoad = false;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == CURRENT_PLAYER_INDEX)
                    canSaveLoad = true;
            }

            if (canSaveLoad)
                saveLoad.StartSave("ConvexData","Convex.sav", convexMenu.gameData, typeof(ConvexGameData), CURRENT_PLAYER_INDEX);
        }

        /// <summary>
        /// Stops the current song first. A name not yet cached is loaded and played on the next
        /// Update; a cached one plays at once.
        /// </summary>
        public void ChangeSong(string songName)
        {
            MediaPlayer.Stop();
            if (!song_dict.Keys.Contains(songName))
            {
                song_dict.Add(songName, Content.Load<Song>(@"Music\" + songName));
                loadingSong = songName;
            }
            else
            {
                MediaPlayer.Play(song_dict[songName]);
            }
        }


        #region Box and Model Function
        /// <summary>
        /// index selects the model and BlockColor[index + 1], skipping the grey first entry. Index
        /// 0 draws the box with BlockColor[1]; only indexes 0 to 4 have a model. Each effect must
        /// be a BasicEffect, or the cast throws.
        /// </summary>
        public void DrawModel(int index, Vector3 modelPosition)
        {
            foreach (ModelMesh mesh in bgModels[index].Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect be = (BasicEffect)effect;
                    be.EnableDefaultLighting();

                    be.PreferPerPixelLighting = true;

                    be.DiffuseColor = BlockColor[index + 1].ToVector3();


                    // The shared model is drawn at many positions, so World, View and Projection
                    // are reset on every call.
                    be.World = Matrix.CreateTranslation(modelPosition);

                    be.Projection = cameraProjectMatrix;
                    be.View = cameraViewMatrix;
                }
                mesh.Draw();
            }
        }
        #endregion
    }
}
