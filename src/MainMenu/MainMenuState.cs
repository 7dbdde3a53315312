/*
 * Sets up the main menu: a star skybox, a SunBurn title scene and a press-start layer, seen
 * through a camera whose target slowly orbits each update. After loading, the screen fades in from
 * black, and pressing start adds the menu layer. When the session manager reports a new session,
 * the screen fades out, then a timer clears the GUI, unloads scene objects and lights, and loads
 * the gameplay state behind a loading screen.
 */
namespace TheTraverse.MainMenu
{
	using Indiefreaks.Xna.Core;
	using Indiefreaks.Xna.Rendering;
	using Indiefreaks.Xna.Rendering.Camera;
	using Indiefreaks.Xna.Rendering.Gui;
	using Indiefreaks.Xna.Sessions;
	using Microsoft.Xna.Framework;
	using SynapseGaming.LightingSystem.Core;
	using TheTraverse.Entities;
	using TheTraverse.Gameplay;
	using TheTraverse.LoadingScreen;

	internal class MainMenuState : GameState
	{
		private PressStartLayer startLayer;
		private MainMenuLayer menuLayer;
		private Skybox skybox;
		private TargetCamera3D camera;

		public MainMenuState(Application application)
			: base("Main Menu", application, 1600, 900, DetailPreference.None, DetailPreference.None)
		{
		}

		public override void Initialize()
		{
			this.startLayer = new PressStartLayer(this);
			this.skybox = new Skybox(this, "Stars01");

			this.AddLayer(this.skybox);
			this.AddLayer(new SunBurnLayer(this, "Content", "Scenes/TitleScene"));
			this.AddLayer(this.startLayer);

			this.camera = new TargetCamera3D(this.Application.GraphicsDevice.Viewport.AspectRatio, 1f, 0.1f, 10000f)
			{
				Position = Vector3.Zero,
				TargetPosition = new Vector3(0f, 0f, 1000f),
				SceneEnvironment = this.Application.Content.Load<SceneEnvironment>("Environments/TitleSceneEnv")
			};
			this.SunBurn.GetManager<ICameraManager>(true).Submit(this.camera);

			this.LoadingCompleted += (e, p) =>
			{
				Application.FadeIn(Color.Black, 1f);
			};

			this.SunBurn.GetManager<ISessionManager>(true).SessionCreated += OnSessionCreated;
		}

		public void OnStartPressed()
		{
			this.menuLayer = new MainMenuLayer(this);
			this.AddLayer(this.menuLayer);
			this.menuLayer.StartTrigger();
		}

		private void OnSessionCreated(object sender, System.EventArgs e)
		{
			Application.FadeOut(Color.Black, 1f);

			// The timer's one second equals the fade-out length, so teardown runs after the fade
			// finishes.
			Timer.Create(1f, false, tick =>
			{
				this.SunBurn.GetManager<IGuiManager>(true).Clear();
				this.SunBurn.ObjectManager.Unload();
				this.SunBurn.LightManager.Unload();
				this.Application.LoadGameState(new GameplayState(this.Application), new LoadingState(this.Application));
			});

			// Unsubscribing means only the first created session triggers this transition.
			this.SunBurn.GetManager<ISessionManager>(true).SessionCreated -= OnSessionCreated;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			this.startLayer.Update(gameTime);

			// Turns the target about a tilted unit axis by 0.0314 radians per second, one full
			// circle roughly every 200 seconds.
			this.camera.TargetPosition = Vector3.Transform(this.camera.TargetPosition, Quaternion.CreateFromAxisAngle(new Vector3(0.17365f, 0.98481f, 0f), 0.03141593f * (float)gameTime.ElapsedGameTime.TotalSeconds));
		}
	}
}
