// The example's screen: prints what the app's top page shows, numbering each element, and carries
// out the user's touches on those elements as the Android renderers pass them to Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Lottie.Forms;
using Sharpnado.Tabs;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.PopupLayout;
using VelriVik.Mobile.Ads.Common.Shared.Renderers;
using Xamarin.Forms;

namespace Example
{
    /// <summary>
    /// Every Print rebuilds the numbered element list, and Tap, Type, Pick, Toggle and Swipe look
    /// numbers up in the list from the latest Print, so a number is only meaningful for the screen
    /// that was printed last.
    /// </summary>
    internal sealed class Screen
    {
        /// <summary>
        /// Maps an icon-font character to the name of the constant that holds it.
        /// </summary>
        private readonly Dictionary<char, string> _glyphs;
        /// <summary>
        /// Element numbered n sits at index n minus 1; entries are Forms elements, toolbar items,
        /// plain header objects, or the Tab, Row and Item records for targets that are not
        /// elements.
        /// </summary>
        private readonly List<object> _elements = new List<object>();
        /// <summary>
        /// Open popups met during the walk; their contents are printed after the page, so they
        /// appear at the end of the text.
        /// </summary>
        private readonly List<SfPopupLayout> _popups = new List<SfPopupLayout>();
        /// <summary>
        /// Views built from item templates, per ItemsView and keyed by item, kept from one Print to
        /// the next so that an item keeps the same view and whatever state it holds; the weak table
        /// lets a discarded ItemsView be collected.
        /// </summary>
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private StringBuilder _text;

        /// <summary>
        /// Icon-font glyphs print as {Name}, named by the constants of the given classes (and their
        /// nested classes) that hold them.
        /// </summary>
        public Screen(params Type[] glyphClasses)
        {
            // Takes each given class's public nested types and then the class itself, keeps public
            // static constants holding one character and keys on that character; the class is
            // appended last, so when a nested constant and the class's own constant share a glyph,
            // the nested one's name wins.
            _glyphs = glyphClasses.SelectMany(type => type.GetNestedTypes().Append(type))
                                  .SelectMany(type => type.GetFields(BindingFlags.Public | BindingFlags.Static))
                                  .Where(field => field.IsLiteral && field.GetRawConstantValue() is string glyph && glyph.Length == 1)
                                  .GroupBy(field => ((string)field.GetRawConstantValue())[0])
                                  .ToDictionary(group => group.Key, group => group.First().Name);
        }

        #region Printing

        public string Print(Application application)
        {
            _elements.Clear();
            _popups.Clear();
            _text = new StringBuilder();
            // The topmost modal page comes first; with no modal pages it is the main page, and
            // with no main page the result is "(no page)".
            var page = application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
            // Descends to the page actually shown: a NavigationPage to its current page, a
            // FlyoutPage to its detail, and a tabbed MultiPage to its selected child after each
            // child is listed as a tab.
            while (page != null)
            {
                switch (page)
                {
                    case NavigationPage navigationPage:
                        page = navigationPage.CurrentPage;
                        continue;
                    case FlyoutPage flyoutPage:
                        page = flyoutPage.Detail;
                        continue;
                    case MultiPage<Page> multiPage:
                        foreach (var child in multiPage.Children)
                        {
                            // Tabs are numbered at depth zero before anything on the page, e.g. "1
                            // [tab Home] (selected)".
                            Add(new Tab(multiPage, child), 0, $"[tab {child.Title}]" + (child == multiPage.CurrentPage ? " (selected)" : ""));
                        }

                        page = multiPage.CurrentPage;
                        continue;
                }

                break;
            }

            if (page == null)
            {
                return "(no page)\n";
            }

            // Inserted at the front after the tab lines were added, so the page title heads the
            // text though the tabs were numbered first.
            _text.Insert(0, $"== {page.Title ?? page.GetType().Name} ==\n");
            foreach (var item in page.ToolbarItems)
            {
                Add(item, 0, $"[toolbar {item.Text}]");
            }

            var titleView = NavigationPage.GetTitleView(page);
            if (titleView != null)
            {
                Walk(titleView, 0);
            }

            if (page is ContentPage contentPage && contentPage.Content != null)
            {
                Walk(contentPage.Content, 0);
            }

            // A copy is walked because walking a popup's view can add to _popups while the loop
            // runs.
            foreach (var popup in _popups.ToList())
            {
                _text.AppendLine("-- popup --");
                Walk(popup.PopupView, 0);
            }

            return _text.ToString();
        }

        private void Walk(Element element, int depth)
        {
            // An invisible element is skipped together with everything under it, so none of it
            // gets a number.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            switch (element)
            {
                // Nothing inside the popup layout is walked here; an open popup's view is only
                // printed after the page.
                case SfPopupLayout popup:
                    if (popup.IsOpen && popup.PopupView != null)
                    {
                        _popups.Add(popup);
                    }

                    return;
                case ListView listView:
                    WalkListView(listView, depth);
                    return;
                case ItemsView itemsView:
                    WalkItemsView(itemsView, depth);
                    return;
            }

            // A Label "Save" with a tap recogniser prints "Save (tap)", a bare Frame with one
            // prints "[tap]", and a Frame without one prints nothing and takes no number.
            var tappable = !(element is TabItem) && GetTapRecognizers(element).Any();
            var text = Describe(element);
            text = text == null ? (tappable ? "[tap]" : null) : text + (tappable ? " (tap)" : "");
            if (text != null)
            {
                Add(element, depth, text);
                // Only printed elements indent their children, so layouts that print nothing pass
                // their depth straight through and nesting of containers does not show.
                depth++;
            }

            // A tab item or chart is printed as one line, and the views inside it are not listed.
            if (element is TabItem || element is SfChart)
            {
                return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, depth);
            }
        }

        private void WalkListView(ListView listView, int depth)
        {
            WalkHeader(listView.Header, depth);
            // The templated items are the cells the ListView has built for its rows, walked in row
            // order.
            var rows = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            for (var i = 0; i < rows.Count; i++)
            {
                var cell = rows[i];
                // A row counts as selected when its cell's binding context equals the list's
                // SelectedItem.
                var selected = listView.SelectedItem != null && Equals(cell.BindingContext, listView.SelectedItem) ? " (selected)" : "";
                // A TextCell "Milk" with no detail prints "- Milk" once the trailing space is
                // trimmed, or "- (selected) Milk" when selected.
                Add(new Row(listView, i, cell), depth, "-" + selected + (cell is TextCell textCell ? $" {textCell.Text} {textCell.Detail}".TrimEnd() : ""));
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    Walk(viewCell.View, depth + 1);
                }
            }

            WalkHeader(listView.Footer, depth);
        }

        private void WalkItemsView(ItemsView itemsView, int depth)
        {
            var structured = itemsView as StructuredItemsView;
            WalkHeader(structured?.Header, depth);
            // A null ItemsSource is treated as an empty list, which shows the EmptyView.
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (itemsView is CarouselView carouselView)
            {
                // Only the carousel's current item is printed, or nothing when CurrentItem is not
                // among the items.
                items = items.Where(item => Equals(item, carouselView.CurrentItem)).Take(1).ToList();
            }

            if (items.Count == 0)
            {
                WalkHeader(itemsView.EmptyView, depth);
            }

            // Views from the previous Print are reused for items still present; the map is
            // replaced at the end, so views of items that disappeared are dropped.
            var previous = _itemViews.GetOrCreateValue(itemsView);
            var views = new Dictionary<object, View>();
            foreach (var item in items)
            {
                if (!previous.TryGetValue(item, out var view))
                {
                    // A DataTemplateSelector picks a template per item; a plain template serves
                    // every item.
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    var content = template?.CreateContent();
                    // A template may create a View or a ViewCell; anything else, or no template,
                    // gives a Label showing the item's ToString.
                    view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    // Setting the ItemsView as parent lets Tap and Swipe climb from anything in
                    // the item up to its list or carousel.
                    view.Parent = itemsView;
                }

                // Recorded even when invisible, so the view and its state survive until the item
                // leaves the list.
                views[item] = view;
                if (!view.IsVisible)
                {
                    continue;
                }

                // Covers both single selection and multiple selection, where the item only has to
                // be among SelectedItems.
                var selected = itemsView is SelectableItemsView selectable && (Equals(selectable.SelectedItem, item) || selectable.SelectedItems?.Contains(item) == true);
                Add(new Item(itemsView, item), depth, selected ? "- (selected)" : "-");
                Walk(view, depth + 1);
            }

            // Stores only the views of the items walked this time.
            _itemViews.AddOrUpdate(itemsView, views);
            WalkHeader(structured?.Footer, depth);
        }

        /// <summary>
        /// A header or footer that is a view is walked; any other non-null object prints its
        /// ToString and takes a number, but a tap on it finds nothing to handle it.
        /// </summary>
        private void WalkHeader(object header, int depth)
        {
            if (header is View view)
            {
                Walk(view, depth);
            }
            else if (header != null)
            {
                Add(header, depth, header.ToString());
            }
        }

        private string Describe(Element element)
        {
            // The suffix is added to controls the user can act on, not to labels, images or
            // charts.
            var disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    // Formatted text is preferred when set; a label that is blank or whitespace
                    // prints nothing and takes no number.
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrWhiteSpace(text) ? null : OneLine(text);
                case Entry entry:
                    // An empty entry with placeholder "Email" prints "[entry (Email)]", and one
                    // holding "bob" prints "[entry bob]".
                    return $"[entry{Input(entry.Text, entry.Placeholder)}]" + disabled;
                case Editor editor:
                    return $"[editor{Input(editor.Text, editor.Placeholder)}]" + disabled;
                case Button button:
                    return $"[button {OneLine(button.Text)}]" + disabled;
                case ImageButton imageButton:
                    return $"[image button {Source(imageButton.Source)}]" + disabled;
                case Switch @switch:
                    return $"[switch {(@switch.IsToggled ? "on" : "off")}]" + disabled;
                case CheckBox checkBox:
                    return (checkBox.IsChecked ? "[x]" : "[ ]") + disabled;
                case Picker picker:
                    var choices = string.Join(" | ", Enumerable.Range(0, picker.Items.Count).Select(i => picker.Items[i]));
                    // Title "Size", items S, M and L with index 1 print "[picker Size: M] (S | M |
                    // L)"; an index of -1 or past the end shows "-".
                    return $"[picker{Input(picker.Title, null)}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")}] ({choices})" + disabled;
                case DatePicker datePicker:
                    return $"[date {datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}]" + disabled;
                case TimePicker timePicker:
                    // Hours and minutes of the time of day, e.g. 14:05.
                    return $"[time {timePicker.Time:hh\\:mm}]" + disabled;
                case ActivityIndicator activityIndicator:
                    // An idle indicator prints nothing and takes no number.
                    return activityIndicator.IsRunning ? "[busy]" : null;
                case Image image:
                    return $"[image {Source(image.Source)}]";
                case TabItem tab:
                    return $"[tab {Source(tab.IconImageSource)}]" + (tab.IsSelected ? " (selected)" : "");
                case SfChart chart:
                    // Each series prints its label and then x=y pairs with y rounded to at most
                    // two decimals, so 3.456 shows as 3.46 and 4 as 4.
                    var series = chart.Series.Select(s => $"{s.Label}: " + string.Join(", ", s.GetDataPoints().Select(p => $"{p.XValue}={p.YValue:0.##}")));
                    return $"[chart {chart.Title?.Text}] " + string.Join("; ", series);
                case AdMobView ad:
                    return $"[ad {ad.AdUnitId}]";
                case AnimationView animation:
                    return $"[animation {animation.Animation} {(animation.IsAnimating ? "playing" : "stopped")}]";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Text wins over the placeholder, the placeholder shows in parentheses, and with neither
        /// the result is empty.
        /// </summary>
        private string Input(string text, string placeholder) =>
            !string.IsNullOrEmpty(text) ? " " + OneLine(text) : string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})";

        /// <summary>
        /// Carriage returns are dropped and line feeds become " / ", so "a\r\nb" prints "a / b";
        /// characters in the private-use range U+E000 to U+F8FF, where icon fonts put their glyphs,
        /// print as {Name} when a constant holds them and as {U+XXXX} otherwise.
        /// </summary>
        private string OneLine(string text) =>
            string.Concat((text ?? "").Replace("\r", "").Replace("\n", " / ").Select(c => c < '\ue000' || c > '\uf8ff' ? c.ToString() : "{" + (_glyphs.TryGetValue(c, out var name) ? name : $"U+{(int)c:X4}") + "}"));

        /// <summary>
        /// Describes an image source in a few characters: the file name, the full address, the
        /// glyph, or "picture" for a stream; anything else, or a file or address left empty, prints
        /// "-".
        /// </summary>
        private string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file when !string.IsNullOrEmpty(file.File):
                    return file.File;
                case UriImageSource uri when uri.Uri != null:
                    return uri.Uri.ToString();
                case FontImageSource font:
                    return OneLine(font.Glyph);
                case StreamImageSource _:
                    return "picture";
                default:
                    return "-";
            }
        }

        private void Add(object element, int depth, string text)
        {
            _elements.Add(element);
            // The number is the new count, so numbering starts at 1; each depth level indents by
            // two spaces, e.g. the seventh element at depth 2 prints "    7 " before its text.
            _text.Append(' ', depth * 2).Append(_elements.Count).Append(' ').AppendLine(text);
        }

        #endregion

        #region Touches

        /// <summary>
        /// A tap reaches the element, or else the nearest one around it that takes taps, as a touch
        /// does on Android.
        /// </summary>
        public string Tap(int number)
        {
            // Records and toolbar items are handled first, since they are not elements with
            // parents to climb.
            var target = Find(number);
            switch (target)
            {
                case ToolbarItem toolbarItem:
                    ((IMenuItemController)toolbarItem).Activate();
                    return null;
                case Tab tab:
                    // Selecting the child page is what switching tabs does.
                    tab.Pages.CurrentPage = tab.Page;
                    return null;
                case Row row:
                    // Raises the ListView's tap for that row index and cell.
                    row.ListView.NotifyRowTapped(row.Index, row.Cell);
                    return null;
                case Item item:
                    return Select(item);
                case null:
                    return $"there is no element {number}";
            }

            // Climbs from the element through its parents; the first disabled element met stops
            // the tap.
            for (var element = target as Element; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled)
                {
                    return $"{number} is disabled";
                }

                switch (element)
                {
                    // Buttons and image buttons are clicked through their controller, which raises
                    // Clicked and runs their command.
                    case IButtonController button:
                        button.SendClicked();
                        return null;
                    case Switch _:
                    case CheckBox _:
                        // A switch or check box is flipped by Toggle, which also reports when it
                        // is disabled.
                        return Toggle(number);
                }

                var recognizers = GetTapRecognizers(element).ToList();
                if (recognizers.Count > 0)
                {
                    // Every tap recogniser on that view fires with the view as sender; a view with
                    // none passes the tap on to its parent.
                    recognizers.ForEach(recognizer => recognizer.SendTapped((View)element));
                    return null;
                }

                // An item view built by WalkItemsView has its ItemsView as parent, so a tap
                // anywhere in the item selects that item through its binding context.
                if (element.Parent is ItemsView itemsView)
                {
                    return Select(new Item(itemsView, element.BindingContext));
                }

                // A ViewCell's view has the cell as parent, so the row is looked up among the rows
                // numbered in the last Print.
                var row = _elements.OfType<Row>().FirstOrDefault(x => x.Cell == element.Parent);
                if (row != null)
                {
                    row.ListView.NotifyRowTapped(row.Index, row.Cell);
                    return null;
                }
            }

            // Reached when no element up the chain is a button, switch, check box, tap target,
            // list item or row.
            return $"nothing at {number} takes a tap";
        }

        public string Type(int number, string text)
        {
            var target = Find(number);
            if (!(target is InputView input))
            {
                return target == null ? $"there is no element {number}" : $"{number} is not a text field";
            }

            if (!input.IsEnabled || input.IsReadOnly)
            {
                return $"{number} is read-only";
            }

            var controller = (IVisualElementController)input;
            // The text is set between gaining and losing focus, so code that reacts to focus and
            // unfocus sees the edit as it would from the keyboard.
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            input.Text = text;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            return null;
        }

        public string Pick(int number, string choice)
        {
            var target = Find(number);
            switch (target)
            {
                case Picker picker:
                    // The first choice matching case-insensitively wins, and -1 is the fallback
                    // when none matches.
                    var index = Enumerable.Range(0, picker.Items.Count).FirstOrDefault(i => string.Equals(picker.Items[i], choice, StringComparison.OrdinalIgnoreCase), -1);
                    if (index < 0)
                    {
                        return $"{number} has no choice \"{choice}\"";
                    }

                    picker.SelectedIndex = index;
                    return null;
                // Parsed with the invariant culture; any time of day in the text is dropped.
                case DatePicker datePicker when DateTime.TryParse(choice, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date):
                    datePicker.Date = date.Date;
                    return null;
                case TimePicker timePicker when TimeSpan.TryParse(choice, CultureInfo.InvariantCulture, out var time):
                    timePicker.Time = time;
                    return null;
                // Reached only when the guarded cases above failed to parse the text.
                case DatePicker _:
                case TimePicker _:
                    return $"\"{choice}\" is not a date or time (yyyy-MM-dd, HH:mm)";
                default:
                    return target == null ? $"there is no element {number}" : $"{number} is not a picker";
            }
        }

        public string Toggle(int number)
        {
            var target = Find(number);
            // Disabled is reported before the element's kind is checked, so a disabled entry also
            // answers "is disabled".
            if (target is VisualElement visual && !visual.IsEnabled)
            {
                return $"{number} is disabled";
            }

            switch (target)
            {
                case Switch @switch:
                    @switch.IsToggled = !@switch.IsToggled;
                    return null;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    return null;
                default:
                    return target == null ? $"there is no element {number}" : $"{number} is not a switch or check box";
            }
        }

        /// <summary>
        /// A swipe on a carousel's item, or on anything in it, moves the carousel to its next item
        /// (left) or its previous one (right); a looping carousel goes round.
        /// </summary>
        public string Swipe(int number, string direction)
        {
            var target = Find(number);
            // A carousel item's number refers to an Item record, whose ItemsView is the carousel
            // itself.
            var carouselView = (target as Item)?.View as CarouselView;
            // Other elements climb their parents; item views have the carousel as parent, so
            // anything inside an item reaches it.
            for (var element = target as Element; carouselView == null && element != null; element = element.Parent)
            {
                carouselView = element as CarouselView;
            }

            if (carouselView == null)
            {
                return target == null ? $"there is no element {number}" : $"{number} is not in a carousel";
            }

            if (!carouselView.IsEnabled || !carouselView.IsSwipeEnabled)
            {
                return $"{number} takes no swipe";
            }

            var count = carouselView.ItemsSource?.Cast<object>().Count() ?? 0;
            // Left moves to the next item and any other direction to the previous one.
            var position = carouselView.Position + (direction == "left" ? 1 : -1);
            if (carouselView.Loop && count > 0)
            {
                // With three items, left from position 2 gives 3, which wraps to 0, and right from
                // 0 gives -1, which wraps to 2.
                position = (position + count) % count;
            }

            // Without looping, a move past either end is refused; an empty carousel refuses every
            // move.
            if (position < 0 || position >= count)
            {
                return $"the carousel has no {(direction == "left" ? "next" : "previous")} item";
            }

            carouselView.Position = position;
            return null;
        }

        /// <summary>
        /// Numbers start at 1; zero, negatives and numbers past the last Print give null.
        /// </summary>
        private object Find(int number) => number >= 1 && number <= _elements.Count ? _elements[number - 1] : null;

        private static string Select(Item item)
        {
            // Lists that cannot select, including plain ItemsViews, report instead of selecting.
            if (!(item.View is SelectableItemsView selectable) || selectable.SelectionMode == SelectionMode.None)
            {
                return "the list takes no selection";
            }

            if (selectable.SelectionMode == SelectionMode.Multiple)
            {
                // In multiple mode a tap flips membership: Remove returns false when the item was
                // not selected, and then it is added.
                if (!selectable.SelectedItems.Remove(item.Value))
                {
                    selectable.SelectedItems.Add(item.Value);
                }
            }
            else
            {
                // In single mode the item is selected even if it already was.
                selectable.SelectedItem = item.Value;
            }

            return null;
        }

        /// <summary>
        /// Only views carry gesture recognisers; any other element has none.
        /// </summary>
        private static IEnumerable<TapGestureRecognizer> GetTapRecognizers(Element element) =>
            (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>() ?? Enumerable.Empty<TapGestureRecognizer>();

        #endregion

        /// <summary>
        /// Numbered target for a tab of a multi-page: the container and the child page to select.
        /// </summary>
        private sealed record Tab(MultiPage<Page> Pages, Page Page);

        /// <summary>
        /// Numbered target for a ListView row: the list, the row's index and its cell, as
        /// NotifyRowTapped takes them.
        /// </summary>
        private sealed record Row(ListView ListView, int Index, Cell Cell);

        /// <summary>
        /// Numbered target for an item of an ItemsView: the view and the item from its ItemsSource.
        /// </summary>
        private sealed record Item(ItemsView View, object Value);
    }
}
