/*
 * Saves a System.Drawing image as JPEG or PNG, either to a file path or into a MemoryStream. Each
 * Save method looks up the installed encoder for the format's MIME type and passes it exactly one
 * encoder parameter. That parameter is the quality level for JPEG and the colour depth for PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ValtaVel
{
    public class ImageSaver
    {
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            // Returns the first installed encoder whose MIME type matches exactly, or null when
            // none does.
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(t => t.MimeType == mimeType);
        }

        private static void GetJpgEncoderInfo(int quality, out ImageCodecInfo encoderInfo, out EncoderParameters encoderParams)
        {
            encoderInfo = GetEncoderInfo("image/jpeg");
            // The int argument binds to EncoderParameter's long constructor, so the quality is
            // stored as one long value.
            var qualityParam = new EncoderParameter(Encoder.Quality, quality);
            encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = qualityParam;
        }

        public static void SaveJPG(Image image, string target, int quality)
        {
            ImageCodecInfo encoderInfo;
            EncoderParameters encoderParams;
            GetJpgEncoderInfo(quality, out encoderInfo, out encoderParams);

            image.Save(target, encoderInfo, encoderParams);
        }

        public static void SaveJPG(Image image, MemoryStream target, int quality)
        {
            ImageCodecInfo encoderInfo;
            EncoderParameters encoderParams;
            GetJpgEncoderInfo(quality, out encoderInfo, out encoderParams);

            image.Save(target, encoderInfo, encoderParams);
        }

        private static void GetPngEncoderInfo(int bitDepth, out ImageCodecInfo encoderInfo, out EncoderParameters encoderParams)
        {
            encoderInfo = GetEncoderInfo("image/png");
            // Colour depth is passed the same way, as a single long value holding bitDepth.
            var qualityParam = new EncoderParameter(Encoder.ColorDepth, bitDepth);
            encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = qualityParam;
        }

        public static void SavePNG(Bitmap image, string target, int bitDepth)
        {
            ImageCodecInfo encoderInfo;
            EncoderParameters encoderParams;
            GetPngEncoderInfo(bitDepth, out encoderInfo, out encoderParams);

            image.Save(target, encoderInfo, encoderParams);
        }

        public static void SavePNG(Bitmap image, MemoryStream target, int bitDepth)
        {
            ImageCodecInfo encoderInfo;
            EncoderParameters encoderParams;
            GetPngEncoderInfo(bitDepth, out encoderInfo, out encoderParams);

            image.Save(target, encoderInfo, encoderParams);
        }
    }
}
