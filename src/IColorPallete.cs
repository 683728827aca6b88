/*
 * Exposes the ColorPalette that IRawFrameData takes when building a coloured bitmap.
 */
namespace DM
{
    public interface IColorPallete
    {
        ColorPalette ColorPallete { get; set; }

    }
}
