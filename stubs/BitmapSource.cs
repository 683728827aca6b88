/*
 * Stand-in for WPF's System.Windows.Media.Imaging.BitmapSource, which this platform lacks and which
 * is not rebuilt. DM only names it in IRawFrameData.GetBitmapData, which the caller's data provider
 * implements.
 */
namespace System.Windows.Media.Imaging
{
    public class BitmapSource
    {
    }
}
