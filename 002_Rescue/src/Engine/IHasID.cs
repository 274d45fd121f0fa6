/*
 * Gives an object a read-only integer ID that callers can query.
 */
namespace Rescue.Engine {
    public interface IHasID {
        int ID { get; }
    }
}
