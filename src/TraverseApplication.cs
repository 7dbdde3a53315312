/*
 * Configures and starts the application. The constructor requests a 1600 by 900 multisampled back
 * buffer. InitializeSunBurn registers the editor, local session, GUI, physics, physics rendering
 * and HDR post-processing managers at the lowest detail and creates the SunBurn renderer.
 * Initialize enables keyboard and mouse for player one before loading the intro state.
 */
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework.Input;
using Indiefreaks.Xna.Sessions.Local;
using Indiefreaks.Xna.Physics;
using Indiefreaks.Xna.Sessions;

using TheTraverse.Intro;

namespace TheTraverse
{
    public class TraverseApplication : Application
    {
        /// <summary>
        /// Set in InitializeSunBurn so other code can reach the physics manager through this static
        /// field.
        /// </summary>
        public static BEPUPhysicsManager Physics;

        public TraverseApplication() : base("The Traverse", "Content")
        {
	        Graphics.PreferredBackBufferWidth = 1600;
	        Graphics.PreferredBackBufferHeight = 900;
	        Graphics.PreferMultiSampling = true;
        }

        protected override void InitializeSunBurn()
        {
	        SunBurn.AddManager(new SynapseGaming.LightingSystem.Editor.SunBurnEditor(SunBurn));

	        SunBurn.AddManager(new LocalSessionManager(SunBurn));
	        SunBurn.AddManager(new Indiefreaks.Xna.Rendering.Gui.GuiManager(SunBurn));
            // Kept in the static field and then registered, so the same instance serves both.
            Physics = new BEPUPhysicsManager(SunBurn);
            SunBurn.AddManager(Physics);
	        SunBurn.AddManager(new BEPUPhysicsRenderer(SunBurn));
	        SunBurn.AddManager(new SynapseGaming.LightingSystem.Rendering.PostProcessManager(SunBurn));
	        SunBurn.PostProcessManager.AddPostProcessor(new SynapseGaming.LightingSystem.Rendering.HighDynamicRangePostProcessor());

	        SunBurnSystemPreferences.PostProcessingDetail = SynapseGaming.LightingSystem.Core.DetailPreference.Lowest;
	        SunBurnSystemPreferences.EffectDetail = SynapseGaming.LightingSystem.Core.DetailPreference.Lowest;
	        SunBurnSystemPreferences.LightingDetail = SynapseGaming.LightingSystem.Core.DetailPreference.Lowest;
	        SunBurnSystemPreferences.ShadowDetail = SynapseGaming.LightingSystem.Core.DetailPreference.Lowest;
	
	        this.CreateRenderer(Indiefreaks.Xna.Rendering.Renderers.SunBurn);
        }

        protected override void Initialize()
        {
            base.Initialize();
            var input = Input.GetPlayerInput(Microsoft.Xna.Framework.PlayerIndex.One);
            input.UseKeyboardMouseInput = true;
            IsMouseVisible = true;

            // Loaded last, after input is set up, so the intro state starts with keyboard and
            // mouse enabled.
            LoadGameState(new IntroGameState(this));
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }
    }
}
