/*
 * Checks LoginBLL.UpLoadImg with uploads built in memory, starting each test from a fresh data
 * folder. A large noisy PNG must come back as a URL whose file is a 100-pixel-wide JPEG. A small
 * PNG must be stored byte for byte. Text named as an image, or no file at all, must be refused
 * with nothing written to data/headphoto.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Web;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.FrameWork;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Head photo uploads: an image is kept with its thumbnail, anything else is refused.
    /// </summary>
    public class UploadTests
    {
        public UploadTests()
        {
            TestHelper.Reset();
        }

        /// <summary>
        /// An uploaded file as the host hands it over (HttpPostedFile has no public constructor).
        /// </summary>
        private static HttpPostedFile Upload(string name, byte[] content)
        {
            // Takes the first non-public instance constructor and passes name, content type,
            // stream, offset 0 and the full length in that order.
            ConstructorInfo constructor = typeof(HttpPostedFile).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];
            return (HttpPostedFile)constructor.Invoke(new object[] { name, "application/octet-stream", new MemoryStream(content), 0L, (long)content.Length });
        }

        [Fact]
        public void ImageIsSavedWithAThumbnail()
        {
            byte[] png;
            using (Bitmap bitmap = new Bitmap(200, 100))
            using (MemoryStream stream = new MemoryStream())
            {
                // A fixed seed gives the same random pixels on every run, and the noise keeps the
                // PNG from compressing into a small file, so it takes the thumbnail path rather
                // than the kept-as-is path of the next test.
                Random random = new Random(1);
                for (int x = 0; x < 200; x++)
                    for (int y = 0; y < 100; y++)
                        bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            ResultPacket result = LoginBLL.UpLoadImg(Upload("head.png", png));
            Assert.False(result.IsError, result.Description);
            Assert.StartsWith("http://127.0.0.1:8080/headphoto/", result.Description);
            // The saved file's name is the part of the returned URL after the headphoto prefix.
            string saved = Path.Combine("data/headphoto", result.Description.Substring("http://127.0.0.1:8080/headphoto/".Length));
            using (Image thumb = Image.FromFile(saved))
            {
                // The 200×100 source comes back 100 pixels wide and encoded as JPEG rather than
                // PNG.
                Assert.Equal(100, thumb.Width);
                Assert.Equal(ImageFormat.Jpeg.Guid, thumb.RawFormat.Guid);
            }
            // Only the thumbnail is left in the folder; the full-size upload is not kept beside
            // it.
            Assert.Single(Directory.GetFiles("data/headphoto"));
        }

        [Fact]
        public void SmallImageIsKeptAsItIs()
        {
            byte[] png;
            using (Bitmap bitmap = new Bitmap(10, 10))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            // Guards the test's premise that a blank 10×10 PNG is a small file.
            Assert.True(png.Length < 2000);
            ResultPacket result = LoginBLL.UpLoadImg(Upload("head.png", png));
            Assert.False(result.IsError, result.Description);
            string saved = Path.Combine("data/headphoto", result.Description.Substring("http://127.0.0.1:8080/headphoto/".Length));
            Assert.Equal(png, File.ReadAllBytes(saved));
            Assert.Single(Directory.GetFiles("data/headphoto"));
            // A name with no extension is still accepted, so the decision rests on the content
            // rather than the file name.
            Assert.False(LoginBLL.UpLoadImg(Upload("blob", png)).IsError);
        }

        [Fact]
        public void OtherFilesAreRefused()
        {
            // PHP text under an image name is refused and leaves the folder empty.
            ResultPacket result = LoginBLL.UpLoadImg(Upload("head.png", System.Text.Encoding.UTF8.GetBytes("<?php echo 1; ?>")));
            Assert.True(result.IsError);
            Assert.Empty(Directory.GetFiles("data/headphoto"));
            Assert.Equal("请上传图片信息！", LoginBLL.UpLoadImg(null).Description);
        }
    }
}
