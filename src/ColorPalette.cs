/*
 * Two display palettes; GRAYSCALE comes first, so a default value is GRAYSCALE.
 */
namespace DM
{
    public enum ColorPalette
    {
        GRAYSCALE,
        RAINBOW
    }
}
