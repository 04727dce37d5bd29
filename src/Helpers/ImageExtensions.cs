/*
 * Adds a SaveJpeg extension that writes an Image to a stream as JPEG at a given Quality encoder
 * value. The JPEG encoder is looked up on first use and cached in a static field for later calls.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace MellaNo.ImageCaptureService.Helpers;

public static class ImageExtensions
{
    private static ImageCodecInfo _jpegCodec;

    public static void SaveJpeg(this Image img, Stream stream, long quality)
    {
        var encParams = new EncoderParameters(1)
        {
            Param = { [0] = new EncoderParameter(Encoder.Quality, quality) }
        };

        // Get the first encoder that creates jpegs
        img.Save(stream, GetJpegEncoder(), encParams);
    }

    private static ImageCodecInfo GetJpegEncoder()
    {
        if (_jpegCodec is null)
        {
            var encoders = ImageCodecInfo.GetImageEncoders();
            // Single throws if no installed encoder, or more than one, has the JPEG format id.
            _jpegCodec = encoders.Single(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
        }

        return _jpegCodec;
    }
}
