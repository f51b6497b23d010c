// Stand-in for the Silverlight SDK's TreeView and DataGrid and the Toolkit's TreeView extensions.
// It draws nothing; it keeps the state and raises the events that the page's code relies on.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class TreeView : ItemsControl
    {
        public object SelectedItem { get; private set; }
        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        internal void Select(TreeViewItem item)
        {
            TreeViewItem old = SelectedItem as TreeViewItem;
            if (old == item)
            {
                return;
            }
            SelectedItem = item;
            if (old != null)
            {
                old.Selected = false;
            }
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, new RoutedPropertyChangedEventArgs<object>());
            }
        }
    }

    public class TreeViewItem : ItemsControl
    {
        private object _header;
        private bool _isExpanded;
        internal bool Selected;

        public event RoutedEventHandler Expanded;

        public object Header
        {
            get { return _header; }
            set
            {
                RemoveChild(_header);
                _header = value;
                AddChild(value);
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                bool expanding = value && !_isExpanded;
                _isExpanded = value;
                if (expanding && Expanded != null)
                {
                    Expanded(this, new RoutedEventArgs());
                }
            }
        }

        /// <summary>
        /// Selecting an item makes it the SelectedItem of the TreeView that holds it.
        /// </summary>
        public bool IsSelected
        {
            get { return Selected; }
            set
            {
                // Setting false clears only this item's flag, so the TreeView still keeps it as
                // SelectedItem. In the Toolkit's TreeView, unselecting the selected item sets
                // SelectedItem to null.
                Selected = value;
                FrameworkElement tree = ParentElement;
                while (tree != null && !(tree is TreeView))
                {
                    tree = tree.ParentElement;
                }
                if (value && tree != null)
                {
                    ((TreeView)tree).Select(this);
                }
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return base.LogicalChildren.Concat(Enumerable.OfType<FrameworkElement>(new object[] { _header })); }
        }
    }

    public static class TreeViewExtensions
    {
        public static void ExpandPath(this TreeView view, params object[] items)
        {
            // Each item must be a TreeViewItem or the cast throws, whereas the Toolkit's
            // ExpandPath takes data items and finds their containers. SelectItem below makes the
            // same cast.
            foreach (TreeViewItem item in items)
            {
                item.IsExpanded = true;
            }
        }

        public static void SelectItem(this TreeView view, object item)
        {
            ((TreeViewItem)item).IsSelected = true;
        }
    }

    public struct DataGridLength
    {
        public DataGridLength(double value) : this()
        {
            Value = value;
        }

        public double Value { get; private set; }
    }

    public class DataGridColumn
    {
        public DataGridColumn()
        {
            // Columns start at a fixed width of 100 and ActualWidth just reports it. In
            // Silverlight a column's width defaults to Auto, and ActualWidth is the width it was
            // laid out at.
            Width = new DataGridLength(100);
        }

        public object Header { get; set; }
        public DataGridLength Width { get; set; }
        public double ActualWidth { get { return Width.Value; } }
        public bool IsReadOnly { get; set; }
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate CellEditingTemplate { get; set; }
    }

    public class DataGridTextColumn : DataGridColumn
    {
        public Binding Binding { get; set; }
    }

    public class DataGridBeginningEditEventArgs : EventArgs
    {
    }

    public class DataGridCellEditEndedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Rows are the ItemsSource's items. Edits go to the first column, through its CellEditingTemplate.
    /// </summary>
    public class DataGrid : Control
    {
        private IEnumerable _itemsSource;
        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private bool _selecting;
        private FrameworkElement _editingElement;

        public DataGrid()
        {
            Columns = new ObservableCollection<DataGridColumn>();
            _selectedItems.CollectionChanged += (sender, e) => RaiseSelectionChanged();
        }

        public ObservableCollection<DataGridColumn> Columns { get; private set; }
        public IList SelectedItems { get { return _selectedItems; } }
        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler<DataGridBeginningEditEventArgs> BeginningEdit;
        public event EventHandler<DataGridCellEditEndedEventArgs> CellEditEnded;

        public object SelectedItem
        {
            get { return _selectedItems.Count > 0 ? _selectedItems[0] : null; }
            set { Select(value == null ? new object[0] : new object[] { value }); }
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (_itemsSource is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)_itemsSource).CollectionChanged -= ItemsChanged;
                }
                _itemsSource = value;
                if (value is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)value).CollectionChanged += ItemsChanged;
                }
                ItemsChanged(this, null);
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.OfType<FrameworkElement>(new object[] { _editingElement }); }
        }

        /// <summary>
        /// Replaces the selection, raising SelectionChanged once.
        /// </summary>
        internal void Select(IEnumerable<object> items)
        {
            _selecting = true;
            _selectedItems.Clear();
            foreach (object item in items)
            {
                _selectedItems.Add(item);
            }
            _selecting = false;
            RaiseSelectionChanged();
        }

        private void RaiseSelectionChanged()
        {
            if (!_selecting && SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs());
            }
        }

        // Selected items that leave the ItemsSource drop out of the selection.
        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_selectedItems.Count == 0)
            {
                return;
            }
            List<object> items = _itemsSource == null ? new List<object>() : _itemsSource.Cast<object>().ToList();
            if (_selectedItems.Any(item => !items.Contains(item)))
            {
                Select(_selectedItems.Where(item => items.Contains(item)).ToList());
            }
        }

        public bool BeginEdit()
        {
            // Only the first column is ever edited here, and only when it is a template column.
            // Silverlight's DataGrid edits the current cell in whichever editable column it is in,
            // text columns included.
            DataGridTemplateColumn column = Columns.FirstOrDefault() as DataGridTemplateColumn;
            object item = SelectedItem;
            if (_editingElement != null || item == null || column == null || column.IsReadOnly || column.CellEditingTemplate == null)
            {
                return false;
            }
            if (BeginningEdit != null)
            {
                BeginningEdit(this, new DataGridBeginningEditEventArgs());
            }
            _editingElement = (FrameworkElement)column.CellEditingTemplate.LoadContent();
            _editingElement.DataContext = item;
            AddChild(_editingElement);
            if (_editingElement is Control)
            {
                ((Control)_editingElement).Focus();
            }
            return true;
        }

        /// <summary>
        /// Writes the editing element's bindings to the row and ends the edit.
        /// </summary>
        public bool CommitEdit()
        {
            FrameworkElement editing = _editingElement;
            if (editing == null)
            {
                return true;
            }
            editing.UpdateSources();
            if (FocusManager.Focused == editing)
            {
                Focus();
            }
            _editingElement = null;
            RemoveChild(editing);
            if (CellEditEnded != null)
            {
                CellEditEnded(this, new DataGridCellEditEndedEventArgs());
            }
            return true;
        }

        // Enter commits an edit, F2 begins one.
        internal override void OnKeyDown(KeyEventArgs e)
        {
            // Enter only commits here, whereas Silverlight's DataGrid also moves the current cell
            // one row down.
            if (e.Key == Key.Enter && _editingElement != null)
            {
                e.Handled = CommitEdit();
            }
            else if (e.Key == Key.F2)
            {
                e.Handled = BeginEdit();
            }
        }
    }
}
