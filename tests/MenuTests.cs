/*
 * Plays the game from its start through the menus. It covers the splash, the main menu's layout,
 * logging in with Enter and leaving with Exit. It also follows Play's path through a fade-out and
 * the loading screen into flight.
 */
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Logic;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Sessions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TheTraverse.Gameplay;
using TheTraverse.Intro;
using TheTraverse.LoadingScreen;
using TheTraverse.MainMenu;
using Xunit;

namespace TheTraverse.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartShowsTheSplashThenTheMainMenuWithItsTitleCentred()
        {
            var game = new GameRun();
            Assert.IsType<IntroGameState>(game.State);

            game.PlayUntil(() => game.State is MainMenuState);

            Label title = game.Label("The Traverse");
            Label prompt = game.Label("-Press Start-");
            Assert.True(title.Width > 0);
            // Both expected coordinates put the title's centre at (800, 450), while the prompt is
            // checked for horizontal centring only.
            Assert.Equal(800 - title.Width / 2, title.X);
            Assert.Equal(450 - title.Height / 2, title.Y);
            Assert.Equal(800 - prompt.Width / 2, prompt.X);
            Assert.IsType<TargetCamera3D>(Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera);
        }

        [Fact]
        public void EnterLogsInPlayerOneThenTheTitleRisesAndTheButtonsSlideIn()
        {
            var game = GameRun.AtMainMenu();
            // The prompt's colour is read before Enter, so the test can show later that it was
            // visible and has since faded.
            Color prompt = game.Label("-Press Start-").TextColor;

            game.Press(Keys.Enter);
            game.Play(3.5f);

            // The keyboard player's input at PlayerIndex.One becomes the input of logical player
            // one.
            Assert.Same(game.Input.GetPlayerInput(PlayerIndex.One), SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One).Input);
            Assert.Equal(50, game.Label("The Traverse").Y);
            Assert.Equal(Color.Transparent, game.Label("-Press Start-").TextColor);
            Assert.NotEqual(Color.Transparent, prompt);
            // All three buttons end at X = 0 once they have slid in.
            foreach (var button in new[] { "Play", "Settings", "Exit" })
                Assert.Equal(0, game.Button(button).X);
        }

        [Fact]
        public void ExitEndsTheGame()
        {
            var game = GameRun.AtMenuButtons();
            Assert.False(game.ExitRequested);

            game.Click("Exit");

            Assert.True(game.ExitRequested);
        }

        [Fact]
        public void PlayStartsASessionFadesOutThenLoadsTheFlightBehindTheLoadingScreen()
        {
            var game = GameRun.AtMenuButtons();

            game.Click("Play");

            // The session takes player one as soon as Play is clicked.
            Assert.Same(SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One), SessionManager.CurrentSession.PlayerOne);
            game.Play(0.5f);
            // Half a second later the menu is still up while it fades out.
            Assert.IsType<MainMenuState>(game.State);
            game.PlayUntil(() => game.State is LoadingState);
            // One frame after the loading state appears, the flight is running.
            game.Step();
            Assert.IsType<GameplayState>(game.State);
            Assert.IsType<ChaseFreeCamera3D>(Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera);
        }
    }
}
