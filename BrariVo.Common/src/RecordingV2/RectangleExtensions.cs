using System.Drawing;

namespace BrariVo.Common.RecordingV2
{
    static class RectangleExtensions
    {
        /// <summary>
        /// Width and height cut down to even numbers, as the video encoder needs: 1001x601 at
        /// (5,5) gives 1000x600 at (5,5).
        /// </summary>
        public static Rectangle Even(this Rectangle rect)
        {
            return new Rectangle(rect.X, rect.Y, rect.Width - rect.Width % 2, rect.Height - rect.Height % 2);
        }
    }
}
