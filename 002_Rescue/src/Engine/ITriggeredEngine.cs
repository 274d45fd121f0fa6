/*
 * Lets callers register triggered objects with the engine and report bombs as exploding or
 * exploded.
 */
using Rescue.Engine.Items;
namespace Rescue.Engine {
	public interface ITriggeredEngine {
		void AddToTriggeredObjects(AbstractTriggeredObject obje);
		void ExplodeBomb(Bomb bomb);
		void ExplodingBomb(Bomb bomb);
	}
}
