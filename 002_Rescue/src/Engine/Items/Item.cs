namespace Rescue.Engine.Items
{
    /// <summary>
    /// An item a squad carries.
    /// </summary>
    public class Item
    {
    }
}
