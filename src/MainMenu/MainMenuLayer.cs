/*
 * Hosts the main menu screen and slides its buttons into place. The constructor registers, loads
 * and focuses the menu screen. StartTrigger moves the play, settings and exit buttons in turn to
 * the left edge of the title-safe area with quadratic easing.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;

namespace TheTraverse.MainMenu
{
    class MainMenuLayer : Indiefreaks.Xna.Rendering.Layer
    {
        private MenuRootScreen menuScreen;
        /// <summary>
        /// Content is loaded after the screen is added to the GUI manager, and then the screen
        /// takes focus.
        /// </summary>
        public MainMenuLayer(GameState state) : base(state)
        {
            menuScreen = new MenuRootScreen();
            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(menuScreen);

            menuScreen.LoadContent(GameState.Content, Application.ContentManager);
            menuScreen.SetFocus();
        }

        public void StartTrigger()
        {

            // The button is looked up by name on every step, and each interpolated value is
            // truncated to an int before being written to X.
            Interpolator.Create(menuScreen.GetButton("play").X, Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Left, 2, InterpolatorScales.Quadratic,
                step => menuScreen.GetButton("play").X = (int)step.Value,
                completed => { }
            );

            // The settings and exit slides start 0.5 and 1.0 later, so the three buttons arrive
            // staggered.
            Timer.Create(0.5f, false, tick =>
            {
                Interpolator.Create(menuScreen.GetButton("settings").X, Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Left, 2, InterpolatorScales.Quadratic,
                    step => menuScreen.GetButton("settings").X = (int)step.Value,
                    completed => { }
                );
            });

            Timer.Create(1.0f, false, tick =>
            {
                Interpolator.Create(menuScreen.GetButton("exit").X, Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Left, 2, InterpolatorScales.Quadratic,
                    step => menuScreen.GetButton("exit").X = (int)step.Value,
                    completed => { }
                );
            });

        }
    }
}
