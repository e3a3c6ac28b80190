// Stand-in for Telerik UI for WPF: RadPropertyGrid, a WPF ListBox with one row for each browsable
// property of its Item (name and editor), and the PropertyDefinition that describes a row.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class PropertyDefinition
    {
        internal PropertyDefinition(PropertyDescriptor descriptor)
        {
            Descriptor = descriptor;
            SourceProperty = new ItemPropertyInfo(descriptor.Name, descriptor.PropertyType, descriptor);
        }

        /// <summary>
        /// The property of the edited item that this definition shows.
        /// </summary>
        public ItemPropertyInfo SourceProperty { get; private set; }

        internal PropertyDescriptor Descriptor { get; private set; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadPropertyGrid : ListBox
    {
        public static readonly DependencyProperty ItemProperty =
            DependencyProperty.Register("Item", typeof(object), typeof(RadPropertyGrid),
                new PropertyMetadata(null, (d, e) => ((RadPropertyGrid)d).ListProperties(e.NewValue)));

        public static readonly DependencyProperty EditorTemplateSelectorProperty =
            DependencyProperty.Register("EditorTemplateSelector", typeof(DataTemplateSelector), typeof(RadPropertyGrid),
                new PropertyMetadata(null, (d, e) => ((RadPropertyGrid)d).ListProperties(((RadPropertyGrid)d).Item)));

        public RadPropertyGrid()
        {
            ScrollViewer.SetCanContentScroll(this, true);
            Grid.SetIsSharedSizeScope(this, true);
        }

        /// <summary>
        /// The object whose properties are listed and edited.
        /// </summary>
        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        /// <summary>
        /// Picks the editor of a row from its PropertyDefinition; the template's data context is
        /// the Item. A null template gives the default editor for the property's type.
        /// </summary>
        public DataTemplateSelector EditorTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(EditorTemplateSelectorProperty); }
            set { SetValue(EditorTemplateSelectorProperty, value); }
        }

        private void ListProperties(object item)
        {
            ItemsSource = item == null
                ? null
                : TypeDescriptor.GetProperties(item).Cast<PropertyDescriptor>()
                    .Where(descriptor => descriptor.IsBrowsable)
                    .Select(descriptor => new PropertyDefinition(descriptor))
                    .ToList();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var row = element as ListBoxItem;
            var definition = item as PropertyDefinition;
            if (row == null || definition == null)
            {
                return;
            }
            row.HorizontalContentAlignment = HorizontalAlignment.Stretch;

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto, SharedSizeGroup = "PropertyName" });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(new TextBlock
            {
                Text = definition.SourceProperty.Name,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center
            });
            DataTemplate template = EditorTemplateSelector?.SelectTemplate(definition, row);
            FrameworkElement editor = template != null
                ? new ContentPresenter { Content = Item, ContentTemplate = template }
                : DefaultEditor(definition.Descriptor, Item);
            Grid.SetColumn(editor, 1);
            grid.Children.Add(editor);
            row.Content = grid;
        }

        /// <summary>
        /// A check box for a flag, a drop-down for an enumeration, a text box for a value that
        /// converts from text, and plain text for anything else or a read-only property.
        /// </summary>
        private static FrameworkElement DefaultEditor(PropertyDescriptor descriptor, object item)
        {
            Type type = Nullable.GetUnderlyingType(descriptor.PropertyType) ?? descriptor.PropertyType;
            var binding = new Binding(descriptor.Name)
            {
                Source = item,
                Mode = descriptor.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay
            };
            FrameworkElement editor;
            DependencyProperty property;
            if (type == typeof(bool))
            {
                editor = new CheckBox { IsEnabled = !descriptor.IsReadOnly };
                property = CheckBox.IsCheckedProperty;
            }
            else if (type.IsEnum && !descriptor.IsReadOnly)
            {
                editor = new ComboBox { ItemsSource = Enum.GetValues(type) };
                property = ComboBox.SelectedItemProperty;
            }
            else if (!descriptor.IsReadOnly && descriptor.Converter.CanConvertFrom(typeof(string)))
            {
                editor = new TextBox();
                property = TextBox.TextProperty;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            }
            else
            {
                editor = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                property = TextBlock.TextProperty;
                binding.Mode = BindingMode.OneWay;
            }
            editor.SetBinding(property, binding);
            return editor;
        }
    }
}
