/*
 * A snapshot of one Windows Forms screen with its horizontal and vertical DPI and its orientation
 * angle, plus a one-line text form.
 */
using System.Text;

namespace BrariVo.Common.Model
{
    public class ScreenInfo
    {
        public System.Windows.Forms.Screen Screen { get; set; }
        public double DpiX { get; set; }
        public double DpiY { get; set; }
        public int Orientation { get; set; }

        public ScreenInfo(System.Windows.Forms.Screen screen, double dpiX, double dpiY, int orientation)
        {
            this.Screen = screen;
            this.DpiX = dpiX;
            this.DpiY = dpiY;
            this.Orientation = orientation;
        }

        public override string ToString()
        {
            // Produces text such as "Screen: ..., DpiX: 96, DpiY: 96, Orientation angle: 0", where
            // the Screen part comes from the Screen object's own ToString.
            return new StringBuilder()
                .AppendFormat("Screen: {0}, ", this.Screen)
                .AppendFormat("DpiX: {0}, ", this.DpiX)
                .AppendFormat("DpiY: {0}, ", this.DpiY)
                .AppendFormat("Orientation angle: {0}", this.Orientation)
                .ToString();
        }
    }
}
