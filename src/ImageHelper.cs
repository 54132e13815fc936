/*
 * Transforms System.Drawing images: rotating, resizing to bounds as a JPEG stream, proportional
 * resizing, cropping, capturing the primary screen as JPEG bytes, and turning bytes into an Image.
 * Each ResizeImage overload that returns a stream turns its input into a Bitmap and passes it to
 * ResizeImage(Bitmap, int, int). That overload encodes the result and disposes the bitmap it
 * receives. The overload taking a length and orientation first computes a bounding box from the
 * source's aspect ratio. FlexibleResizeImage and CropImage work on copies and return new bitmaps.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;

namespace RaldeZo
{
    public static class ImageHelper
    {        
        public static Image RotateImage(Image img, float rotationAngle)
        {
            //create an empty Bitmap image
            Bitmap bmp = new Bitmap(img.Width, img.Height);
         
            //turn the Bitmap into a Graphics object
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                // These steps move the origin to the centre, rotate, then move it back. Without
                // the translations the image would turn about its top-left corner. The canvas
                // keeps the original size, so corners rotated outside it are clipped and uncovered
                // areas stay transparent.
                gfx.TranslateTransform(bmp.Width / 2f, bmp.Height / 2f);
                gfx.RotateTransform(rotationAngle);
                gfx.TranslateTransform(-bmp.Width / 2f, -bmp.Height / 2f);
                gfx.DrawImage(img, new Point(0, 0));
            }
            return bmp;
        }

        /// <summary>
        /// Turns the image 90 degrees clockwise on a clone, so the caller's image is left as it was
        /// while the result has width and height swapped.
        /// </summary>
        public static Image RotateImage(Image img)
         {
             Image dupImage = img.Clone() as Image;
            dupImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
            
            return dupImage;
        }

        /// <summary>
        /// Every path disposes the passed bitmap, so the caller must not use it afterwards. The
        /// returned stream holds JPEG data with its position at the end, so it must be rewound
        /// before reading.
        /// </summary>
        public static MemoryStream ResizeImage(Bitmap bitmap , int lnWidth, int  lnHeight)
        {
            Bitmap loBMP = bitmap;

            int lnNewWidth = 0;
            int lnNewHeight = 0;
            decimal lnRatio;

            //If Upload Image< Slider Image Don't Resize Image.
            MemoryStream loMemoryStream = new MemoryStream();

            // Only an image smaller than both bounds keeps its size, and it is still re-encoded as
            // JPEG.
            if (loBMP.Width < lnWidth && loBMP.Height < lnHeight)
            {
                loBMP.Save(loMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                loBMP.Dispose();
                return loMemoryStream;
            }

            // The longer side is set to its bound and the other side scaled by the same ratio, so
            // 2000x1000 with bounds 800x600 gives ratio 0.4 and 800x400. Square and portrait
            // images are fitted to the height. Only the side that was set is held to its bound.
            if (loBMP.Width > loBMP.Height)
            {
                lnRatio = (decimal)lnWidth / loBMP.Width;
                lnNewWidth = lnWidth;
                decimal lnTemp = loBMP.Height * lnRatio;
                lnNewHeight = (int)Math.Round(lnTemp);
            }
            else
            {
                lnRatio = (decimal)lnHeight / loBMP.Height;
                lnNewHeight = lnHeight;
                decimal lnTemp = loBMP.Width * lnRatio;
                lnNewWidth = (int)Math.Round(lnTemp);
            }
            //++ Resize Image.
            Bitmap bmpResized = new Bitmap(lnNewWidth, lnNewHeight);
            System.Drawing.Graphics oGraphics = System.Drawing.Graphics.FromImage(bmpResized);
            oGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // The white fill gives transparent areas a white background, as JPEG has no alpha
            // channel.
            oGraphics.FillRectangle(Brushes.White, 0, 0, lnNewWidth, lnNewHeight);
            oGraphics.DrawImage(loBMP, 0, 0, lnNewWidth, lnNewHeight);
            oGraphics.Dispose();
            bmpResized.Save(loMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
            bmpResized.Dispose();
            loBMP.Dispose();

            return loMemoryStream;
        }

        /// <summary>
        /// The bitmap opened from the file is disposed by the core overload, which releases the
        /// file.
        /// </summary>
        public static MemoryStream ResizeImage(string inFilename, int lnWidth, int lnHeight)
        {
            Bitmap loBMP = new Bitmap(inFilename);
            return ResizeImage(loBMP, lnWidth, lnHeight);
        }

        /// <summary>
        /// Works on a copy, so the caller's image is not disposed.
        /// </summary>
        public static MemoryStream ResizeImage(System.Drawing.Image img, int lnWidth, int lnHeight)
        {
            Bitmap loBMP = new Bitmap(img);
            return ResizeImage(loBMP, lnWidth, lnHeight);
        }

        public static MemoryStream ResizeImage(byte[] pic, int lnWidth, int lnHeight)
        {
            //Change byte to bitmap image.
            MemoryStream loImageStream = new MemoryStream(pic);
            Bitmap loBMP = new Bitmap(loImageStream);
            return ResizeImage(loBMP, lnWidth, lnHeight);
        }

        /// <summary>
        /// Turns one target length into a bounding box with the source's aspect ratio. For
        /// 1600x1200, Horizontal and 800, the ratio is 1.333 and the box 800x600. The core overload
        /// then applies its own rules, keeping images already smaller than the box.
        /// </summary>
        public static MemoryStream ResizeImage(byte[] pic, ImageOrientation orientation, int length)
        {
            // This first decode only reads the dimensions and is disposed; the bytes are decoded
            // again below for the resize.
            System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(pic));
            double width = img.Width;
            double height = img.Height;
            img.Dispose();
            double wh = width/height;
            if(orientation == ImageOrientation.Horizontal)
            {
                width = length;
                height = width/wh;
            }
            else
            {
                height = length;
                width = height * wh;
            }

            MemoryStream loImageStream = new MemoryStream(pic);
            Bitmap loBMP = new Bitmap(loImageStream);
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number.
            return ResizeImage(loBMP, Convert.ToInt32(width), Convert.ToInt32(height));
        }

        public enum ImageOrientation
        {
            Horizontal,
            Vertical
        }

        public enum FlexibleImage
        {
            Long,
            Short
        }

        /// <summary>
        /// Short sets the shorter side to its target and Long the longer side, each keeping the
        /// aspect ratio. 1200x800 with Short and height 300 becomes 450x300, and with Long and
        /// width 600 becomes 600x400. A square image keeps its size, and integer division truncates
        /// the scaled side.
        /// </summary>
        public static Bitmap FlexibleResizeImage(System.Drawing.Image image, int  width, int height, FlexibleImage flexibleImage)
        {
            Bitmap b = new Bitmap(image);
            int w = b.Width;
            int h = b.Height;
            
            if (flexibleImage == FlexibleImage.Short)
            {
                if (h > w)
                {
                    h = h * width / w;
                    w = width;
                }
                else if (h < w)
                {
                    w = w * height / h;
                    h = height;
                }
            }
            else if (flexibleImage == FlexibleImage.Long)
            {
                if (h < w)
                {
                    h = h * width / w;
                    w = width;
                }
                else if (h > w)
                {
                    w = w * height / h;
                    h = height;
                }
            }
            Bitmap bmp = new Bitmap(w, h);
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(b, 0, 0, w, h);
            g.Dispose();
            b.Dispose();
            return bmp;
        }

        /// <summary>
        /// The region is the top-left corner unless IsCenter is set and the crop fits inside the
        /// source. A crop larger than the source leaves the uncovered area transparent. The
        /// caller's bitmap is copied, not disposed.
        /// </summary>
        public static Image CropImage(Bitmap bmp, int width, int height, bool IsCenter)
        {
            Rectangle CroppedRegion = new Rectangle(0, 0, width, height);
            Bitmap tempBitmap = new Bitmap(bmp);
            Bitmap newBitmap = new Bitmap(tempBitmap, tempBitmap.Width, tempBitmap.Height);
            Bitmap croppedImg = new Bitmap(width, height);


            if (IsCenter && width <= tempBitmap.Width && height <= tempBitmap.Height)
            {
                // A 1000x800 bitmap cropped to 400x300 gives x 300 and y 250.
                var x = (tempBitmap.Width/2) - (width/2);
                var y = (tempBitmap.Height / 2) - (height / 2);
                CroppedRegion = new Rectangle(x, y, width, height);
            }
                       
            Graphics croppedGraphics = Graphics.FromImage(croppedImg);
            
            croppedGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            croppedGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            croppedGraphics.CompositingQuality = CompositingQuality.HighQuality;

            // Copies the CroppedRegion pixels to the origin of the new bitmap at their original
            // size.
            croppedGraphics.DrawImage(newBitmap, 0, 0, CroppedRegion, GraphicsUnit.Pixel);
            croppedGraphics.Dispose();
            newBitmap.Dispose();
            tempBitmap.Dispose();
                       
            return croppedImg;
        }

        /// <summary>
        /// Capture screen.
        /// </summary>
        public static byte[] CaptureException(string ProjectName)
        {
            //++ Capture screen.
            var screenshot = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height, PixelFormat.Format32bppArgb);
            // Only the primary screen is captured, at its full bounds.
            using (Graphics screenGraphics = Graphics.FromImage(screenshot))
                screenGraphics.CopyFromScreen(Screen.PrimaryScreen.Bounds.X, Screen.PrimaryScreen.Bounds.Y, 0, 0, Screen.PrimaryScreen.Bounds.Size, CopyPixelOperation.SourceCopy);
            //++ Change to byte image.
            //++ image size show  smaller 
            using(MemoryStream memoryStream = new MemoryStream())
            {
                // The size is 77 percent of the primary screen's.
                using (var shot = new Bitmap(screenshot, new Size(screenshot.Width * 77 / 100, screenshot.Height * 77 / 100)))
                    shot.Save(memoryStream, ImageFormat.Jpeg);
                // The full-size capture is disposed once the scaled copy has been encoded.
                screenshot.Dispose();
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// The bytes must be in a format GDI+ can decode; otherwise Image.FromStream throws
        /// ArgumentException.
        /// </summary>
        public static System.Drawing.Image ToImage(this byte[] inputByteArray)
        {
            // GDI+ needs the source stream for the image's whole lifetime, so it is left open.
            MemoryStream stream = new MemoryStream(inputByteArray);
            return Image.FromStream(stream);
        }
    }
}
