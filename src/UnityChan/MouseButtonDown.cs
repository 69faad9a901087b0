/*
 * Identifies the left, right or middle mouse button.
 */
namespace UnityChan
{
    internal enum MouseButtonDown
    {
        MBD_LEFT,
        MBD_RIGHT,
        MBD_MIDDLE,
    }
}
