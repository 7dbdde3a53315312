/*
 * Shows the title and a pulsing "-Press Start-" prompt, then waits for a player to log in. The
 * labels are preloaded with the state; once loading completes, they are centred from their
 * measured sizes, the screen is shown and player identification begins. A login ends
 * identification, slides the title up, fades the prompt out and tells the menu state that start
 * was pressed. Update drives the prompt's colour and must be called each frame for the pulse and
 * the fade to run.
 */
using System;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Indiefreaks.Xna.Sessions;
using Indiefreaks.Xna.Physics;
using BEPUphysics;

using TheTraverse.Gameplay;

namespace TheTraverse.MainMenu
{
    class PressStartLayer : Indiefreaks.Xna.Rendering.Layer
    {
        public PressStartLayer(GameState state) : base(state)
        {
            startScreen = new Screen(true, false, null);
            startScreen.IsVisible = true;

            titleLabel = new Label("Fonts/TitleFont", "The Traverse");
            startLabel = new Label("Fonts/TitleFontSmall", "-Press Start-");

            // Preloading lets the labels' widths and heights be known by the time LoadingCompleted
            // fires.
            state.PreLoad(titleLabel);
            state.PreLoad(startLabel);

            startScreen.Add(startLabel);
            startScreen.Add(titleLabel);

            // Positioning waits for loading to finish, since centring needs the label sizes.
            state.LoadingCompleted += OnLoadingCompleted;
        }

        private void OnLoadingCompleted(object sender, EventArgs e)
        {
            titleLabel.X = Application.Graphics.GraphicsDevice.Viewport.Width / 2 - titleLabel.Width / 2;
            titleLabel.Y = Application.Graphics.GraphicsDevice.Viewport.Height / 2 - titleLabel.Height / 2;
            titleStart.Y = titleLabel.Y;
            titleTarget.Y = titleLabel.Y;

            startLabel.X = Application.Graphics.GraphicsDevice.Viewport.Width / 2 - startLabel.Width / 2;
            // The prompt sits 20 pixels below the title's vertical midpoint.
            startLabel.Y = titleLabel.Y + titleLabel.Height / 2 + 20;

            Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(startScreen);

            ISessionManager sessionManager = Application.SunBurn.GetManager<ISessionManager>(true);
            sessionManager.BeginPlayerIdentification();
            sessionManager.PlayerLogin += (o, p) => {
                sessionManager.EndPlayerIdentification();
                StartAction();
                (GameState as MainMenuState).OnStartPressed();
            };
        }

        /// <summary>
        /// Moves colorAmount between 0 and 1 at speed units per second, flipping direction at each
        /// bound.
        /// </summary>
        private void UpdateColorMod(GameTime time, float speed)
        {
            if (colorDir)
            {
                colorAmount += speed * (float)time.ElapsedGameTime.TotalSeconds;
                if (colorAmount >= 1f)
                {
                    colorDir = false;
                    // The overshoot is dropped here, unlike at the lower bound.
                    colorAmount = 1f;
                }
            }
            else
            {
                colorAmount -= speed * (float)time.ElapsedGameTime.TotalSeconds;
                if (colorAmount <= 0f)
                {
                    colorDir = true;
                    // Overshoot below zero is reflected: at 0.02 with a step of 0.05 the value
                    // becomes 0.03 and rises again.
                    colorAmount = -colorAmount;
                }
            }
        }

        private void StartAction()
        {
            started = true;

            // Restarting from 0 and going up lets the prompt fade out from fully visible.
            colorAmount = 0f;
            colorDir = true;

            // The title slides from its centred position up to a Y of 50.
            Interpolator.Create(titleLabel.Y, 50, 2, InterpolatorScales.Quadratic,
                step => titleLabel.Y = (int)step.Value,
                completed => {}
            );
        }

        public void Update(GameTime gameTime)
        {
            if (!started)
            {
	            // Speed 1 gives a full fade each second, so the prompt pulses with a two-second
	            // period.
	            UpdateColorMod(gameTime, 1f);

	            startLabel.TextColor = Color.Lerp(Color.LightGray, Color.Transparent, colorAmount);
            }
            else
            {
                // After start, the fade runs at double speed until colorAmount reaches 1 and the
                // direction flips; from then on the prompt stays transparent, about half a second
                // after the login.
                if (colorDir)
                {
                    UpdateColorMod(gameTime, 2f);

                    startLabel.TextColor = Color.Lerp(Color.White, Color.Transparent, colorAmount);
                }
            }
        }


        private Screen startScreen;
        
        private Label startLabel;
        private Label titleLabel;

        private bool started = false;

        private Vector2 titleTarget;
        private Vector2 titleStart;

        private float colorAmount = 0f;

        private bool colorDir = true;
    }
}
