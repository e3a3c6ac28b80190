// Stand-in for Telerik UI for WPF: RadGridView and RadTreeListView, on the WPF DataGrid, and the
// event arguments their events carry. The DataGrid's own events feed the Telerik-named ones:
// BeginningEdit, CellEditEnded, AddingNewDataItem, Copying (Ctrl+C), Pasting and Pasted (Ctrl+V),
// Deleted (the Delete key) and SelectionChanged. The tree list shows its tree as rows, each
// child below its parent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Stands for one cell of the grid: its DataContext is the row's item.
    /// </summary>
    public class GridViewCellBase : ContentControl
    {
        public DataGridColumn Column { get; internal set; }
    }

    public class GridViewCell : GridViewCellBase
    {
    }

    public class GridViewAddingNewEventArgs : EventArgs
    {
    }

    public class GridViewDataControl : DataGrid
    {
        public GridViewDataControl()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
        }

        public new event EventHandler<GridViewBeginningEditRoutedEventArgs> BeginningEdit;

        /// <summary>
        /// Raised once the edit of a cell has been committed or cancelled.
        /// </summary>
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;

        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;

        public event EventHandler<GridViewClipboardEventArgs> Copying;

        public event EventHandler<GridViewClipboardEventArgs> Pasting;

        public event EventHandler<RadRoutedEventArgs> Pasted;

        /// <summary>
        /// Raised after the selected rows were deleted; the arguments hold them.
        /// </summary>
        public event EventHandler<GridViewDeletedEventArgs> Deleted;

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            var args = new GridViewBeginningEditRoutedEventArgs { Cell = CellOf(e.Column, e.Row.Item) };
            BeginningEdit?.Invoke(this, args);
            e.Cancel |= args.Cancel;
        }

        /// <summary>
        /// The DataGrid writes a committed value after CellEditEnding, so CellEditEnded is raised
        /// once the dispatcher is done with the edit.
        /// </summary>
        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (e.Cancel)
            {
                return;
            }
            GridViewCell cell = CellOf(e.Column, e.Row.Item);
            Dispatcher.BeginInvoke(new Action(() => CellEditEnded?.Invoke(this, new GridViewCellEditEndedEventArgs { Cell = cell })));
        }

        protected override void OnAddingNewItem(AddingNewItemEventArgs e)
        {
            base.OnAddingNewItem(e);
            AddingNewDataItem?.Invoke(this, new GridViewAddingNewEventArgs());
        }

        protected override void OnExecutedCopy(ExecutedRoutedEventArgs args)
        {
            var copying = new GridViewClipboardEventArgs();
            Copying?.Invoke(this, copying);
            if (!copying.Cancel)
            {
                base.OnExecutedCopy(args);
            }
        }

        private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// The stand-in has no clipboard import of its own: a paste that Pasting does not cancel
        /// only raises Pasted.
        /// </summary>
        private void OnExecutedPaste(object sender, ExecutedRoutedEventArgs e)
        {
            var pasting = new GridViewClipboardEventArgs();
            Pasting?.Invoke(this, pasting);
            if (!pasting.Cancel)
            {
                Pasted?.Invoke(this, new RadRoutedEventArgs());
            }
            e.Handled = true;
        }

        protected override void OnExecutedDelete(ExecutedRoutedEventArgs e)
        {
            List<object> deleted = SelectedItems.Cast<object>().Where(item => item != System.Windows.Data.CollectionView.NewItemPlaceholder).ToList();
            base.OnExecutedDelete(e);
            if (deleted.Count > 0)
            {
                Deleted?.Invoke(this, new GridViewDeletedEventArgs { Items = deleted });
            }
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs());
        }

        private static GridViewCell CellOf(DataGridColumn column, object item)
        {
            return new GridViewCell { Column = column, DataContext = item };
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadGridView : GridViewDataControl
    {
    }

    /// <summary>
    /// A column showing the value that DataMemberBinding reads from each row's item.
    /// </summary>
    public class GridViewDataColumn : DataGridTextColumn
    {
        public Binding DataMemberBinding
        {
            get { return Binding as Binding; }
            set { Binding = value; }
        }
    }

    /// <summary>
    /// Says where the children of an item are: ItemsSource is a binding read on each item.
    /// </summary>
    public class TreeListViewTableDefinition
    {
        public Binding ItemsSource { get; set; }
    }

    /// <summary>
    /// Shows the items of its ItemsSource with, below each one, the children that the first of
    /// ChildTableDefinitions finds on it, to any depth; the row header marks the depth. The rows
    /// follow the changes of every collection shown.
    /// </summary>
    public class RadTreeListView : GridViewDataControl
    {
        private static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.RegisterAttached("Children", typeof(object), typeof(RadTreeListView));

        private readonly ObservableCollection<object> _rows = new ObservableCollection<object>();
        private readonly Dictionary<object, int> _depths = new Dictionary<object, int>();
        private readonly List<INotifyCollectionChanged> _watched = new List<INotifyCollectionChanged>();
        private IEnumerable _roots;

        public RadTreeListView()
        {
            ChildTableDefinitions.CollectionChanged += (s, e) => ShowRows();
            CanUserAddRows = false;
            LoadingRow += (s, e) =>
            {
                _depths.TryGetValue(e.Row.Item, out int depth);
                e.Row.Header = depth > 0 ? new string(' ', 2 * (depth - 1)) + "\u2514" : null;
            };
        }

        public ObservableCollection<TreeListViewTableDefinition> ChildTableDefinitions { get; } = new ObservableCollection<TreeListViewTableDefinition>();

        /// <summary>
        /// The bound items are kept as the roots; the grid itself shows the rows built from them.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (newValue == _rows)
            {
                base.OnItemsSourceChanged(oldValue, newValue);
                return;
            }
            _roots = newValue;
            ShowRows();
            SetCurrentValue(ItemsSourceProperty, _roots == null ? null : _rows);
        }

        /// <summary>
        /// Brings the rows in line with the tree, moving, adding and removing rows only where
        /// they differ, so that the selection of a row that stays is kept.
        /// </summary>
        private void ShowRows()
        {
            foreach (INotifyCollectionChanged collection in _watched)
            {
                collection.CollectionChanged -= OnTreeChanged;
            }
            _watched.Clear();
            _depths.Clear();
            var rows = new List<object>();
            AddRows(_roots, 0, rows);
            Watch(_roots);

            var shown = new HashSet<object>(rows);
            for (int i = _rows.Count - 1; i >= 0; i--)
            {
                if (!shown.Contains(_rows[i]))
                {
                    _rows.RemoveAt(i);
                }
            }
            for (int i = 0; i < rows.Count; i++)
            {
                int at = _rows.IndexOf(rows[i]);
                if (at < 0)
                {
                    _rows.Insert(i, rows[i]);
                }
                else if (at != i)
                {
                    _rows.Move(at, i);
                }
            }

            void Watch(IEnumerable items)
            {
                if (items is INotifyCollectionChanged collection && !_watched.Contains(collection))
                {
                    collection.CollectionChanged += OnTreeChanged;
                    _watched.Add(collection);
                }
            }

            void AddRows(IEnumerable items, int depth, List<object> list)
            {
                if (items == null)
                {
                    return;
                }
                foreach (object item in items)
                {
                    if (_depths.ContainsKey(item))
                    {
                        continue;
                    }
                    _depths[item] = depth;
                    list.Add(item);
                    IEnumerable children = ChildrenOf(item);
                    Watch(children);
                    AddRows(children, depth + 1, list);
                }
            }
        }

        private void OnTreeChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowRows();
        }

        private IEnumerable ChildrenOf(object item)
        {
            Binding children = ChildTableDefinitions.FirstOrDefault()?.ItemsSource;
            if (children == null)
            {
                return null;
            }
            var reader = new DependencyObject();
            BindingOperations.SetBinding(reader, ChildrenProperty, new Binding
            {
                Path = children.Path,
                Source = item,
                Mode = BindingMode.OneTime,
                Converter = children.Converter,
                ConverterParameter = children.ConverterParameter
            });
            return reader.GetValue(ChildrenProperty) as IEnumerable;
        }
    }

    public class GridViewBeginningEditRoutedEventArgs : CancelRoutedEventArgs
    {
        public GridViewCell Cell { get; internal set; }
    }

    public class GridViewCellEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewCell Cell { get; internal set; }
    }

    public class GridViewClipboardEventArgs : CancelRoutedEventArgs
    {
    }

    public class GridViewDeletedEventArgs : RadRoutedEventArgs
    {
        public IEnumerable<object> Items { get; internal set; }
    }

    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
    }

    public class RadTreeListViewDragEndedEventArgs : RadRoutedEventArgs
    {
    }
}
