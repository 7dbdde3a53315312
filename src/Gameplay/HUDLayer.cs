/*
 * Builds a heads-up display with a speed readout and three ship-selection key hints on one GUI
 * screen. The constructor creates the labels, preloads them through the game state, adds them to
 * the screen and subscribes to the state's loading-completed event. Only when that event fires are
 * the labels positioned, because their widths and heights are read there, and only then is the
 * screen handed to the GUI manager. Update writes the player ship's current speed into the reading
 * label each time it is called.
 */
namespace TheTraverse.Gameplay
{
	using Indiefreaks.Xna.Core;
	using Indiefreaks.Xna.Physics;
	using Indiefreaks.Xna.Physics.Entities;
	using Indiefreaks.Xna.Rendering;
	using Indiefreaks.Xna.Rendering.Gui;
	using TheTraverse.Entities;

	internal class HUDLayer : Layer
	{
		private Screen HUD;
		private Label speedLabel;
		private Label speedReading;
		private Label[] shiptypes;

		public HUDLayer(GameState state)
			: base(state)
		{
			this.HUD = new Screen(true, false, null);
			this.speedLabel = new Label("Fonts/TitleFontSmall", "SPD:");
			this.speedReading = new Label("Fonts/TitleFontSmall", "0.000");
			this.shiptypes = new Label[3];
			this.shiptypes[0] = new Label("Fonts/TitleFontSmall", "1 Key: Fighter");
			this.shiptypes[1] = new Label("Fonts/TitleFontSmall", "2 Key: Interceptor");
			this.shiptypes[2] = new Label("Fonts/TitleFontSmall", "3 Key: Cruiser");

			state.PreLoad(this.speedLabel);
			state.PreLoad(this.speedReading);
			state.PreLoad(this.shiptypes[0]);
			state.PreLoad(this.shiptypes[1]);
			state.PreLoad(this.shiptypes[2]);

			HUD.Add(this.speedLabel);
			HUD.Add(this.speedReading);
			HUD.Add(this.shiptypes[0]);
			HUD.Add(this.shiptypes[1]);
			HUD.Add(this.shiptypes[2]);

			state.LoadingCompleted += OnLoadingCompleted;
		}

		private void OnLoadingCompleted(object sender, System.EventArgs e)
		{
			this.speedLabel.X = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Left + 10;
			// Subtracting the label's own height puts its bottom edge 10 pixels above the
			// title-safe bottom.
			this.speedLabel.Y = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Bottom - (10 + this.speedLabel.Height);

			this.speedReading.X = this.speedLabel.X + this.speedLabel.Width + 10;
			this.speedReading.Y = this.speedLabel.Y;

			this.shiptypes[0].X = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Left + 10;
			this.shiptypes[0].Y = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Top + 10;

			this.shiptypes[1].X = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Left + 10;
			// The hints stack from the top with 10-pixel gaps: the second sits at top + first
			// height + 20, which is the 10 margin plus a 10 gap.
			this.shiptypes[1].Y = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Top + this.shiptypes[0].Height + 20;

			this.shiptypes[2].X = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Left + 10;
			this.shiptypes[2].Y = Application.Graphics.GraphicsDevice.Viewport.TitleSafeArea.Top + this.shiptypes[0].Height + this.shiptypes[1].Height + 30;

			Application.SunBurn.GetManager<IGuiManager>(true).AddScreen(this.HUD);
		}

		public void Update(Starship playerShip)
		{
			// The ship's collision move must be a BoxCollisionMove for this cast; the speed shown
			// is the length of its physics entity's linear velocity, in default ToString format.
			this.speedReading.Text = ((BoxCollisionMove)playerShip.CollisionMove).Entity.LinearVelocity.Length().ToString();
		}
	}
}
