/*
 * Tests ImageHelper, ZipFileHelper, SerializeHelper and RijndaelEncryption on generated pictures
 * and files. Each test instance gets its own temporary folder, made in the constructor and deleted
 * with its contents in Dispose. The pictures are split into a red and a blue half, so crops can be
 * checked by pixel colour. Resize results are decoded again to check that they are JPEG and have
 * the expected size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace RaldeZo.Tests
{
    public class ImageAndFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "RaldeZo.Tests." + Guid.NewGuid().ToString("N"));

        public ImageAndFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static Bitmap Picture(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Blue);
                graphics.FillRectangle(Brushes.Red, 0, 0, width / 2, height);
            }
            return bitmap;
        }

        private static byte[] Png(Image image)
        {
            var stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }

        /// <summary>
        /// Asserts that the stream holds a JPEG and returns its size, disposing the decoded image.
        /// </summary>
        private static Size SizeOf(MemoryStream jpeg)
        {
            using (var image = Image.FromStream(jpeg))
            {
                Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
                return image.Size;
            }
        }

        [Fact]
        public void ImagesAreRotatedResizedCroppedAndCaptured()
        {
            var picture = Picture(200, 100);
            string file = Path.Combine(folder, "picture.png");
            picture.Save(file, ImageFormat.Png);
            byte[] png = Png(picture);

            Assert.Equal(new Size(200, 100), ImageHelper.RotateImage(picture, 45).Size);
            // With no angle the picture turns a quarter, swapping width and height; the source
            // keeps its size, so rotation returns a new image.
            Assert.Equal(new Size(100, 200), ImageHelper.RotateImage(picture).Size);
            Assert.Equal(new Size(200, 100), picture.Size);
            // 200 × 100 into 80 × 60: the width is the longer side and is fitted to 80, and the
            // height follows at 0.4 × 100 = 40; the file, Image and byte overloads agree.
            Assert.Equal(new Size(80, 40), SizeOf(ImageHelper.ResizeImage(Picture(200, 100), 80, 60)));
            Assert.Equal(new Size(80, 40), SizeOf(ImageHelper.ResizeImage(file, 80, 60)));
            Assert.Equal(new Size(80, 40), SizeOf(ImageHelper.ResizeImage((Image)picture, 80, 60)));
            Assert.Equal(new Size(80, 40), SizeOf(ImageHelper.ResizeImage(png, 80, 60)));
            // A portrait picture is fitted by its height: 100 × 90 / 301 ≈ 29.9, which rounds to
            // 30.
            Assert.Equal(new Size(30, 90), SizeOf(ImageHelper.ResizeImage(Picture(100, 301), 90, 90)));
            // Horizontal fixes the width at 60, and the height follows at 30.
            Assert.Equal(new Size(60, 30), SizeOf(ImageHelper.ResizeImage(png, ImageHelper.ImageOrientation.Horizontal, 60)));
            // Short fits the shorter side: 100 goes to 50, which halves 200 to 100.
            Assert.Equal(new Size(100, 50), ImageHelper.FlexibleResizeImage(picture, 50, 50, ImageHelper.FlexibleImage.Short).Size);
            var cropped = (Bitmap)ImageHelper.CropImage(picture, 20, 10, true);
            // A 20 × 10 crop centred on 200 × 100 runs from x = 90 to 110, so x 5 falls on the red
            // half and x 15 on the blue.
            Assert.Equal(Color.Red.ToArgb(), cropped.GetPixel(5, 5).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), cropped.GetPixel(15, 5).ToArgb());
            Assert.Equal(new Size(200, 100), png.ToImage().Size);

            var shot = ImageHelper.CaptureException("RaldeZo").ToImage();
            // The capture is the primary screen scaled to 77% per side with integer division and
            // saved as JPEG; this needs a screen.
            Assert.Equal(new Size(Screen.PrimaryScreen.Bounds.Width * 77 / 100, Screen.PrimaryScreen.Bounds.Height * 77 / 100), shot.Size);
            Assert.Equal(ImageFormat.Jpeg, shot.RawFormat);
        }

        [Fact]
        public void ResizeFitsTheLongerSideAndLeavesSmallImages()
        {
            // An image already within the limits keeps its size.
            Assert.Equal(new Size(50, 20), SizeOf(ImageHelper.ResizeImage(Picture(50, 20), 80, 60)));
            // Portrait again: 101 × 60 / 182 ≈ 33.3 gives 33.
            Assert.Equal(new Size(33, 60), SizeOf(ImageHelper.ResizeImage(Picture(101, 182), 80, 60)));
            Assert.Equal(new Size(60, 40), SizeOf(ImageHelper.ResizeImage(Png(Picture(120, 80)), ImageHelper.ImageOrientation.Vertical, 40)));
            // Long fits 200 to 150, so 100 becomes 75; the 90 × 90 square comes back unchanged.
            Assert.Equal(new Size(150, 75), ImageHelper.FlexibleResizeImage(Picture(200, 100), 150, 50, ImageHelper.FlexibleImage.Long).Size);
            Assert.Equal(new Size(90, 90), ImageHelper.FlexibleResizeImage(Picture(90, 90), 30, 30, ImageHelper.FlexibleImage.Long).Size);
        }

        [Fact]
        public void CropTooLargeForTheCentreStartsAtTheCorner()
        {
            var cropped = (Bitmap)ImageHelper.CropImage(Picture(20, 10), 30, 10, true);
            // A crop larger than the image starts at 0,0; x 1 is red, and x 25, past the picture,
            // is fully transparent.
            Assert.Equal(Color.Red.ToArgb(), cropped.GetPixel(1, 5).ToArgb());
            Assert.Equal(0, cropped.GetPixel(25, 5).A);
        }

        [Fact]
        public void ZipFiles()
        {
            string first = Path.Combine(folder, "a.txt"), second = Path.Combine(folder, "b.txt");
            File.WriteAllText(first, "สวัสดี");
            File.WriteAllText(second, "hello");
            string error;
            string path = folder + Path.DirectorySeparatorChar;

            // The folder path ends with a separator; the name's extension becomes .zip, so one.txt
            // gives one.zip and two gives two.zip.
            ZipFileHelper.GenerateZipFile(path, "one.txt", first, out error);
            // Success leaves the error empty.
            Assert.Equal("", error);
            ZipFileHelper.GenerateZipFile(path, "two", new List<string> { first, second }, out error);
            ZipFileHelper.GenerateZipFile(path, "locked", first, "secret", out error);
            ZipFileHelper.GenerateZipFile(path, "lockedtwo", new[] { first, second }, "secret", out error);

            using (var zip = new ZipFile(Path.Combine(folder, "one.zip")))
                Assert.Equal("สวัสดี", new StreamReader(zip.GetInputStream(zip.GetEntry("a.txt"))).ReadToEnd());
            using (var zip = new ZipFile(Path.Combine(folder, "two.zip")))
                Assert.Equal(2, zip.Count);
            using (var zip = new ZipFile(Path.Combine(folder, "lockedtwo.zip")) { Password = "secret" })
            {
                // The password overloads encrypt each entry, so reading needs the password.
                Assert.True(zip.GetEntry("b.txt").IsCrypted);
                Assert.Equal("hello", new StreamReader(zip.GetInputStream(zip.GetEntry("b.txt"))).ReadToEnd());
            }
            Assert.True(File.Exists(Path.Combine(folder, "locked.zip")));
        }

        [Fact]
        public void ZipErrorsComeBackInTheMessage()
        {
            string error;
            ZipFileHelper.GenerateZipFile(folder + "/", "missing", Path.Combine(folder, "none.txt"), out error);
            // A missing source comes back as a message rather than an exception, in both the plain
            // overload and the null-password one.
            Assert.StartsWith("Exception during processing.\n", error);
            ZipFileHelper.GenerateZipFile(folder + "/", "nopassword", Path.Combine(folder, "none.txt"), null, out error);
            Assert.StartsWith("Exception during processing.\n", error);
        }

        [Fact]
        public void BinarySerialisation()
        {
            string file = Path.Combine(folder, "list.bin");
            var list = new List<ZipcodeInfo> { new ZipcodeInfo(50000, "เชียงใหม่", "เมืองเชียงใหม่", "เชียงใหม่") };
            // Written to a file, then read back both from the path and from its bytes.
            SerializeHelper.Serialize(list, file);
            Assert.Equal("เมืองเชียงใหม่", SerializeHelper.Deserialize<List<ZipcodeInfo>>(file)[0].Amphur);
            Assert.Equal(50000, SerializeHelper.Deserialize<List<ZipcodeInfo>>(File.ReadAllBytes(file))[0].Zipcode);
        }

        [Fact]
        public void PasswordEncryption()
        {
            string cipher = RijndaelEncryption.Encrypt("ข้อมูลลับ", "password");
            Assert.NotEqual("ข้อมูลลับ", cipher);
            Assert.Equal("ข้อมูลลับ", RijndaelEncryption.Decrypt(cipher, "password"));
            // A wrong password throws CryptographicException rather than returning text.
            Assert.Throws<CryptographicException>(() => RijndaelEncryption.Decrypt(cipher, "wrong"));

            byte[] key = new byte[32], iv = new byte[16], data = { 1, 2, 3 };
            key[0] = 7;
            byte[] encrypted = RijndaelEncryption.Encrypt(data, key, iv);
            // The three bytes are padded to one 16-byte block.
            Assert.Equal(16, encrypted.Length);
            Assert.Equal(data, RijndaelEncryption.Decrypt(encrypted, key, iv));
        }
    }
}
