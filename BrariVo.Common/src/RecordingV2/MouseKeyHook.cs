using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Input;
using BrariVo.Common.Environment;

namespace BrariVo.Common.RecordingV2
{
    /// <summary>
    /// Overlay of mouse clicks (a ring where the left button went down) and of the last keys
    /// pressed (boxes at the aligned corner, shown for KeystrokesDuration seconds; a key pressed
    /// again becomes "key x 2").
    /// </summary>
    class MouseKeyHook : IOverlay
    {
        private readonly object _lock = new object();
        private GlobalMouseListener _mouse;
        private GlobalKeyboardListener _keyboard;
        private KeyRecords _records;
        private Point? _click;
        private DateTime _clickTime;

        public int KeystrokesHistoryCount { get; set; } = 2;
        public int KeystokesMaxLenght { get; set; } = 20;
        public int KeystrokesDuration { get; set; } = 2;
        public Alignment KeystrokesHorizontalAlignment { get; set; } = Alignment.End;
        public Alignment KeystrokesVerticalAlignment { get; set; } = Alignment.End;
        public float KeystrokesBorder { get; set; } = 3;
        public int KeystrokesFontSize { get; set; } = 25;
        public int KeystrokesCornerRadius { get; set; } = 5;
        public float MouseClickRadius { get; set; } = 46f;
        public float MouseClickBorder { get; set; } = 4f;

        public void SetHooks(bool mouseClicks, bool keystrokes)
        {
            if (mouseClicks)
            {
                _mouse = new GlobalMouseListener();
                _mouse.MouseDown += (s, p) => { lock (_lock) { _click = p; _clickTime = DateTime.Now; } };
                _mouse.Subscribe();
            }

            if (keystrokes)
            {
                _records = new KeyRecords(KeystrokesHistoryCount);
                _keyboard = new GlobalKeyboardListener();
                _keyboard.KeyDown += OnKeyDown;
            }
        }

        private void OnKeyDown(object sender, EventArgs<Key> e)
        {
            var key = e.Data;
            if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift
                || key == Key.LeftAlt || key == Key.RightAlt || key == Key.System)
                return;

            var keys = System.Windows.Forms.Control.ModifierKeys;
            var modifiers = ModifierKeys.None;
            if (keys.HasFlag(System.Windows.Forms.Keys.Control)) modifiers |= ModifierKeys.Control;
            if (keys.HasFlag(System.Windows.Forms.Keys.Alt)) modifiers |= ModifierKeys.Alt;
            if (keys.HasFlag(System.Windows.Forms.Keys.Shift)) modifiers |= ModifierKeys.Shift;
            var record = new KeyRecord(key, modifiers);

            lock (_lock)
            {
                var last = _records.Last;
                if (last is RepeatKeyRecord repeat && repeat.Repeated.Display == record.Display)
                    repeat.Increment();
                else if (last is KeyRecord previous && previous.Display == record.Display)
                    _records.Last = new RepeatKeyRecord(previous);
                else
                    _records.Add(record);
            }
        }

        public void Draw(Graphics g, Func<Point, Point> PointTransform = null)
        {
            lock (_lock)
            {
                if (_click.HasValue && (DateTime.Now - _clickTime).TotalMilliseconds < 300)
                {
                    var p = PointTransform == null ? _click.Value : PointTransform(_click.Value);
                    var r = MouseClickRadius / 2;
                    using (var pen = new Pen(Color.FromArgb(200, Color.Gold), MouseClickBorder))
                        g.DrawEllipse(pen, p.X - r, p.Y - r, MouseClickRadius, MouseClickRadius);
                }

                if (_records == null)
                    return;

                var bounds = g.VisibleClipBounds;
                var offset = 0f;
                using (var font = new Font(FontFamily.GenericSansSerif, KeystrokesFontSize, GraphicsUnit.Pixel))
                using (var fill = new SolidBrush(Color.FromArgb(160, Color.Black)))
                using (var border = new Pen(Color.White, KeystrokesBorder))
                {
                    foreach (var record in _records)
                    {
                        if ((DateTime.Now - record.TimeStamp).TotalSeconds > KeystrokesDuration)
                            continue;

                        var text = record.Display.Length > KeystokesMaxLenght ? record.Display.Substring(0, KeystokesMaxLenght) : record.Display;
                        var size = g.MeasureString(text, font);
                        var box = new RectangleF(0, 0, size.Width + 20, size.Height + 10);
                        box.X = Align(KeystrokesHorizontalAlignment, bounds.Width, box.Width);
                        box.Y = KeystrokesVerticalAlignment == Alignment.Start ? 10 + offset
                            : KeystrokesVerticalAlignment == Alignment.Center ? (bounds.Height - box.Height) / 2 - offset
                            : bounds.Height - box.Height - 10 - offset;
                        offset += box.Height + 5;

                        using (var path = RoundedRectangle(box, KeystrokesCornerRadius))
                        {
                            g.FillPath(fill, path);
                            g.DrawPath(border, path);
                        }
                        g.DrawString(text, font, Brushes.White, box.X + 10, box.Y + 5);
                    }
                }
            }
        }

        private static float Align(Alignment alignment, float space, float size)
        {
            return alignment == Alignment.Start ? 10 : alignment == Alignment.Center ? (space - size) / 2 : space - size - 10;
        }

        private static GraphicsPath RoundedRectangle(RectangleF rect, int radius)
        {
            var path = new GraphicsPath();
            var d = Math.Max(radius * 2, 1);
            path.AddArc(rect.X, rect.Y, d, d, 180, 90);
            path.AddArc(rect.Right - d, rect.Y, d, d, 270, 90);
            path.AddArc(rect.Right - d, rect.Bottom - d, d, d, 0, 90);
            path.AddArc(rect.X, rect.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }

        public void Dispose()
        {
            _mouse?.Dispose();
            _keyboard?.Dispose();
        }
    }
}
