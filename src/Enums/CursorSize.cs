/*
 * Cursor size choices; Small is declared last, so its value is 3.
 */
namespace CydeTra.Enums
{
    public enum CursorSize
    {
        Normal,

        Large,

        ExtraLarge,

        Small
    }
}
