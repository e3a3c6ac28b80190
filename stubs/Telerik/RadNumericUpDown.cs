// Stand-in for Telerik UI for WPF: RadNumericUpDown, a WPF TextBox holding a number with up and
// down buttons beside it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows Value in a text box that takes typed text on Enter, on losing focus or before each
    /// step, beside two repeat buttons; the buttons and the Up and Down keys add or subtract 1 with
    /// no bound on the result, starting from 0 when Value is null.
    /// </summary>
    public class RadNumericUpDown : ContentControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly TextBox _textBox;

        public RadNumericUpDown()
        {
            _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            // An emptied box clears the value; text that is not a number leaves it as it was.
            _textBox.SetBinding(TextBox.TextProperty, new Binding("Value")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                TargetNullValue = string.Empty
            });
            _textBox.PreviewKeyDown += TextBox_PreviewKeyDown;

            var up = new RepeatButton { Content = "+", Padding = new Thickness(4, 0, 4, 0), Focusable = false };
            up.Click += (s, e) => Step(1);
            var down = new RepeatButton { Content = "-", Padding = new Thickness(4, 0, 4, 0), Focusable = false };
            down.Click += (s, e) => Step(-1);

            var buttons = new UniformGrid { Rows = 2 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);

            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(_textBox);
            Content = panel;
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    _textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    break;
                case Key.Up:
                    Step(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    Step(-1);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Takes the typed text first, then moves the value by delta (from 0 when empty).
        /// </summary>
        private void Step(double delta)
        {
            _textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            Value = (Value ?? 0) + delta;
        }
    }
}
