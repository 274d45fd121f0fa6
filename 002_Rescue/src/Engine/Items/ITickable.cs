/*
 * Marks objects that advance their own state once per Tick call.
 */
namespace Rescue.Engine.Items
{
    public interface ITickable
    {
        void Tick();
    }
}
