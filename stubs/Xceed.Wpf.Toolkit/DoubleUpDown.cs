// Stand-in for the Xceed WPF Toolkit package (Xceed.Wpf.Toolkit.DoubleUpDown): the package
// registry here does not serve it. Only the members the power-supply windows use are present.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A numeric box: a text box showing Value in FormatString, with up/down buttons and the
    /// arrow keys stepping by Increment. Value is kept between Minimum and Maximum. Typed text
    /// sets Value as soon as it parses (current culture); Enter or leaving the box rewrites the
    /// text from Value. An empty box means a null Value.
    /// </summary>
    public class DoubleUpDown : ContentControl
    {
        #region Fields

        private readonly TextBox _textBox;
        /// <summary>
        /// Set while Text is being applied to Value, so typing is not reformatted under the caret.
        /// </summary>
        private bool _isSyncingFromText;

        #endregion Fields

        #region Dependency properties

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(1.0));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            "FormatString", typeof(string), typeof(DoubleUpDown), new PropertyMetadata(string.Empty, OnFormatStringChanged));

        /// <summary>
        /// The value shown; null when the box is empty.
        /// </summary>
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The text in the box. Setting it sets Value when it parses.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// The step of the buttons and the arrow keys.
        /// </summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// A standard numeric format such as "F2"; empty shows the plain number.
        /// </summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        #endregion Dependency properties

        public DoubleUpDown()
        {
            Focusable = false;
            IsTabStop = false;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            _textBox = new TextBox
            {
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            _textBox.TextChanged += (s, e) => Text = _textBox.Text;
            _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            _textBox.LostKeyboardFocus += (s, e) => CommitInput();

            var up = new RepeatButton { Content = "\u25B2", FontSize = 6, Width = 16, Focusable = false };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 6, Width = 16, Focusable = false };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);

            var root = new DockPanel();
            root.Children.Add(buttons);
            root.Children.Add(_textBox);
            Content = root;
        }

        #region Private

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var self = (DoubleUpDown)d;
            var v = (double?)baseValue;
            if (!v.HasValue)
            {
                return null;
            }
            return Math.Max(self.Minimum, Math.Min(self.Maximum, v.Value));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (DoubleUpDown)d;
            if (!self._isSyncingFromText)
            {
                self.Text = self.FormatValue();
            }
        }

        private static void OnFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (DoubleUpDown)d;
            self.Text = self.FormatValue();
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (DoubleUpDown)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (self._textBox.Text != text)
            {
                self._textBox.Text = text;
            }
            double parsed;
            self._isSyncingFromText = true;
            try
            {
                if (text.Trim().Length == 0)
                {
                    self.Value = null;
                }
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
                {
                    self.Value = parsed;
                }
            }
            finally
            {
                self._isSyncingFromText = false;
            }
        }

        private string FormatValue()
        {
            return Value.HasValue ? Value.Value.ToString(FormatString, CultureInfo.CurrentCulture) : string.Empty;
        }

        /// <summary>
        /// Rewrites the text from Value, so text out of range or not a number shows the kept value.
        /// </summary>
        private void CommitInput()
        {
            Text = FormatValue();
        }

        /// <summary>
        /// Moves Value by Increment in the given direction; an empty box counts as 0.
        /// </summary>
        private void Step(int direction)
        {
            if (!IsEnabled)
            {
                return;
            }
            Value = (Value ?? 0) + direction * Increment;
            CommitInput();
        }

        /// <summary>
        /// Up and Down step the value; Enter commits the text and is left unhandled, so the
        /// window's KeyDown handler still sees it.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                Step(1);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Step(-1);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                CommitInput();
            }
        }

        #endregion Private
    }
}
