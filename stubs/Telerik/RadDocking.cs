// Stand-in for Telerik UI for WPF: RadDocking with RadSplitContainer, RadPaneGroup and RadPane.
// A split container is a WPF Grid that sets its children side by side (or one above the other)
// with a GridSplitter between each two; a pane group is a WPF TabControl and a pane a TabItem.
// The docking host is the outermost split container. Panes are not dragged between groups here:
// the arrangement that SaveLayout writes and LoadLayout reads is the size of every part and the
// pane shown in every group.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace Telerik.Windows.Controls
{
    public class RadPane : TabItem
    {
    }

    public class RadPaneGroup : TabControl
    {
    }

    public class RadSplitContainer : Grid
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RadSplitContainer),
                new PropertyMetadata(Orientation.Horizontal, (d, e) =>
                {
                    if (((RadSplitContainer)d).IsInitialized)
                    {
                        ((RadSplitContainer)d).ArrangeItems();
                    }
                }));

        private readonly List<GridSplitter> _splitters = new List<GridSplitter>();
        private bool _arranging;

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// The parts in the order they were added, without the splitters between them.
        /// </summary>
        internal List<UIElement> Parts
        {
            get { return Children.Cast<UIElement>().Where(child => !_splitters.Contains(child)).ToList(); }
        }

        /// <summary>
        /// The row or column of each part: the even ones, the splitters sit between them.
        /// </summary>
        internal List<DefinitionBase> PartDefinitions
        {
            get
            {
                IEnumerable<DefinitionBase> definitions = Orientation == Orientation.Horizontal
                    ? ColumnDefinitions.Cast<DefinitionBase>()
                    : RowDefinitions.Cast<DefinitionBase>();
                return definitions.Where((definition, index) => index % 2 == 0).ToList();
            }
        }

        /// <summary>
        /// Parts added from XAML are arranged once all of them are in.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ArrangeItems();
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (IsInitialized && !_arranging)
            {
                ArrangeItems();
            }
        }

        /// <summary>
        /// Gives each part an equal share and puts a splitter between each two neighbours.
        /// </summary>
        private void ArrangeItems()
        {
            _arranging = true;
            foreach (GridSplitter splitter in _splitters)
            {
                Children.Remove(splitter);
            }
            _splitters.Clear();
            List<UIElement> parts = Parts;
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            bool horizontal = Orientation == Orientation.Horizontal;
            for (int i = 0; i < parts.Count; i++)
            {
                if (i > 0)
                {
                    var splitter = new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        ResizeDirection = horizontal ? GridResizeDirection.Columns : GridResizeDirection.Rows,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch
                    };
                    AddDefinition(horizontal, new GridLength(4));
                    Place(splitter, horizontal, 2 * i - 1);
                    _splitters.Add(splitter);
                    Children.Add(splitter);
                }
                AddDefinition(horizontal, new GridLength(1, GridUnitType.Star));
                Place(parts[i], horizontal, 2 * i);
            }
            _arranging = false;
        }

        private void AddDefinition(bool horizontal, GridLength size)
        {
            if (horizontal)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = size });
            }
            else
            {
                RowDefinitions.Add(new RowDefinition { Height = size });
            }
        }

        private static void Place(UIElement element, bool horizontal, int index)
        {
            SetColumn(element, horizontal ? index : 0);
            SetRow(element, horizontal ? 0 : index);
        }
    }

    public class RadDocking : RadSplitContainer
    {
        private const string LayoutElement = "DockingLayout";
        private const string ContainerElement = "SplitContainer";
        private const string GroupElement = "PaneGroup";
        private const string PartElement = "Part";
        private const string SizesAttribute = "Sizes";
        private const string SelectedIndexAttribute = "SelectedIndex";

        private static readonly GridLengthConverter SizeConverter = new GridLengthConverter();

        /// <summary>
        /// Writes the arrangement as XML and leaves the stream open.
        /// </summary>
        public void SaveLayout(Stream destination)
        {
            var document = new XDocument(new XElement(LayoutElement, Describe(this)));
            using (XmlWriter writer = XmlWriter.Create(destination, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                document.Save(writer);
            }
        }

        /// <summary>
        /// Reads an arrangement written by SaveLayout and leaves the stream open. A part of the
        /// layout that does not match the panes present, and a stream that holds no such layout,
        /// change nothing.
        /// </summary>
        public void LoadLayout(Stream source)
        {
            XDocument document;
            try
            {
                using (XmlReader reader = XmlReader.Create(source, new XmlReaderSettings { CloseInput = false }))
                {
                    document = XDocument.Load(reader);
                }
            }
            catch (XmlException)
            {
                return;
            }
            XElement root = document.Root;
            if (root == null || root.Name.LocalName != LayoutElement)
            {
                return;
            }
            XElement container = root.Elements(ContainerElement).FirstOrDefault();
            if (container != null)
            {
                Apply(this, container);
            }
        }

        private static XElement Describe(UIElement part)
        {
            if (part is RadSplitContainer container)
            {
                string sizes = string.Join(";", container.PartDefinitions.Select(definition =>
                    SizeConverter.ConvertToInvariantString(SizeOf(definition))));
                return new XElement(ContainerElement, new XAttribute(SizesAttribute, sizes),
                    container.Parts.Select(Describe));
            }
            if (part is RadPaneGroup group)
            {
                return new XElement(GroupElement,
                    new XAttribute(SelectedIndexAttribute, group.SelectedIndex.ToString(CultureInfo.InvariantCulture)));
            }
            return new XElement(PartElement);
        }

        private static void Apply(RadSplitContainer container, XElement description)
        {
            List<DefinitionBase> definitions = container.PartDefinitions;
            List<GridLength> sizes = ReadSizes((string)description.Attribute(SizesAttribute));
            if (sizes != null && sizes.Count == definitions.Count)
            {
                for (int i = 0; i < sizes.Count; i++)
                {
                    if (definitions[i] is ColumnDefinition column)
                    {
                        column.Width = sizes[i];
                    }
                    else
                    {
                        ((RowDefinition)definitions[i]).Height = sizes[i];
                    }
                }
            }

            List<UIElement> parts = container.Parts;
            List<XElement> partDescriptions = description.Elements().ToList();
            for (int i = 0; i < parts.Count && i < partDescriptions.Count; i++)
            {
                string kind = partDescriptions[i].Name.LocalName;
                if (parts[i] is RadSplitContainer inner && kind == ContainerElement)
                {
                    Apply(inner, partDescriptions[i]);
                }
                else if (parts[i] is RadPaneGroup group && kind == GroupElement
                    && int.TryParse((string)partDescriptions[i].Attribute(SelectedIndexAttribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out int selected)
                    && selected >= -1 && selected < group.Items.Count)
                {
                    group.SelectedIndex = selected;
                }
            }
        }

        /// <summary>
        /// Returns null when any size cannot be read.
        /// </summary>
        private static List<GridLength> ReadSizes(string text)
        {
            if (text == null)
            {
                return null;
            }
            var sizes = new List<GridLength>();
            foreach (string size in text.Split(';'))
            {
                try
                {
                    sizes.Add((GridLength)SizeConverter.ConvertFromInvariantString(size));
                }
                catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException)
                {
                    return null;
                }
            }
            return sizes;
        }

        private static GridLength SizeOf(DefinitionBase definition)
        {
            return definition is ColumnDefinition column ? column.Width : ((RowDefinition)definition).Height;
        }
    }
}
