/*
 * Runs in-flight play. Load builds the skybox, scene and HUD layers, a player ship from one of
 * three presets, and a spring-driven chase camera. Each update reads player one's input to steer
 * that ship: keys pick the preset, adjust throttle and set the rudder, and then the HUD is
 * refreshed from the ship. Load must run before Update, since Update uses the ship, input and HUD
 * it creates.
 */
using System.Text;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Physics;
using Indiefreaks.Xna.Physics.Entities;
using Indiefreaks.Xna.Sessions;
using Indiefreaks.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.CollisionShapes;

using TheTraverse.GameComponents;
using TheTraverse.Entities;

namespace TheTraverse.Gameplay
{
    class GameplayState : GameState
    {
        /// <summary>
        /// Static physics entity with a radius-1 sphere shape, created in Load.
        /// </summary>
        public static Entity Origin;

        private StarshipData[] playerShipData;
        private Starship playerShip;

        private Skybox skybox;

        private HUDLayer HUDLayer;

        private ChaseFreeCamera3D playerCamera;

        private PlayerInput input;

        /// <summary>
        /// Passes a 1600 by 900 size and the lowest detail preferences to the base state.
        /// </summary>
        public GameplayState(Application app)
            : base("Gameplay", app, 1600, 900, SynapseGaming.LightingSystem.Core.DetailPreference.Lowest, SynapseGaming.LightingSystem.Core.DetailPreference.Lowest)
        {}

        public override void Initialize()
        {}

        public override void Load()
        {
            base.Load();

            skybox = new Skybox(this, "Stars01");

            HUDLayer = new HUDLayer(this);

            AddLayer(skybox);
            AddLayer(new SunBurnLayer(this, "Content", "Scenes/TitleScene"));
            AddLayer(HUDLayer);
            
            Origin = new Entity(new SphereShape(1f));

            // The presets trade agility against power: the fighter turns up to 45 degrees with 600
            // thrust, the interceptor 30 degrees with 800, and the cruiser 22.5 degrees with 400
            // at three times the fighter's mass; all share one model.
            playerShipData = new StarshipData[3];
            playerShipData[0] = new StarshipData();
            playerShipData[0].name = new StringBuilder("Avatar-class Fighter");
            playerShipData[0].renderModel = Application.ContentManager.Load<Model>("Meshes/Starships/testship");
            playerShipData[0].MaxYaw = MathHelper.ToRadians(45f);
            playerShipData[0].MaxThrust = 600f;
            playerShipData[0].Mass = 800f;
            playerShipData[0].BaseDrag = 20f;

            playerShipData[1] = new StarshipData();
            playerShipData[1].name = new StringBuilder("Shrike-class Interceptor");
            playerShipData[1].renderModel = Application.ContentManager.Load<Model>("Meshes/Starships/testship");
            playerShipData[1].MaxYaw = MathHelper.ToRadians(30f);
            playerShipData[1].MaxThrust = 800f;
            playerShipData[1].Mass = 1200f;
            playerShipData[1].BaseDrag = 10f;

            playerShipData[2] = new StarshipData();
            playerShipData[2].name = new StringBuilder("Astraea-class Cruiser");
            playerShipData[2].renderModel = Application.ContentManager.Load<Model>("Meshes/Starships/testship");
            playerShipData[2].MaxYaw = MathHelper.ToRadians(22.5f);
            playerShipData[2].MaxThrust = 400f;
            playerShipData[2].Mass = 2400f;
            playerShipData[2].BaseDrag = 20f;
            
            // The ship starts on the first preset and is submitted to the scene's object manager.
            playerShip = new Starship(playerShipData[0]);
            SunBurn.ObjectManager.Submit(playerShip);
            
            playerCamera = new ChaseFreeCamera3D(Application.GraphicsDevice.Viewport.AspectRatio, 1f, 0.01f, 10000f);
            playerCamera.TargetEntity = playerShip;
            // The desired position sits 5 units up and 15 back, and the target point lies 100
            // units along negative Z.
            playerCamera.DesiredPositionOffset = new Vector3(0f, 5f, 15f);
            playerCamera.TargetPositionOffset = new Vector3(0f, 0f, -100f);
            // Mass, stiffness and damping set the spring that pulls the camera toward its desired
            // position.
            playerCamera.Mass = 100f;
            playerCamera.Stiffness = 2400f;
            playerCamera.Damping = 1000f;
            playerCamera.SceneEnvironment = Application.Content.Load<SynapseGaming.LightingSystem.Core.SceneEnvironment>("Environments/TitleSceneEnv");
            // Called once every offset and spring value is in place.
            playerCamera.Reset();
            
            SunBurn.GetManager<ICameraManager>(true).Submit(playerCamera);
            
            input = SessionManager.CurrentSession.PlayerOne.Input;
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Back on a gamepad or Escape ends the application.
            if (input.Buttons.Back.IsPressed || input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.Escape))
                Application.Exit();

            // Tested with IsKeyDown, so a held key reapplies the preset every frame.
            if (input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.D1))
                playerShip.ChangeBaseData(playerShipData[0]);

            if (input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.D2))
                playerShip.ChangeBaseData(playerShipData[1]);

            if (input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.D3))
                playerShip.ChangeBaseData(playerShipData[2]);

            // Throttle moves by 0.1 per update while a key is held, so its rate depends on the
            // update rate; W wins if both keys are down.
            if (input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.W))
                playerShip.Throttle += 0.1f;
            else if (input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.S))
                playerShip.Throttle -= 0.1f;

            // A wins over D; the last branch is reached only when neither key is down, so its test
            // always holds there and the rudder re-centres.
            if (input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.A))
                playerShip.Rudder = 1f;
            else if (input.KeyboardMouseState.KeyboardState.IsKeyDown(Keys.D))
                playerShip.Rudder = -1f;
            else if (input.KeyboardMouseState.KeyboardState.IsKeyUp(Keys.A) && input.KeyboardMouseState.KeyboardState.IsKeyUp(Keys.D))
                playerShip.Rudder = 0f;

            // Runs after input handling, so the HUD shows this update's values.
            HUDLayer.Update(playerShip);
        }
    }
}
