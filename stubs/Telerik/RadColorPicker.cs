// Stand-in for Telerik UI for WPF: RadColorPicker and RadColorEditor. The picker is a WPF Button
// showing its colour; the editor sets the colour with WPF Sliders for alpha, red, green and blue.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The real RadColorPicker opens a drop-down palette to choose a colour. This Button has no
    /// click handling, so its colour changes only through SelectedColor's binding or code.
    /// </summary>
    public class RadColorPicker : Button
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(RadColorPicker),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadColorPicker)d)._swatch.Background = new SolidColorBrush((Color)e.NewValue)));

        private readonly Border _swatch;

        public RadColorPicker()
        {
            _swatch = new Border
            {
                Width = 32,
                Height = 16,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Background = new SolidColorBrush(SelectedColor)
            };
            Content = _swatch;
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
    }

    /// <summary>
    /// The real RadColorEditor edits colours in several colour models and through a hex field. This
    /// one offers only the four ARGB sliders and a swatch.
    /// </summary>
    public class RadColorEditor : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(RadColorEditor),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadColorEditor)d).ShowColor((Color)e.NewValue)));

        private readonly Slider[] _sliders = new Slider[4];
        private readonly Border _swatch;
        private bool _showing;

        public RadColorEditor()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), MinWidth = 160 });
            string[] labels = { "A", "R", "G", "B" };
            for (int i = 0; i < labels.Length; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = new TextBlock { Text = labels[i], Margin = new Thickness(0, 2, 6, 2), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(label, i);
                grid.Children.Add(label);
                var slider = new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1, Margin = new Thickness(0, 2, 0, 2) };
                slider.ValueChanged += (s, e) => TakeColor();
                Grid.SetRow(slider, i);
                Grid.SetColumn(slider, 1);
                grid.Children.Add(slider);
                _sliders[i] = slider;
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
            _swatch = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Margin = new Thickness(0, 4, 0, 0) };
            Grid.SetRow(_swatch, labels.Length);
            Grid.SetColumnSpan(_swatch, 2);
            grid.Children.Add(_swatch);
            Content = grid;
            ShowColor(SelectedColor);
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private void ShowColor(Color color)
        {
            _showing = true;
            _sliders[0].Value = color.A;
            _sliders[1].Value = color.R;
            _sliders[2].Value = color.G;
            _sliders[3].Value = color.B;
            _showing = false;
            _swatch.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// A slider move sets SelectedColor at once, so a two-way binding edits its source live.
        /// </summary>
        private void TakeColor()
        {
            if (_showing)
            {
                return;
            }
            SelectedColor = Color.FromArgb((byte)_sliders[0].Value, (byte)_sliders[1].Value, (byte)_sliders[2].Value, (byte)_sliders[3].Value);
        }
    }
}
