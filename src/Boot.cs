using System;

namespace TheTraverse
{
    /// <summary>
    /// The main class.
    /// </summary>
    public class Boot
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Disposing the game releases the graphics device and content once Run returns.
            using (var game = new TraverseApplication())
                game.Run();
        }
    }
}
