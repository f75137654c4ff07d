// Stand-in for the phone's screen: what the running app shows (the current page, the popups and
// dialogs above it) as text, and the finger's taps, typing, swipes and the back button on it; a web
// view shows its address, and its page once opened (or the text of the HTML it was given).
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace LorneTix.Device
{
    internal static class Screen
    {
        /// <summary>The page the user sees: the top of the navigation, master-detail and modal stacks.</summary>
        public static Page CurrentPage()
        {
            var page = Application.Current?.MainPage;
            while (page != null)
            {
                var modal = page.Navigation.ModalStack.LastOrDefault();
                if (modal != null && modal != page)
                {
                    page = modal;
                    continue;
                }

                switch (page)
                {
                    case MasterDetailPage master:
                        page = master.IsPresented ? master.Master : master.Detail;
                        continue;
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        continue;
                    case TabbedPage tabs when tabs.CurrentPage != null:
                        page = tabs.CurrentPage;
                        continue;
                }

                return page;
            }

            return null;
        }

        private static IReadOnlyList<PopupPage> Popups()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            foreach (var popup in popups)
            {
                Platform.GetRenderer(popup);
            }

            return popups;
        }

        /// <summary>What the screen shows, top layer last: the page, its popups, then open dialogs.</summary>
        public static string Describe(List<object> dialogs)
        {
            var text = new StringBuilder();
            var page = CurrentPage();
            if (page == null)
            {
                return "(no page)" + Environment.NewLine;
            }

            text.AppendLine("page: " + Name(page) + (string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\""));
            Walk(page, 1, text);
            foreach (var popup in Popups())
            {
                text.AppendLine("popup: " + popup.GetType().Name);
                Walk(popup, 1, text);
            }

            foreach (var dialog in dialogs)
            {
                switch (dialog)
                {
                    case AlertArguments alert:
                        text.AppendLine("alert: " + alert.Title + " | " + alert.Message + " [" + alert.Accept + "]" + (alert.Cancel == null ? string.Empty : " [" + alert.Cancel + "]"));
                        break;
                    case ActionSheetArguments sheet:
                        text.AppendLine("sheet: " + sheet.Title + " " + string.Join(" ", new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(b => b != null).Select(b => "[" + b + "]")));
                        break;
                }
            }

            return text.ToString();
        }

        private static string Name(Page page) => page.GetType().Name;

        private static void Walk(Element element, int depth, StringBuilder text)
        {
            foreach (var child in Children(element))
            {
                if (child is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }

                var line = Line(child);
                if (line != null)
                {
                    text.Append(' ', depth * 2).AppendLine(line);
                }

                if (!(child is Cell) || line == null)
                {
                    Walk(child, depth, text);
                }
            }
        }

        /// <summary>The children shown on screen: a list's header, rows from their templates and footer, else the logical children.</summary>
        private static IEnumerable<Element> Children(Element element)
        {
            if (element is ListView list)
            {
                return new[] { list.Header }.OfType<View>().Concat(Cells(list)).Concat(new[] { list.Footer }.OfType<View>());
            }

            if (element is ViewCell cell)
            {
                return cell.View == null ? Enumerable.Empty<Element>() : new[] { cell.View };
            }

            if (element is ItemsView items && items.ItemsSource != null)
            {
                return ItemsViewContent(items);
            }

            return ((IElementController)element).LogicalChildren.ToList();
        }

        /// <summary>The rows of a list, group by group when it is grouped (headers left out).</summary>
        private static IEnumerable<Element> Cells(ListView list) => Rows(list).Select(row => row.Cell);

        private static IEnumerable<(Cell Cell, int Group, int Index)> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                return items.ToList().Select((cell, index) => (cell, -1, index));
            }

            return Enumerable.Range(0, items.Count)
                .SelectMany(group => items.GetGroup(group).ToList().Select((cell, index) => (cell, group, index)));
        }

        private static IEnumerable<Element> ItemsViewContent(ItemsView items)
        {
            // Every item of the source gets a view here, not only those that would fit on screen.
            // The views are built afresh from the template on each call. State held only by a
            // view, set by a tap or typing, is therefore not kept from one look at the screen to
            // the next.
            var position = items is CarouselView carousel ? carousel.Position : -1;
            var index = 0;
            foreach (var item in items.ItemsSource)
            {
                if (position < 0 || index == position)
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    if (template?.CreateContent() is View view)
                    {
                        view.BindingContext = item;
                        yield return view;
                    }
                }

                index++;
            }
        }

        private static string Line(Element element)
        {
            var name = XamlName(element);
            var tag = name == null ? string.Empty : " [" + name + "]";
            var disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : string.Empty;
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrWhiteSpace(text) ? null : "label: " + text + tag;
                case Button button:
                    return "button: " + (string.IsNullOrEmpty(button.Text) ? (button.ImageSource as FileImageSource)?.File : button.Text) + tag + disabled;
                case ImageButton image:
                    return "button: " + (image.Source as FileImageSource)?.File + tag + disabled;
                case FFImageLoading.Forms.CachedImage picture when Picture(picture) != null:
                    return "image: " + Picture(picture) + (picture.HasError ? " (error)" : picture.IsLoading ? " (loading)" : string.Empty);
                case Entry entry:
                    return "entry" + tag + ": \"" + entry.Text + "\"" + (string.IsNullOrEmpty(entry.Placeholder) ? string.Empty : " (" + entry.Placeholder + ")") + disabled;
                case Editor editor:
                    return "editor" + tag + ": \"" + editor.Text + "\"" + (string.IsNullOrEmpty(editor.Placeholder) ? string.Empty : " (" + editor.Placeholder + ")") + disabled;
                case SearchBar search:
                    return "search" + tag + ": \"" + search.Text + "\" (" + search.Placeholder + ")";
                case Picker picker:
                    return "picker" + tag + ": " + (picker.SelectedItem ?? picker.Title);
                case DatePicker date:
                    return "date" + tag + ": " + date.Date.ToString("yyyy-MM-dd");
                case Slider slider:
                    return string.Format(CultureInfo.InvariantCulture, "slider{0}: {1} ({2}..{3})", tag, slider.Value, slider.Minimum, slider.Maximum);
                case Stepper stepper:
                    return string.Format(CultureInfo.InvariantCulture, "stepper{0}: {1} ({2}..{3})", tag, stepper.Value, stepper.Minimum, stepper.Maximum);
                case Switch toggle:
                    return "switch" + tag + ": " + (toggle.IsToggled ? "on" : "off");
                case CheckBox check:
                    return "check" + tag + ": " + (check.IsChecked ? "on" : "off");
                case Xamarin.Forms.GoogleMaps.Map map:
                    var centre = map.CameraPosition?.Target;
                    return "map: " + (centre == null ? "-" : string.Format(CultureInfo.InvariantCulture, "{0:0.####},{1:0.####}", centre.Value.Latitude, centre.Value.Longitude))
                        + string.Concat(map.Pins.Where(p => p.IsVisible).Select(p => string.Format(CultureInfo.InvariantCulture, " | pin {0} {1:0.####},{2:0.####}", p.Label, p.Position.Latitude, p.Position.Longitude) + PinText(p)))
                        + string.Concat(map.Polylines.Select(l => " | route of " + l.Positions.Count + " points"));
                case ActivityIndicator busy when busy.IsRunning:
                    return "busy";
                case WebView web when web.Source is HtmlWebViewSource html:
                    return "web: " + string.Join(" | ", HtmlTexts(html.Html ?? string.Empty));
                case WebView web:
                    return "web: " + WebUrl(web) + string.Concat(WebPage(WebUrl(web), false).Select(t => " | " + t));
                case TextCell textCell:
                    return "row: " + textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? string.Empty : " | " + textCell.Detail);
                case ViewCell viewCell:
                    var texts = Texts(viewCell.View).ToList();
                    return texts.Count == 0 ? null : "row: " + string.Join(" | ", texts);
                default:
                    var file = TappableImage(element);
                    return file == null ? null : "image: " + file + tag;
            }
        }

        /// <summary>What a cached image shows: its URL, file or the file name of its embedded resource.</summary>
        private static string Picture(FFImageLoading.Forms.CachedImage image)
        {
            switch (image.Source)
            {
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FileImageSource file:
                    return file.File;
                case FFImageLoading.Forms.EmbeddedResourceImageSource resource:
                    return string.Join(".", resource.ResourceName.Split('.').TakeLast(2));
                default:
                    return null;
            }
        }

        /// <summary>The file of an image that answers a tap (a star of a rating, say), else null.</summary>
        private static string TappableImage(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                && view.GetType().GetProperty("Source")?.GetValue(view) is FileImageSource file ? file.File : null;

        /// <summary>The texts drawn in a pin's icon, e.g. " (3 | Syntagma Square)"; empty without any.</summary>
        private static string PinText(Xamarin.Forms.GoogleMaps.Pin pin)
        {
            var texts = pin.Icon?.View == null ? new List<string>() : Texts(pin.Icon.View).ToList();
            return texts.Count == 0 ? string.Empty : " (" + string.Join(" | ", texts) + ")";
        }

        private static IEnumerable<string> Texts(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            if (element is Label label && !string.IsNullOrWhiteSpace(label.FormattedText?.ToString() ?? label.Text))
            {
                yield return label.FormattedText?.ToString() ?? label.Text;
            }

            if (element is Button button && !string.IsNullOrWhiteSpace(button.Text))
            {
                yield return button.Text;
            }

            if (element is ImageButton image && image.Source is FileImageSource file)
            {
                yield return "[" + file.File + "]";
            }

            foreach (var child in Children(element))
            {
                foreach (var text in Texts(child))
                {
                    yield return text;
                }
            }
        }

        /// <summary>The x:Name an element has in the XAML class that holds it.</summary>
        private static string XamlName(Element element)
        {
            for (var owner = element.Parent; owner != null; owner = owner.Parent)
            {
                foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && ReferenceEquals(field.GetValue(owner), element))
                    {
                        return field.Name;
                    }
                }
            }

            return null;
        }

        /// <summary>Every visible element of the top layer, with the list row that holds it.</summary>
        private static IEnumerable<Element> TopLayer()
        {
            var popup = Popups().LastOrDefault();
            Element root = popup ?? (Element)CurrentPage();
            return root == null ? Enumerable.Empty<Element>() : Visible(root);
        }

        private static IEnumerable<Element> Visible(Element element)
        {
            foreach (var child in Children(element))
            {
                if (child is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }

                yield return child;
                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }

        private static bool Matches(Element element, string target, bool exact)
        {
            if (string.Equals(XamlName(element), target, StringComparison.Ordinal))
            {
                return true;
            }

            string text;
            switch (element)
            {
                case Button button:
                    text = string.IsNullOrEmpty(button.Text) ? (button.ImageSource as FileImageSource)?.File : button.Text;
                    break;
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    break;
                case ImageButton image:
                    text = (image.Source as FileImageSource)?.File;
                    break;
                case FFImageLoading.Forms.CachedImage picture:
                    text = Picture(picture);
                    break;
                case CheckBox _:
                    text = "check";
                    break;
                case Switch _:
                    text = "switch";
                    break;
                case Entry entry:
                    text = entry.Placeholder;
                    break;
                case Editor editor:
                    text = editor.Placeholder;
                    break;
                case TextCell cell:
                    text = cell.Text;
                    break;
                case ViewCell cell:
                    text = string.Join(" | ", Texts(cell.View));
                    break;
                default:
                    text = TappableImage(element);
                    break;
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            return exact
                ? string.Equals(text.Trim(), target, StringComparison.OrdinalIgnoreCase)
                : text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static Element Find(string target, Element row = null)
        {
            var elements = (row == null ? TopLayer() : Visible(row)).ToList();
            return elements.FirstOrDefault(e => Matches(e, target, true) && !(e is Cell))
                ?? elements.FirstOrDefault(e => Matches(e, target, true))
                ?? elements.FirstOrDefault(e => Matches(e, target, false) && !(e is Cell))
                ?? elements.FirstOrDefault(e => Matches(e, target, false));
        }

        public static string Tap(List<object> dialogs, string target)
        {
            if (dialogs.Count > 0)
            {
                return "a dialog is open: answer it";
            }

            // "tap X in Y": X inside the list row that shows Y.
            var within = target.IndexOf(" in ", StringComparison.Ordinal);
            var row = within > 0 ? TopLayer().OfType<Cell>().FirstOrDefault(c => Texts(c).Contains(target.Substring(within + 4))) : null;
            var element = row == null ? Find(target) : Find(target.Substring(0, within), row);
            // "tap X after Y": the first X shown after the label Y.
            var after = target.IndexOf(" after ", StringComparison.Ordinal);
            if (element == null && after > 0)
            {
                var layer = TopLayer().ToList();
                var caption = layer.OfType<Label>().FirstOrDefault(l => l.Text == target.Substring(after + 7));
                element = caption == null ? null : layer.Skip(layer.IndexOf(caption)).FirstOrDefault(e => Matches(e, target.Substring(0, after), true));
            }
            var pin = TopLayer().OfType<Xamarin.Forms.GoogleMaps.Map>().SelectMany(m => m.Pins.Where(p => p.IsVisible && p.Label == target).Select(p => (Map: m, Pin: p))).FirstOrDefault();
            if (element == null && pin.Pin != null)
            {
                pin.Map.SendPinClicked(pin.Pin);
                return null;
            }

            if (element == null)
            {
                return "nothing to tap: " + target;
            }

            if (element is VisualElement visual && !visual.IsEnabled)
            {
                return "disabled: " + target;
            }

            switch (element)
            {
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return null;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    return null;
                case InputView input:
                    input.Focus();
                    return null;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return null;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case Cell cell:
                    return TapRow(cell);
            }

            for (var view = element as View; view != null; view = view.Parent as View)
            {
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(view);
                    return null;
                }

                if (view.Parent is ViewCell cell)
                {
                    return TapRow(cell);
                }
            }

            return "nothing happens on " + target;
        }

        private static string TapRow(Cell cell)
        {
            if (!(cell.Parent is ListView list))
            {
                return "not a list row";
            }

            var row = Rows(list).First(r => r.Cell == cell || Equals(r.Cell.BindingContext, cell.BindingContext));
            if (row.Group < 0)
            {
                list.NotifyRowTapped(row.Index, cell);
            }
            else
            {
                list.NotifyRowTapped(row.Group, row.Index, cell);
            }

            return null;
        }

        public static string Type(string rest)
        {
            foreach (var choice in TopLayer().Where(e => e is Picker || e is DatePicker))
            {
                var name = XamlName(choice);
                if (name == null || !rest.StartsWith(name + " ", StringComparison.Ordinal))
                {
                    continue;
                }

                var value = rest.Substring(name.Length + 1);
                if (choice is DatePicker date)
                {
                    date.Date = DateTime.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (((Picker)choice).Items.Contains(value))
                {
                    ((Picker)choice).SelectedItem = value;
                }
                else
                {
                    return "no such choice: " + value;
                }

                return null;
            }

            var elements = TopLayer().Where(e => e is InputView).ToList();
            foreach (var candidate in elements.OrderByDescending(e => XamlName(e)?.Length ?? 0))
            {
                var name = XamlName(candidate);
                var placeholder = (candidate as Entry)?.Placeholder ?? (candidate as Editor)?.Placeholder ?? (candidate as SearchBar)?.Placeholder;
                var key = name != null && rest.StartsWith(name + " ", StringComparison.Ordinal) ? name
                    : !string.IsNullOrEmpty(placeholder) && rest.StartsWith(placeholder + " ", StringComparison.OrdinalIgnoreCase) ? placeholder
                    : null;
                if (key == null)
                {
                    continue;
                }

                var input = (InputView)candidate;
                if (!input.IsEnabled)
                {
                    return "disabled: " + key;
                }

                input.Focus();
                input.Text = rest.Substring(key.Length + 1);
                return null;
            }

            // A field with neither name nor placeholder is found by the label shown above it; a
            // slider or a stepper is moved to the value typed.
            var layer = TopLayer().ToList();
            var caption = layer.OfType<Label>().Where(l => !string.IsNullOrEmpty(l.Text) && rest.StartsWith(l.Text + " ", StringComparison.Ordinal))
                .OrderByDescending(l => l.Text.Length).FirstOrDefault();
            var control = caption == null ? null : layer.Skip(layer.IndexOf(caption)).FirstOrDefault(e => e is InputView || e is Slider || e is Stepper);
            if (control is Slider bar)
            {
                bar.Value = double.Parse(rest.Substring(caption.Text.Length + 1), CultureInfo.InvariantCulture);
                return null;
            }

            if (control is Stepper stepper)
            {
                stepper.Value = double.Parse(rest.Substring(caption.Text.Length + 1), CultureInfo.InvariantCulture);
                return null;
            }

            if (caption != null && layer.Skip(layer.IndexOf(caption)).OfType<InputView>().FirstOrDefault() is InputView field)
            {
                field.Focus();
                field.Text = rest.Substring(caption.Text.Length + 1);
                return null;
            }

            return "no field: " + rest;
        }

        /// <summary>The finger scrolls each list on screen to its end, so its last row appears.</summary>
        public static string Scroll()
        {
            var lists = TopLayer().OfType<ListView>().ToList();
            foreach (var list in lists)
            {
                var last = Rows(list).LastOrDefault();
                if (last.Cell != null)
                {
                    ((IListViewController)list).SendCellAppearing(last.Cell);
                }
            }

            return lists.Count == 0 ? "no list to scroll" : null;
        }

        /// <summary>The finger moves the map until its centre is at "lat,lng".</summary>
        public static string MoveMap(string rest)
        {
            var map = TopLayer().OfType<Xamarin.Forms.GoogleMaps.Map>().FirstOrDefault();
            var parts = rest.Split(',');
            if (map == null || parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
            {
                return "no map to move to: " + rest;
            }

            // A finger drag keeps the map's zoom. Here the map is always set to a region with a
            // radius of 1000 metres around the point.
            map.MoveToRegion(Xamarin.Forms.GoogleMaps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.GoogleMaps.Position(lat, lng), new Xamarin.Forms.GoogleMaps.Distance(1000)));
            return null;
        }

        /// <summary>
        /// The finger drags half the width of the top layer's touch canvas (a carousel, say) to the
        /// left or to the right, in one move.
        /// </summary>
        public static string Swipe(string direction)
        {
            var canvas = TopLayer().OfType<SKCanvasView>().FirstOrDefault(c => c.EnableTouchEvents);
            if (canvas == null || (direction != "left" && direction != "right"))
            {
                return "nothing to swipe " + direction;
            }

            var size = canvas.CanvasSize;
            var from = new SKPoint(size.Width / 2, size.Height / 2);
            var to = new SKPoint(from.X + (direction == "left" ? -1 : 1) * size.Width / 2, from.Y);
            canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Pressed, from));
            canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Moved, to));
            canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Released, to));
            return null;
        }

        private static readonly Dictionary<string, string> WebPages = new Dictionary<string, string>();
        private static readonly HttpClient Web = new HttpClient();

        private static string WebUrl(WebView web) => (web.Source as UrlWebViewSource)?.Url;

        /// <summary>
        /// The texts of the page at the address, "link X" for each of its links, once the page was
        /// opened (or opened now, when <paramref name="load"/>).
        /// </summary>
        private static IEnumerable<string> WebPage(string url, bool load)
        {
            if (url == null || (!WebPages.ContainsKey(url) && !load))
            {
                return Enumerable.Empty<string>();
            }

            if (!WebPages.TryGetValue(url, out var html))
            {
                // The HTML is fetched once per address with HttpClient and kept in WebPages.
                // Unlike in a web view, no scripts or styles run, and later visits show the stored
                // copy rather than a fresh load.
                html = WebPages[url] = Web.GetStringAsync(url).Result;
            }

            return HtmlTexts(html);
        }

        private static IEnumerable<string> HtmlTexts(string html)
        {
            var text = Regex.Replace(Regex.Replace(html, "<a [^>]*>(.*?)</a>", "\nlink $1\n"), "<[^>]+>", "\n");
            return text.Split('\n').Select(t => WebUtility.HtmlDecode(t).Trim()).Where(t => t.Length > 0);
        }

        /// <summary>
        /// "open": the web view loads its page; "open X": it follows the page's link X, unless the
        /// app cancels that navigation.
        /// </summary>
        public static string Open(string link)
        {
            var web = TopLayer().OfType<WebView>().FirstOrDefault();
            var url = web == null ? null : WebUrl(web);
            if (url == null)
            {
                return "no web page to open";
            }

            WebPage(url, true).ToList();
            var anchor = Regex.Matches(WebPages[url], "<a [^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>")
                .FirstOrDefault(m => string.Equals(WebUtility.HtmlDecode(m.Groups[2].Value).Trim(), link, StringComparison.OrdinalIgnoreCase));
            if (link.Length == 0 || anchor == null)
            {
                return link.Length == 0 ? null : "no link " + link;
            }

            var target = new Uri(new Uri(url), WebUtility.HtmlDecode(anchor.Groups[1].Value)).ToString();
            var source = new UrlWebViewSource { Url = target };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, target);
            ((IWebViewController)web).SendNavigating(navigating);
            if (!navigating.Cancel)
            {
                web.Source = source;
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, target, WebNavigationResult.Success));
            }

            return null;
        }

        public static string Back()
        {
            var popup = Popups().LastOrDefault();
            if (popup != null)
            {
                popup.SendBackButtonAsync();
                return null;
            }

            Activity.Current?.OnBackPressed();
            return null;
        }

        public static string Answer(List<object> dialogs, string button)
        {
            var dialog = dialogs.LastOrDefault();
            switch (dialog)
            {
                case AlertArguments alert:
                    if (string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase))
                    {
                        dialogs.Remove(alert);
                        alert.SetResult(true);
                        return null;
                    }

                    if (string.Equals(button, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                    {
                        dialogs.Remove(alert);
                        alert.SetResult(false);
                        return null;
                    }

                    return "no such button: " + button;
                case ActionSheetArguments sheet:
                    var choice = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons)
                        .FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
                    if (choice == null)
                    {
                        return "no such button: " + button;
                    }

                    dialogs.Remove(sheet);
                    sheet.SetResult(choice);
                    return null;
                default:
                    return "no dialog open";
            }
        }
    }
}
