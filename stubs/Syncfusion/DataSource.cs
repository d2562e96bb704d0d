// Stand-in for Syncfusion.DataSource (the view of a list's items, not served here): a small
// working replacement holding the items in the order the list shows them.
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.DataSource
{
    /// <summary>
    /// How the view follows changes of the items' properties. The stand-in neither sorts nor
    /// groups, so both modes show the items in source order.
    /// </summary>
    public enum LiveDataUpdateMode
    {
        Default,
        AllowDataShaping
    }

    /// <summary>
    /// The items of a list in display order.
    /// </summary>
    public class DataSource
    {
        private readonly List<object> _items = new List<object>();

        public LiveDataUpdateMode LiveDataUpdateMode { get; set; }

        /// <summary>
        /// The items as shown, first row first.
        /// </summary>
        public IList Items => _items.AsReadOnly();

        internal void SetItems(IEnumerable<object> items)
        {
            _items.Clear();
            _items.AddRange(items);
        }

        internal void MoveItem(int oldIndex, int newIndex)
        {
            object item = _items[oldIndex];
            _items.RemoveAt(oldIndex);
            _items.Insert(newIndex, item);
        }
    }
}
