using System.Windows;
using System.Windows.Media;

namespace SevenSegment
{
    /// <summary>
    /// One seven-segment digit with a decimal point, as the UTG1000L display shows it.
    /// </summary>
    public class SevenSegmentControl : FrameworkElement
    {
        /// <summary>
        /// Lit segments of the digits 0-9; bit 0 is the top segment (a), then clockwise b to f,
        /// and bit 6 the middle one (g).
        /// </summary>
        private static readonly byte[] _DigitSegments = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };

        private byte _segments;
        private Visibility _dotVisibility = Visibility.Hidden;

        public SevenSegmentControl()
        {
            Width = 20;
            Height = 34;
        }

        /// <summary>
        /// Whether the decimal point after the digit is lit.
        /// </summary>
        public Visibility DotVisibility
        {
            get { return _dotVisibility; }
            set
            {
                _dotVisibility = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Shows 0-9 as digits, 45 as '-', 70 as 'F' and 72 as 'H' (their character codes);
        /// anything else leaves the digit blank.
        /// </summary>
        public void SetNumber(int number)
        {
            switch (number)
            {
                case 45:
                    _segments = 0x40;
                    break;
                case 70:
                    _segments = 0x71;
                    break;
                case 72:
                    _segments = 0x76;
                    break;
                default:
                    _segments = (number >= 0 && number <= 9) ? _DigitSegments[number] : (byte)0;
                    break;
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The digit takes the left four fifths, the point the corner to its right.
            double w = ActualWidth * 0.8;
            double h = ActualHeight;
            double t = w * 0.15;
            double half = h / 2;
            Rect[] bars =
            {
                new Rect(t, 0, w - 2 * t, t),                       // a
                new Rect(w - t, t, t, half - 1.5 * t),              // b
                new Rect(w - t, half + t / 2, t, half - 1.5 * t),   // c
                new Rect(t, h - t, w - 2 * t, t),                   // d
                new Rect(0, half + t / 2, t, half - 1.5 * t),       // e
                new Rect(0, t, t, half - 1.5 * t),                  // f
                new Rect(t, half - t / 2, w - 2 * t, t),            // g
            };
            for (int i = 0; i < bars.Length; i++)
            {
                if ((_segments >> i & 0x01) == 0x01)
                {
                    dc.DrawRectangle(Brushes.Black, null, bars[i]);
                }
            }
            if (_dotVisibility == Visibility.Visible)
            {
                dc.DrawRectangle(Brushes.Black, null, new Rect(ActualWidth - t, h - t, t, t));
            }
        }
    }
}
