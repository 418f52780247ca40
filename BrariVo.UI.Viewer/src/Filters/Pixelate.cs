/*
 * Pixelates a rectangular area of an image by painting square blocks that each take one colour.
 * The BitmapSource overload converts to a System.Drawing bitmap and runs the block loop on a
 * thread-pool task. It then converts the result back to a frozen BitmapImage.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BrariVo.UI.Viewer.Filters
{
    public class Pixelate
    {
        public static async Task<BitmapImage> Apply(BitmapSource image, Int32Rect area, int pixelateSize)
        {
            return ToWpfBitmap(await Apply(ToWinFormsBitmap(image), area, pixelateSize));
        }
        public static Task<Bitmap> Apply(Bitmap image, Int32Rect area, int pixelateSize)
        {
            return Task.Run(() =>
            {
                // The input is drawn onto a new bitmap of the same size, so the caller's image is
                // left as it was.
                var resultImage = new Bitmap(image.Width, image.Height);

                using (var g = Graphics.FromImage(resultImage))
                {
                    g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                }

                // Blocks start at the area's corner and step by pixelateSize. Each fill stops at
                // the image edge but not at the area's edge, so the last blocks can reach past the
                // area.
                for (int xx = area.X; xx < (area.X + area.Width) && xx < image.Width; xx += pixelateSize)
                    for (int yy = area.Y; yy < (area.Y + area.Height) && yy < image.Height; yy += pixelateSize)
                    {
                        int offsetX = pixelateSize / 2;
                        int offsetY = pixelateSize / 2;

                        while (xx + offsetX >= image.Width) offsetX--;
                        while (yy + offsetY >= image.Height) offsetY--;

                        // Each block takes the colour at its centre, pulled back inside the image.
                        // With size 10 and a block at x=95 in a 100-wide image, offset 5 becomes
                        // 4, so the sample is at x=99.
                        Color pixel = resultImage.GetPixel(xx + offsetX, yy + offsetY);

                        for (int x = xx; x < (xx + pixelateSize) && x < image.Width; x++)
                            for (int y = yy; y < (yy + pixelateSize) && y < image.Height; y++)
                                resultImage.SetPixel(x, y, pixel);
                    }

                return resultImage;
            });
        }
        public static Bitmap ToWinFormsBitmap(BitmapSource bitmapsource)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // from System.Windows.Media.Imaging.BitmapSource to System.Drawing.Bitmap

                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);


                using (var bitmap = new Bitmap(outStream))
                {
                    // The copy no longer depends on the stream, which is disposed on return.
                    return new Bitmap(bitmap);
                }
            }
        }
        public static BitmapImage ToWpfBitmap(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                // OnLoad reads the whole stream during EndInit, so disposing it afterwards is
                // allowed; Freeze lets the image be used from other threads.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.StreamSource = memory;
                bitmapimage.EndInit();
                bitmapimage.Freeze();

                return bitmapimage;
            }
        }
    }
}
