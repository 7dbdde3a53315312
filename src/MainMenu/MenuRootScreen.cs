/*
 * Builds the root menu screen with Play, Settings and Exit buttons bound to player one's input,
 * stored by key so callers can fetch them by name. Play asks the session manager for a
 * single-player session and Exit quits the application; Settings gets no handler here. LoadContent
 * registers the buttons with the content catalogue and arranges them in a column.
 */
namespace TheTraverse.MainMenu
{
	using Indiefreaks.Xna.Core;
	using Indiefreaks.Xna.Rendering.Gui;
	using Indiefreaks.Xna.Sessions;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using System.Collections.Generic;

    internal class MenuRootScreen : Screen, IContentHost
    {
		private Dictionary<string, Button> menu;
		
		public MenuRootScreen() : base(true, true, SessionManager.GetIdentifiedPlayer(Indiefreaks.Xna.Logic.LogicalPlayerIndex.One).Input)
        {
			menu = new Dictionary<string, Button>();
			menu.Add("play", new Button("Fonts/TitleFontSmall", "Play"));
			menu.Add("settings", new Button("Fonts/TitleFontSmall", "Settings"));
			menu.Add("exit", new Button("Fonts/TitleFontSmall", "Exit"));
			foreach (Button b in menu.Values)
				this.Add(b);

			menu["play"].Clicked += playButton_OnClicked;
			menu["exit"].Clicked += (e, p) =>
			{
				Application.Instance.Exit();
			};
		}

		public Button GetButton(string name)
		{
			// An unknown name makes the dictionary throw KeyNotFoundException.
			return this.menu[name];
		}

		private void playButton_OnClicked(object sender, System.EventArgs e)
		{
			Application.SunBurn.GetManager<ISessionManager>(true).CreateSinglePlayerSession();
		}
		
		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			foreach (Button b in menu.Values)
				catalogue.Add(b);

			// The column starts 10 pixels past the viewport's right edge, which is off screen, at
			// mid-height, with 10-pixel gaps between buttons.
			menu["play"].X = Application.Graphics.GraphicsDevice.Viewport.Width + 10;
			menu["play"].Y = Application.Graphics.GraphicsDevice.Viewport.Height / 2;

			menu["settings"].X = Application.Graphics.GraphicsDevice.Viewport.Width + 10;
			menu["settings"].Y = Application.Graphics.GraphicsDevice.Viewport.Height / 2 + menu["play"].Height + 10;

			menu["exit"].X = Application.Graphics.GraphicsDevice.Viewport.Width + 10;
			menu["exit"].Y = Application.Graphics.GraphicsDevice.Viewport.Height / 2 + menu["play"].Height + menu["settings"].Height + 20;
		}

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}

	}
}
