/*
 * Pixel data of one frame, with rescale slope and intercept. It can be read per pixel, as
 * resampled raw data, or as a bitmap built from a window centre and width or from a colour
 * palette.
 */
using System.Windows.Media.Imaging;

namespace DM
{
    public partial interface IRawFrameData
    {
        int Width { get; }
        int Height { get; }

        double RescaleSlope { get; set; }
        double RescaleIntercept { get; set; }

        bool GetBitmapData(double _window_center, double _window_width, out BitmapSource _bitmap, out ErrorCode _error);
        bool GetBitmapData(IColorPallete _pallete, out BitmapSource _bitmap);

        double GetPixel(int _x, int _y);
        bool GetRawData(int _width, int _height, int[] _data); // Resampling of X-Y plane according to calling parameters        
    }
}
