/*
 * Draws a loading screen: a spinning swirl texture and a "Loading..." label on black. Initialize
 * creates the sprite batch, loads the texture and font, and fixes the draw position. Draw then
 * advances the rotation by one full turn per second of elapsed time before drawing.
 */
namespace TheTraverse.LoadingScreen
{
	using System;
	using Indiefreaks.Xna.Core;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	internal class LoadingState : LoadingGameState
	{
		private float swirlRotation;
		private SpriteBatch spritebatch;
		private Texture2D swirlTex;
		private SpriteFont loadingFont;
		private Vector2 labelPosition;

		public LoadingState(Application app)
			: base("Loading", app)
		{
		}

		public override void Initialize()
		{
			this.spritebatch = new SpriteBatch(this.Application.GraphicsDevice);
			this.swirlTex = Application.ContentManager.Load<Texture2D>("Textures/UI/LoadSwirl");
			this.loadingFont = Application.ContentManager.Load<SpriteFont>("Fonts/TitleFontSmall");

			// Y is doubled because Draw scales Y by 0.5 through the batch matrix; after scaling,
			// the swirl's centre lands half its height above the title-safe bottom.
			this.labelPosition = new Vector2(
				this.Application.GraphicsDevice.Viewport.TitleSafeArea.Left + this.swirlTex.Width / 2f,
				(this.Application.GraphicsDevice.Viewport.TitleSafeArea.Bottom - this.swirlTex.Height / 2f) * 2f);
		}

		protected override void OnGameStateLoadingCompleted(object sender, EventArgs e)
		{
			base.OnGameStateLoadingCompleted(sender, e);
		}

		public override void Draw(GameTime gameTime)
		{
			this.swirlRotation += MathHelper.TwoPi * (float)gameTime.ElapsedGameTime.TotalSeconds;
			// Wraps the angle so it stays near 0 to 2π; at 60 frames per second each frame adds
			// about 0.105 radians.
			if (this.swirlRotation > MathHelper.TwoPi)
				this.swirlRotation -= MathHelper.TwoPi;

			this.Application.GraphicsDevice.Clear(Color.Black);

			this.spritebatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, Matrix.CreateScale(new Vector3(1f, 0.5f, 1f)));
			this.spritebatch.Draw(this.swirlTex, this.labelPosition, null, Color.White, this.swirlRotation, new Vector2(this.swirlTex.Width / 2f, this.swirlTex.Height / 2f), 1f, SpriteEffects.FlipHorizontally, 0f);
			// The text is scaled by 2 on Y to cancel the batch's 0.5, so only the swirl appears
			// squashed, and it starts 10 pixels right of the swirl's edge.
			this.spritebatch.DrawString(this.loadingFont, "Loading...", new Vector2(this.labelPosition.X + this.swirlTex.Width / 2f + 10f, this.labelPosition.Y), Color.White, 0f, Vector2.Zero, new Vector2(1f, 2f), SpriteEffects.None, 0f);
			this.spritebatch.End();

			base.Draw(gameTime);
		}
	}
}
