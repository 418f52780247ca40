using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using BrariVo.UI.Viewer.Filters;
using Xunit;

namespace BrariVo.Tests.Viewer
{
    public class PixelateTests
    {
        // Mono has no PresentationCore, so the call is not bound by the compiler: binding would read the
        // BitmapSource overload too. The System.Drawing overload is found and called through reflection.
        private static Task<Bitmap> Apply(Bitmap image, Int32Rect area, int pixelateSize)
        {
            foreach (var method in typeof(Pixelate).GetMethods())
            {
                try
                {
                    if (method.Name == "Apply" && method.GetParameters()[0].ParameterType == typeof(Bitmap))
                        return (Task<Bitmap>)method.Invoke(null, new object[] { image, area, pixelateSize });
                }
                catch (FileNotFoundException) { }
            }
            throw new MissingMethodException(nameof(Pixelate), nameof(Apply));
        }

        [Fact]
        public async Task Apply_FillsEachBlockInTheAreaWithItsCentrePixel_AndLeavesTheRest()
        {
            var image = new Bitmap(5, 4);
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 4; y++)
                    image.SetPixel(x, y, Color.FromArgb(255, x * 40, y * 40, 7));

            var result = await Apply(image, new Int32Rect(0, 0, 4, 2), 2);

            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 2; y++)
                    Assert.Equal(image.GetPixel(x / 2 * 2 + 1, 1).ToArgb(), result.GetPixel(x, y).ToArgb());
            for (int y = 0; y < 4; y++)
                Assert.Equal(image.GetPixel(4, y).ToArgb(), result.GetPixel(4, y).ToArgb());
            Assert.Equal(image.GetPixel(0, 3).ToArgb(), result.GetPixel(0, 3).ToArgb());
            Assert.Equal(Color.FromArgb(255, 0, 0, 7).ToArgb(), image.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public async Task Apply_BlockCutByTheImageEdge_SamplesInsideTheImage()
        {
            var image = new Bitmap(5, 4);
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 4; y++)
                    image.SetPixel(x, y, Color.FromArgb(255, x * 40, y * 40, 7));

            var result = await Apply(image, new Int32Rect(3, 2, 2, 2), 4);

            for (int x = 3; x < 5; x++)
                for (int y = 2; y < 4; y++)
                    Assert.Equal(image.GetPixel(4, 3).ToArgb(), result.GetPixel(x, y).ToArgb());
            Assert.Equal(image.GetPixel(2, 2).ToArgb(), result.GetPixel(2, 2).ToArgb());
        }
    }
}
