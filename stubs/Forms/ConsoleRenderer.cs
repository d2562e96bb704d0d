// Stand-in for the Xamarin.Forms Android renderers: shows a page as text. Buttons, entries,
// switches, pickers, steppers, sliders, tabs and tappable labels and images get numbers; rows of
// lists get row numbers. Host turns typed lines into actions on the numbered elements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs
{
    /// <summary>
    /// Turns a Xamarin.Forms page into plain text lines instead of drawing native views. Render
    /// clears Controls and Rows, then walks the page. A navigation page shows its current page. A
    /// tabbed page lists its children as numbered tabs and then shows the current one. A content
    /// page shows its title, or its type name when the title is blank, followed by its content.
    /// RenderView picks each view's text by its type and gives no lines for null or hidden views.
    /// Each number printed in brackets or after "row" is that element's 1-based position in
    /// Controls or Rows, so it holds only until the next Render renumbers them.
    /// </summary>
    internal sealed class ConsoleRenderer
    {
        /// <summary>
        /// A numbered element: a view, a tab of a tab view (Tab set) or a page of a tabbed page.
        /// </summary>
        internal sealed class Control
        {
            public Element Element;
            public string Text;
            public int Tab = -1;
        }

        /// <summary>
        /// A numbered row of an SfListView or a ListView.
        /// </summary>
        internal sealed class RowRef
        {
            public View List;
            public int Index;
        }

        public List<Control> Controls { get; } = new List<Control>();

        public List<RowRef> Rows { get; } = new List<RowRef>();

        /// <summary>
        /// The page as lines of text; numbers the controls and rows anew.
        /// </summary>
        public List<string> Render(Page page)
        {
            Controls.Clear();
            Rows.Clear();
            var lines = new List<string>();
            if (page == null)
            {
                lines.Add("(no page)");
            }
            else
            {
                RenderPage(page, lines);
            }
            return lines;
        }

        private void RenderPage(Page page, List<string> lines)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    RenderPage(navigationPage.CurrentPage, lines);
                    return;
                case TabbedPage tabbedPage:
                    AddTitle(tabbedPage, lines);
                    var tabs = new List<string>();
                    foreach (var child in tabbedPage.Children)
                    {
                        string title = child.Title?.Trim();
                        tabs.Add($"[{AddControl(tabbedPage, title)}] " + (child == tabbedPage.CurrentPage ? $"*{title}*" : title));
                    }
                    lines.Add("tabs: " + string.Join("  ", tabs));
                    if (tabbedPage.CurrentPage != null)
                    {
                        RenderPage(tabbedPage.CurrentPage, lines);
                    }
                    return;
                case ContentPage contentPage:
                    AddTitle(contentPage, lines);
                    lines.AddRange(RenderView(contentPage.Content));
                    return;
                default:
                    AddTitle(page, lines);
                    return;
            }
        }

        private static void AddTitle(Page page, List<string> lines)
        {
            string title = string.IsNullOrWhiteSpace(page.Title) ? page.GetType().Name : page.Title.Trim();
            lines.Add($"== {title} ==");
        }

        private int AddControl(Element element, string text, int tab = -1)
        {
            Controls.Add(new Control { Element = element, Text = text, Tab = tab });
            return Controls.Count;
        }

        private int AddRow(View list, int index)
        {
            Rows.Add(new RowRef { List = list, Index = index });
            return Rows.Count;
        }

        private List<string> RenderView(View view)
        {
            var lines = new List<string>();
            if (view == null || !view.IsVisible)
            {
                return lines;
            }

            switch (view)
            {
                case SfListView list:
                    lines.AddRange(RenderView(list.HeaderView));
                    for (int i = 0; i < list.Rows.Count; i++)
                    {
                        int number = AddRow(list, i);
                        lines.Add($"row {number}: " + OneLine(RenderView(list.Rows[i].View)));
                    }
                    if (list.Rows.Count == 0)
                    {
                        lines.Add("(no rows)");
                    }
                    break;
                case SfTabView tabView:
                    var titles = new List<string>();
                    for (int i = 0; i < tabView.Items.Count; i++)
                    {
                        string title = tabView.Items[i].Title;
                        titles.Add($"[{AddControl(tabView, title, i)}] " + (i == tabView.SelectedIndex ? $"*{title}*" : title));
                    }
                    lines.Add("tabs: " + string.Join("  ", titles));
                    lines.AddRange(RenderView(tabView.SelectedItem?.Content));
                    break;
                case ListView listView:
                    var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        int number = AddRow(listView, i);
                        lines.Add($"row {number}: " + OneLine(RenderCell(cells[i])));
                    }
                    break;
                case ScrollView scrollView:
                    lines.AddRange(RenderView(scrollView.Content));
                    break;
                case ContentView contentView:
                    lines.AddRange(RenderView(contentView.Content));
                    break;
                case Grid grid:
                    // Unlike the Android renderer, which places children by row, column and their
                    // spans, this groups children by row index alone and orders each row by
                    // column, ignoring spans, sizes and overlap.
                    foreach (var row in grid.Children.GroupBy(Grid.GetRow).OrderBy(group => group.Key))
                    {
                        lines.AddRange(RenderSideBySide(row.OrderBy(Grid.GetColumn)));
                    }
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    lines.AddRange(RenderSideBySide(stack.Children));
                    break;
                case Layout layout:
                    foreach (var child in ((ILayoutController)layout).Children.OfType<View>())
                    {
                        lines.AddRange(RenderView(child));
                    }
                    break;
                case Label label:
                    string text = label.Text ?? label.FormattedText?.ToString() ?? string.Empty;
                    if (IsTappable(label))
                    {
                        lines.Add($"[{AddControl(label, text)}] {text}");
                    }
                    else if (text.Length > 0)
                    {
                        lines.AddRange(text.Replace("\r", string.Empty).Split('\n'));
                    }
                    break;
                case Button button:
                    lines.Add($"[{AddControl(button, button.Text)}] {button.Text}" + Disabled(button));
                    break;
                case Entry entry:
                    string placeholder = string.IsNullOrEmpty(entry.Placeholder) ? string.Empty : $" ({entry.Placeholder})";
                    lines.Add($"[{AddControl(entry, entry.Text)}] entry{placeholder}: {entry.Text}" + Disabled(entry));
                    break;
                case Switch toggle:
                    lines.Add($"[{AddControl(toggle, null)}] switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle));
                    break;
                case Picker picker:
                    string name = string.IsNullOrEmpty(picker.Title) ? "picker" : picker.Title;
                    string selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-";
                    lines.Add($"[{AddControl(picker, name)}] {name}: {selected}  (choose: {string.Join(" | ", picker.Items)})" + Disabled(picker));
                    break;
                case Stepper stepper:
                    lines.Add($"[{AddControl(stepper, null)}] stepper: {stepper.Value} (+ or - or a value, {stepper.Minimum} to {stepper.Maximum})" + Disabled(stepper));
                    break;
                case Slider slider:
                    lines.Add($"[{AddControl(slider, null)}] slider: {slider.Value} ({slider.Minimum} to {slider.Maximum})" + Disabled(slider));
                    break;
                case Image image:
                    string source = "image: " + SourceText(image.Source);
                    lines.Add(IsTappable(image) ? $"[{AddControl(image, null)}] {source}" : source);
                    break;
                case WebView webView:
                    lines.AddRange(WebText(webView.Source));
                    break;
                case ProgressBar progressBar:
                    lines.Add($"progress: {progressBar.Progress * 100:0}%");
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        lines.Add("(working...)");
                    }
                    break;
                case BoxView _:
                    break;
                default:
                    lines.Add($"({view.GetType().Name})");
                    break;
            }
            return lines;
        }

        /// <summary>
        /// Views side by side: on one line when each takes at most one, else one after another.
        /// </summary>
        private List<string> RenderSideBySide(IEnumerable<View> views)
        {
            var parts = views.Select(RenderView).Where(part => part.Count > 0).ToList();
            if (parts.All(part => part.Count == 1))
            {
                return parts.Count == 0 ? new List<string>() : new List<string> { string.Join("  ", parts.Select(part => part[0])) };
            }
            return parts.SelectMany(part => part).ToList();
        }

        private List<string> RenderCell(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return new List<string> { string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " - " + textCell.Detail };
                case ViewCell viewCell:
                    return RenderView(viewCell.View);
                default:
                    return new List<string> { cell.BindingContext?.ToString() ?? string.Empty };
            }
        }

        private static string OneLine(List<string> lines) => string.Join(" ", lines.Where(line => line.Length > 0));

        private static string Disabled(VisualElement element) => element.IsEnabled ? string.Empty : " (disabled)";

        private static bool IsTappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>
        /// Files and addresses by name; a stream by the resource name it reads, when it has one.
        /// </summary>
        private static string SourceText(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return "(none)";
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case StreamImageSource stream:
                    object target = stream.Stream?.Target;
                    string name = target?.GetType().GetFields().Where(field => field.FieldType == typeof(string)).Select(field => (string)field.GetValue(target)).FirstOrDefault(value => value != null);
                    return name ?? "(stream)";
                default:
                    return source.ToString();
            }
        }

        /// <summary>
        /// A web view by its address, or the text of its HTML, a line a block.
        /// </summary>
        private static IEnumerable<string> WebText(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url:
                    // A URL source is not loaded, as an Android WebView would load it; only its
                    // address is shown.
                    return new[] { "web page: " + url.Url };
                case HtmlWebViewSource html:
                    string text = Regex.Replace(html.Html ?? string.Empty, @"<(script|style|head)\b.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    text = Regex.Replace(text, @"<(br|/p|/div|/h\d|/li|/tr|/title)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
                    text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
                    return text.Split('\n').Select(line => Regex.Replace(line, @"\s+", " ").Trim()).Where(line => line.Length > 0);
                default:
                    return Array.Empty<string>();
            }
        }
    }
}
