/*
 * Runs the introduction state. Initialize adds a SunBurn splash screen layer, and once the splash
 * reports its display complete, each update hides it and loads the main menu state.
 */
namespace TheTraverse.Intro
{
	using Indiefreaks.Xna.Core;
	using Indiefreaks.Xna.Rendering;
	using Microsoft.Xna.Framework;
	using SynapseGaming.LightingSystem.Core;
	using SynapseGaming.LightingSystem.Rendering;
	using TheTraverse.MainMenu;

	internal class IntroGameState : GameState
	{
		private SunBurnSplashScreen SunburnSplash;

		/// <summary>
		/// Names the state and passes a 1600 by 900 size with no detail preferences.
		/// </summary>
		public IntroGameState(Application application)
			: base("Introduction", application, 1600, 900, DetailPreference.None, DetailPreference.None)
		{
		}

		public override void Initialize()
		{
			this.SunburnSplash = new SunBurnSplashScreen(this, true);
			this.AddLayer(this.SunburnSplash);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (SplashScreen.DisplayComplete)
			{
				this.SunburnSplash.IsVisible = false;
				this.Application.LoadGameState(new MainMenuState(this.Application));
			}
		}
	}
}
