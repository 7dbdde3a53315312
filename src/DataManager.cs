/*
 * Holds a private array of starship data and is constructed from a manifest file path.
 */
namespace TheTraverse
{
	using Indiefreaks.Xna.Core;
	using TheTraverse.Entities;

    internal class DataManager
    {
		private StarshipData[] starships;
		
		public DataManager(string manifestFile)
		{
		}
	}


}
