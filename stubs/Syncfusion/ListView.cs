// Stand-in for Syncfusion.ListView.XForms (the list control, not served here): a small working
// replacement on Xamarin.Forms views. Rows are made from ItemTemplate for each item of
// ItemsSource and follow its collection changes; the header comes from HeaderTemplate. The
// console renderer shows the rows and taps and drags them (TapRow, DragRow).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// A list of rows, one per item of <see cref="ItemsSource"/>, that can be tapped and, when
    /// <see cref="DragStartMode"/> allows, dragged to another place.
    /// </summary>
    public class SfListView : View
    {
        internal sealed class Row
        {
            public object Item;
            public Cell Cell;
            public View View;
        }

        private IEnumerable _itemsSource;
        private DataTemplate _itemTemplate;
        private DataTemplate _headerTemplate;
        private List<Row> _rows = new List<Row>();

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<ItemDraggingEventArgs> ItemDragging;
        public event EventHandler<ItemDisappearingEventArgs> ItemDisappearing;

        /// <summary>
        /// The items; when it raises collection changes, the rows follow them.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= ItemsSource_CollectionChanged;
                }
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += ItemsSource_CollectionChanged;
                }
                UpdateRows(true);
            }
        }

        /// <summary>
        /// Makes each row: a ViewCell or a View, whose binding context is the row's item.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                UpdateRows(true);
            }
        }

        /// <summary>
        /// Makes the view above the rows; it shares the list's binding context.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get => _headerTemplate;
            set
            {
                _headerTemplate = value;
                if (HeaderView != null)
                {
                    HeaderView.Parent = null;
                }
                HeaderView = value?.CreateContent() as View;
                if (HeaderView != null)
                {
                    HeaderView.Parent = this;
                }
            }
        }

        /// <summary>
        /// The item of the row last tapped, until it is set otherwise.
        /// </summary>
        public object SelectedItem { get; set; }

        public DragStartMode DragStartMode { get; set; }

        public DragDropController DragDropController { get; } = new DragDropController();

        /// <summary>
        /// The items in the order the rows show them.
        /// </summary>
        public Syncfusion.DataSource.DataSource DataSource { get; } = new Syncfusion.DataSource.DataSource();

        internal View HeaderView { get; private set; }

        internal IReadOnlyList<Row> Rows => _rows;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (HeaderView != null)
            {
                SetInheritedBindingContext(HeaderView, BindingContext);
            }
        }

        /// <summary>
        /// A tap on a row: raises ItemTapped, then selects the row's item.
        /// </summary>
        internal void TapRow(int index)
        {
            object item = _rows[index].Item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
            if (!Equals(SelectedItem, item))
            {
                SelectedItem = item;
                SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
            }
        }

        /// <summary>
        /// A hold on row <paramref name="oldIndex"/> and a drop at <paramref name="newIndex"/>:
        /// raises ItemDragging for the start and the drop, then moves the row, and the item in
        /// the source too when DragDropController.UpdateSource is set. Only for lists whose
        /// DragStartMode is not None.
        /// </summary>
        internal void DragRow(int oldIndex, int newIndex)
        {
            object item = _rows[oldIndex].Item;
            ItemDragging?.Invoke(this, new ItemDraggingEventArgs(DragAction.Start, item, oldIndex, oldIndex));
            ItemDragging?.Invoke(this, new ItemDraggingEventArgs(DragAction.Drop, item, oldIndex, newIndex));
            if (oldIndex == newIndex)
            {
                return;
            }

            if (DragDropController.UpdateSource && _itemsSource is IList source)
            {
                var move = source.GetType().GetMethod("Move", new[] { typeof(int), typeof(int) });
                if (move != null)
                {
                    move.Invoke(source, new object[] { oldIndex, newIndex });
                }
                else
                {
                    source.RemoveAt(oldIndex);
                    source.Insert(newIndex, item);
                }
                if (!(source is INotifyCollectionChanged))
                {
                    UpdateRows(false);
                }
            }
            else
            {
                Row row = _rows[oldIndex];
                _rows.RemoveAt(oldIndex);
                _rows.Insert(newIndex, row);
                DataSource.MoveItem(oldIndex, newIndex);
            }
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateRows(false);
        }

        /// <summary>
        /// Brings the rows in line with the source. Rows of items still there are kept unless
        /// <paramref name="rebuild"/>; rows of items that left raise ItemDisappearing.
        /// </summary>
        private void UpdateRows(bool rebuild)
        {
            List<object> items = _itemsSource?.Cast<object>().ToList() ?? new List<object>();
            var oldRows = new List<Row>(_rows);
            DataSource.SetItems(items);
            if (rebuild)
            {
                foreach (var row in oldRows)
                {
                    Detach(row);
                }
                oldRows.Clear();
            }

            var rows = new List<Row>();
            foreach (var item in items)
            {
                int kept = oldRows.FindIndex(row => SameItem(row.Item, item));
                if (kept >= 0)
                {
                    rows.Add(oldRows[kept]);
                    oldRows.RemoveAt(kept);
                }
                else
                {
                    rows.Add(CreateRow(item));
                }
            }
            _rows = rows;

            foreach (var row in oldRows)
            {
                Detach(row);
                ItemDisappearing?.Invoke(this, new ItemDisappearingEventArgs(row.Item));
            }
        }

        private Row CreateRow(object item)
        {
            var template = _itemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : _itemTemplate;
            object content = template?.CreateContent();
            var row = new Row { Item = item };
            if (content is ViewCell cell)
            {
                row.Cell = cell;
                cell.BindingContext = item;
                cell.Parent = this;
                row.View = cell.View;
            }
            else
            {
                row.View = content as View ?? new Label { Text = item?.ToString() };
                row.View.BindingContext = item;
                row.View.Parent = this;
            }
            return row;
        }

        /// <summary>
        /// Rows belong to item instances; values and strings match by value.
        /// </summary>
        private static bool SameItem(object a, object b)
        {
            return a is ValueType || a is string ? Equals(a, b) : ReferenceEquals(a, b);
        }

        private static void Detach(Row row)
        {
            if (row.Cell != null)
            {
                row.Cell.Parent = null;
            }
            else
            {
                row.View.Parent = null;
            }
        }
    }

    /// <summary>
    /// Whether rows are dragged and how a drag begins.
    /// </summary>
    public enum DragStartMode
    {
        None,
        OnHold
    }

    public enum DragAction
    {
        Start,
        Drop
    }

    public class DragDropController
    {
        /// <summary>
        /// When true, a drop moves the item in the items source as well as in the list.
        /// </summary>
        public bool UpdateSource { get; set; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }
    }

    public class ItemDisappearingEventArgs : EventArgs
    {
        public ItemDisappearingEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        public object ItemData { get; }
    }

    public class ItemDraggingEventArgs : EventArgs
    {
        public ItemDraggingEventArgs(DragAction action, object itemData, int oldIndex, int newIndex)
        {
            Action = action;
            ItemData = itemData;
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public DragAction Action { get; }

        public object ItemData { get; }

        /// <summary>
        /// The row the item was dragged from.
        /// </summary>
        public int OldIndex { get; }

        /// <summary>
        /// The row the item is dropped at; the same as <see cref="OldIndex"/> at the start.
        /// </summary>
        public int NewIndex { get; }
    }

    /// <summary>
    /// Raised when a tap changes the selected item.
    /// </summary>
    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }
}
