/*
 * Item colors, where None is 0 and so the default.
 */
namespace Assets._Shop
{
    public enum ItemColor
    {
        None,
        Yellow,
        Red,
        Blue
    }
}
