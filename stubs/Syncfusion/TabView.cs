// Stand-in for Syncfusion.XForms.TabView (the tab control, not served here): a small working
// replacement on Xamarin.Forms views. The console renderer shows the tab titles and only the
// selected tab's content, and selects a tab when its title is tapped.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SfTabView : View
    {
        public SfTabView()
        {
            Items.CollectionChanged += Items_CollectionChanged;
        }

        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();

        public int SelectedIndex { get; set; }

        /// <summary>
        /// How many titles the header shows at once.
        /// </summary>
        public int VisibleHeaderCount { get; set; }

        /// <summary>
        /// The tab whose content shows, or null when SelectedIndex is out of range.
        /// </summary>
        internal SfTabItem SelectedItem => SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
            {
                SetInheritedBindingContext(item, BindingContext);
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (SfTabItem item in e.OldItems)
                {
                    item.Parent = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (SfTabItem item in e.NewItems)
                {
                    item.Parent = this;
                }
            }
        }
    }

    /// <summary>
    /// One tab: its title and the view it shows. The content shares the tab view's binding
    /// context.
    /// </summary>
    public class SfTabItem : Element
    {
        private View _content;

        public string Title { get; set; }

        public View Content
        {
            get => _content;
            set
            {
                if (_content != null)
                {
                    _content.Parent = null;
                }
                _content = value;
                if (_content != null)
                {
                    _content.Parent = this;
                }
            }
        }

        public Color TitleFontColor { get; set; }

        public double TitleFontSize { get; set; }

        public FontAttributes TitleFontAttributes { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_content != null)
            {
                SetInheritedBindingContext(_content, BindingContext);
            }
        }
    }
}
