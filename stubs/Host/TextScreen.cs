// Host stand-in: a plain text rendering of the page on top (no renderer exists on this desktop) and the
// typed commands that tap, set and navigate in it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.RangeSlider.Forms;

namespace TorroVik.Host
{
    public class TextScreen
    {
        class Dialog
        {
            public string Text;
            public string[] Answers;
            public Action<string> Answer;
        }

        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly Dictionary<object, string> names = new Dictionary<object, string>();
        string lastText;
        readonly List<(string label, object target)> targets = new List<(string, object)>();

        public TextScreen()
        {
            // On a phone an alert, action sheet or prompt opens a native dialog; here each is
            // queued in dialogs, and the page's awaited task stays pending until an answer command
            // completes it.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
                dialogs.Add(new Dialog
                {
                    Text = $"{a.Title}: {a.Message}",
                    Answers = a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel },
                    Answer = s => a.SetResult(a.Accept != null && s == a.Accept)
                }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
                dialogs.Add(new Dialog
                {
                    Text = a.Title,
                    Answers = a.Buttons.Concat(new[] { a.Cancel, a.Destruction }).Where(b => b != null).ToArray(),
                    Answer = s => a.SetResult(s)
                }));
            // The prompt's initial value and length limit are ignored; any answer other than the
            // Cancel text is returned as typed, so answering with the Accept text returns that
            // text rather than an entry's content.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) =>
                dialogs.Add(new Dialog
                {
                    Text = $"{a.Title}: {a.Message} (answer <text>, or answer {a.Cancel})",
                    Answers = new[] { a.Accept, a.Cancel },
                    Answer = s => a.SetResult(s == a.Cancel ? null : s)
                }));
        }

        static Application App => Application.Current;

        /// <summary>The page the user sees: a popup, else a modal page, else the navigation's current page.</summary>
        public static Page TopPage => PageOnTop(true);

        static Page PageOnTop(bool withMenu)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                return PopupNavigation.Instance.PopupStack.Last();
            Page page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            while (true)
            {
                if (page is MasterDetailPage md) page = md.IsPresented && withMenu ? md.Master : md.Detail;
                else if (page is NavigationPage nav) page = nav.CurrentPage;
                else if (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
                else return page;
            }
        }

        Page shown;

        /// <summary>Sends Appearing / Disappearing when the page on top changes, as a phone's renderer does.</summary>
        public bool SyncAppearing()
        {
            Page top = PageOnTop(false);
            if (top == shown) return false;
            shown?.SendDisappearing();
            shown = top;
            top.SendAppearing();
            return true;
        }

        /// <summary>The app is left: its page disappears and the screen stops taking its dialogs.</summary>
        public void Leave()
        {
            shown?.SendDisappearing();
            shown = null;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        public string Render()
        {
            EnablePlatform();
            names.Clear();
            targets.Clear();
            var sb = new StringBuilder();
            Page page = TopPage;
            sb.AppendLine($"=== {page.GetType().Name}: {page.Title}");
            foreach (var item in page.ToolbarItems)
                AddTarget(sb, "toolbar", item, item.Text);
            Walk(page, sb);
            foreach (var dialog in dialogs)
                sb.AppendLine($"*** {dialog.Text}  [answer {string.Join(" | ", dialog.Answers)}]");
            return sb.ToString();
        }

        /// <summary>Marks every page as shown by a platform, so that alerts and deferred work reach the host.</summary>
        static void EnablePlatform()
        {
            // With no renderer to set IsPlatformEnabled, it is set on every page reachable from
            // MainPage, the modal and popup stacks, flyout parts and navigation stacks, including
            // pages that are not on top.
            var property = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            var pages = new List<Page> { App.MainPage };
            pages.AddRange(App.MainPage.Navigation.ModalStack);
            pages.AddRange(PopupNavigation.Instance.PopupStack);
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i] is MasterDetailPage md) { pages.Add(md.Master); pages.Add(md.Detail); }
                if (pages[i] is NavigationPage nav) pages.AddRange(nav.Navigation.NavigationStack);
                if ((bool)property.GetValue(pages[i]) == false) property.SetValue(pages[i], true);
            }
        }

        static readonly FieldInfo NamesField = typeof(NameScope).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
            .First(f => f.FieldType == typeof(Dictionary<string, object>));

        void CollectNames(Element element)
        {
            if (NameScope.GetNameScope(element) is NameScope scope)
            {
                foreach (var pair in (Dictionary<string, object>)NamesField.GetValue(scope))
                    names[pair.Value] = pair.Key;
            }
        }

        string NameOf(object element) => names.TryGetValue(element, out var name) ? name : null;

        void AddTarget(StringBuilder sb, string kind, object target, string text, string detail = null)
        {
            string name = NameOf(target);
            targets.Add((name ?? text, target));
            if (name != null) targets.Add((text, target));
            sb.AppendLine($"[{kind} {name ?? "-"}] {text}{detail}");
        }

        void Walk(Element element, StringBuilder sb)
        {
            CollectNames(element);
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    string text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text)) sb.AppendLine("  " + (lastText = text.Trim()));
                    break;
                case Entry entry:
                    AddTarget(sb, "entry", entry, $"\"{entry.Text}\"", string.IsNullOrEmpty(entry.Placeholder) ? null : $" ({entry.Placeholder})");
                    break;
                case Editor editor:
                    AddTarget(sb, "entry", editor, $"\"{editor.Text}\"");
                    break;
                case Picker picker:
                    var items = picker.Items.Count > 0 ? picker.Items.Cast<object>() : (picker.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>());
                    AddTarget(sb, "picker", picker, $"= {picker.SelectedItem}", $"  {{{string.Join(" | ", items.Select(i => picker.ItemDisplayBinding == null ? i?.ToString() : DisplayOf(picker, i)))}}}");
                    break;
                case Switch sw:
                    AddTarget(sb, "switch", sw, sw.IsToggled ? "on" : "off");
                    break;
                case Slider slider:
                    AddTarget(sb, "slider", slider, slider.Value.ToString(CultureInfo.InvariantCulture), $" ({slider.Minimum}..{slider.Maximum})");
                    break;
                case Stepper stepper:
                    AddTarget(sb, "stepper", stepper, stepper.Value.ToString(CultureInfo.InvariantCulture));
                    break;
                case RangeSlider range:
                    AddTarget(sb, "range", range, $"{range.LowerValue}..{range.UpperValue}", $" ({range.MinimumValue}..{range.MaximumValue})");
                    break;
                case Button button:
                    // A disabled button is neither listed nor tappable, while a phone shows it
                    // greyed out.
                    if (button.IsEnabled) AddTarget(sb, "button", button, button.Text);
                    break;
                case WebView web:
                    sb.AppendLine("[web] " + WebText(web.Source));
                    break;
                case ListView list:
                    AddList(sb, list, list.ItemsSource, list.ItemTemplate);
                    break;
                case ItemsView itemsView:
                    AddList(sb, itemsView, itemsView.ItemsSource, itemsView.ItemTemplate);
                    break;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                CollectNames(view);
                string name = NameOf(tap) ?? NameOf(view);
                // a tap target without text of its own is named by the label before it
                string caption = FirstText(view) ?? lastText;
                targets.Add((name ?? caption, view));
                sb.AppendLine($"[tap {name ?? "-"}] {caption}");
                if (element is not Layout) return;
            }
            if (element is ListView || element is ItemsView) return;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, sb);
        }

        void AddList(StringBuilder sb, View list, IEnumerable items, DataTemplate template)
        {
            var rows = (items ?? new object[0]).Cast<object>().ToList();
            AddTarget(sb, "list", list, $"{rows.Count} items (tap {NameOf(list) ?? "list"} <n>)");
            for (int n = 0; n < rows.Count; n++)
                sb.AppendLine($"  #{n} {ItemText(template, rows[n])}");
        }

        static string DisplayOf(Picker picker, object item)
        {
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return probe.Text;
        }

        string FirstText(Element element)
        {
            if (element is Label l && !string.IsNullOrWhiteSpace(l.Text)) return l.Text.Trim();
            if (element is Button b) return b.Text;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                string text = FirstText(child);
                if (text != null) return text;
            }
            return null;
        }

        string ItemText(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, null);
            if (template == null) return item?.ToString();
            var content = template.CreateContent();
            if (content is ViewCell viewCell) content = viewCell.View;
            if (content is TextCell textCell) { textCell.BindingContext = item; return textCell.Text + " " + textCell.Detail; }
            if (content is not Element element) return item?.ToString();
            ((BindableObject)element).BindingContext = item;
            var texts = new List<string>();
            CollectTexts(element, texts);
            return string.Join(" | ", texts);
        }

        static void CollectTexts(Element element, List<string> texts)
        {
            if (element is VisualElement v && !v.IsVisible) return;
            if (element is Label l && !string.IsNullOrWhiteSpace(l.Text)) texts.Add(l.Text.Trim());
            foreach (var child in ((IElementController)element).LogicalChildren) CollectTexts(child, texts);
        }

        static string WebText(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url:
                    return url.Url;
                case HtmlWebViewSource html:
                    string text = Regex.Replace(html.Html ?? "", "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    text = System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", " "));
                    text = Regex.Replace(text, "\\s+", " ").Trim();
                    return text.Length > 300 ? text.Substring(0, 300) + " ..." : text;
                default:
                    return "";
            }
        }

        object Find(string key)
        {
            foreach (var (label, target) in targets)
                if (string.Equals(label, key, StringComparison.OrdinalIgnoreCase)) return target;
            foreach (var (label, target) in targets)
                if (label != null && label.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0) return target;
            throw new ArgumentException("nothing named or showing \"" + key + "\" on this page");
        }

        /// <summary>Runs one typed command on the UI thread; returns an error text or null.</summary>
        public string Execute(string line)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            Render();
            try
            {
                switch (parts[0].ToLowerInvariant())
                {
                    case "tap": Tap(arg); break;
                    case "set": Set(arg); break;
                    case "answer": Answer(arg); break;
                    case "scan":
                        DesktopQRCodeScanner.Pending?.TrySetResult(arg == "" ? null : arg);
                        break;
                    case "back": Back(); break;
                    case "menu":
                        if (App.MainPage is MasterDetailPage md) md.IsPresented = true;
                        break;
                    case "show": break;
                    default: return "unknown command: " + parts[0] + " (tap, set, answer, scan, back, menu, show, wait, quit)";
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return null;
        }

        void Tap(string arg)
        {
            // "tap <list> <n>" taps a list's row
            string[] words = arg.Split(' ');
            if (words.Length > 1 && int.TryParse(words[^1], out int index))
            {
                object listTarget = Find(string.Join(" ", words.Take(words.Length - 1)));
                if (listTarget is ListView list)
                {
                    // No cell is passed, while a renderer passes the tapped row's cell.
                    list.NotifyRowTapped(index, null);
                    return;
                }
                if (listTarget is SelectableItemsView selectable)
                {
                    // The item is selected whatever the SelectionMode, while a tap on a phone
                    // selects nothing when SelectionMode is None.
                    selectable.SelectedItem = selectable.ItemsSource.Cast<object>().ElementAt(index);
                    return;
                }
            }
            switch (Find(arg))
            {
                case Button button:
                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case View view:
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    break;
                default:
                    throw new ArgumentException("\"" + arg + "\" cannot be tapped");
            }
        }

        void Set(string arg)
        {
            string[] parts = arg.Split(' ', 2);
            string value = parts.Length > 1 ? parts[1] : "";
            switch (Find(parts[0]))
            {
                case Entry entry:
                    // The whole text is set at once, so TextChanged fires once rather than per
                    // key, and Completed is always sent, while a phone sends it only on the return
                    // key.
                    Focus(entry, true);
                    entry.Text = value;
                    ((IEntryController)entry).SendCompleted();
                    Focus(entry, false);
                    break;
                case Editor editor:
                    // An Editor gets no focus events here, and Completed is sent at once, while on
                    // a phone it comes when the editor loses focus.
                    editor.Text = value;
                    ((IEditorController)editor).SendCompleted();
                    break;
                case Picker picker:
                    var items = (picker.Items.Count > 0 ? picker.Items.Cast<object>() : picker.ItemsSource.Cast<object>()).ToList();
                    int index = items.FindIndex(i => string.Equals(picker.ItemDisplayBinding == null ? i?.ToString() : DisplayOf(picker, i), value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 && !int.TryParse(value, out index)) throw new ArgumentException("no item \"" + value + "\"");
                    picker.SelectedIndex = index;
                    break;
                case Switch sw:
                    sw.IsToggled = value == "on" || value == "true";
                    break;
                case Slider slider:
                    // The value is set directly, so DragStarted and DragCompleted, which a touch
                    // on a phone raises, never fire.
                    slider.Value = double.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case Stepper stepper:
                    stepper.Value = double.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case RangeSlider range:
                    string[] bounds = value.Split("..");
                    range.LowerValue = float.Parse(bounds[0], CultureInfo.InvariantCulture);
                    range.UpperValue = float.Parse(bounds[^1], CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException("\"" + parts[0] + "\" cannot be set");
            }
        }

        /// <summary>Focuses or leaves an element as the platform does when the user types into it.</summary>
        static void Focus(VisualElement element, bool focused)
        {
            ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        void Answer(string arg)
        {
            if (dialogs.Count == 0) throw new InvalidOperationException("no question is open");
            Dialog dialog = dialogs[dialogs.Count - 1];
            dialogs.RemoveAt(dialogs.Count - 1);
            dialog.Answer(arg);
        }

        static void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return;
            }
            var modal = App.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) App.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (App.MainPage is MasterDetailPage md && md.IsPresented)
            {
                md.IsPresented = false;
                return;
            }
            // When the page does not handle the back button, nothing more happens here, while
            // Android would then close the activity.
            App.MainPage.SendBackButtonPressed();
        }
    }
}
