using System.Windows;

namespace BrariVo.Common.Data
{
    /// <summary>
    /// Mixes a WPF Point with a Windows Forms Screen, so this type depends on both UI frameworks.
    /// </summary>
    public class FloatingIconPosition
    {
        /// <summary>
        /// The screen position of the recorder icon.
        /// </summary>
        public Point Point { get; set; }

        /// <summary>
        /// The computer's monitor that the recorder icon is displayed on
        /// </summary>
        public System.Windows.Forms.Screen Screen { get; set; }

        /// <summary>
        /// The apparent location of the recorder icon on the monitor
        /// </summary>
        public ScreenQuadrant Quadrant { get; set; }
    }
}
