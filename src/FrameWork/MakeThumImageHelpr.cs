/*
 * Writes a JPEG copy of an image with width and height divided by multiple using integer division,
 * so 1000×750 with multiple 4 gives 250×187; multiple 0 throws.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 生成缩略图
    /// </summary>
    public class MakeThumImageHelpr
    {
        /// <summary>
        /// 按 1/multiple 尺寸与 quality 质量另存为 JPEG
        /// </summary>
        public static void MakeThumImage(string source, long quality, int multiple, string target)
        {
            // The source stream stays open for as long as the Image built from it is in use, as
            // GDI+ requires.
            using (FileStream input = File.OpenRead(source))
            using (Image image = Image.FromStream(input))
            using (Bitmap thumb = new Bitmap(image, image.Width / multiple, image.Height / multiple))
            using (FileStream output = File.Create(target))
            {
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                // The encoder is always JPEG, whatever the target's extension.
                thumb.Save(output, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
            }
        }
    }
}
