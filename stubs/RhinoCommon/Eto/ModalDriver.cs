// Part of the stand-in for the Rhino host: modal Eto windows, message boxes and file dialogs handed to the command line.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Eto.Forms;
using Container = Eto.Forms.Container;

namespace Rhino.Host.EtoPlatform
{
    /// <summary>
    /// Shows windows on the command line: a window prints its title and the texts of its controls, one
    /// line each in layout order, then reads tokens from <see cref="ScriptInput"/> while it is open:
    /// <c>Text</c> clicks the button or link, or flips the check box, whose text starts with it;
    /// <c>Label=Value</c> sets the control after that label; any other token closes the window as
    /// cancelled and is left for the command line, as does the end of the input.
    /// </summary>
    public static class ModalDriver
    {
        /// <summary>Shows a window modally until it is closed (by its own code, a token, or the end of the input).</summary>
        public static void ShowModal(Window window)
        {
            var proxy = HandlerProxy.Of(window);
            Load(window);
            proxy.IsOpen = true;
            Print(window.Title, window, "Dialog");
            Drive(new[] { window }, () => proxy.IsOpen, token =>
            {
                if (window is Dialog d && token.Equals("Enter", StringComparison.OrdinalIgnoreCase) && d.DefaultButton != null)
                    return Click(d.DefaultButton);
                if (window is Dialog a && token.Equals("Cancel", StringComparison.OrdinalIgnoreCase) && a.AbortButton != null)
                    return Click(a.AbortButton);
                return false;
            });
            if (proxy.IsOpen) window.Close();
        }

        /// <summary>The handler side of Window.Close: Closing (which may cancel), then Closed; a modal loop ends.</summary>
        internal static void Close(Window window, HandlerProxy proxy)
        {
            var closing = new CancelEventArgs();
            HandlerProxy.Raise(window, "OnClosing", closing);
            if (closing.Cancel) return;
            proxy.IsOpen = false;
            HandlerProxy.Raise(window, "OnClosed", EventArgs.Empty);
        }

        /// <summary>
        /// Reads tokens while <paramref name="isOpen"/> holds. <paramref name="special"/> gets each token first
        /// (true: handled). Returns the token that ended it (pushed back already), or null.
        /// </summary>
        public static string Drive(IEnumerable<Control> roots, Func<bool> isOpen, Func<string, bool> special = null)
        {
            while (isOpen())
            {
                var token = ScriptInput.Next();
                if (token == null) return null;
                if (special != null && special(token)) continue;
                if (HandleToken(roots, token)) continue;
                ScriptInput.PushBack(token);
                return token;
            }
            return null;
        }

        /// <summary>Lets the controls of a window or page know they are shown: PreLoad, Load, LoadComplete, Shown.</summary>
        public static void Load(Control control)
        {
            // Eto runs the load events down the tree itself; AttachNative is its entry for a control a host shows.
            // A dialog's ShowModal has run PreLoad and Load already: the shown window completes the load.
            if (!control.Loaded) control.AttachNative();
            else HandlerProxy.Raise(control, "OnLoadComplete");
            HandlerProxy.Raise(control, "OnShown");
        }

        /// <summary>
        /// A settings dialog made of pages (Rhino's Options and Document Properties): prints the pages, then
        /// takes tokens for their controls; <c>OK</c>/<c>Enter</c> applies every page and closes (a page that
        /// refuses keeps it open), <c>Cancel</c>, any other token or the end of the input cancels every page.
        /// Returns true when applied.
        /// </summary>
        public static bool ShowPages(string title, IList<(string Title, Control Content, Func<bool> Apply, Action Cancel)> pages)
        {
            ScriptInput.Print($"Dialog: {title}");
            foreach (var page in pages) Print(page.Title, page.Content, "Page");
            bool open = true, applied = false;
            Drive(pages.Select(p => p.Content), () => open, token =>
            {
                if (token.Equals("OK", StringComparison.OrdinalIgnoreCase) || token.Equals("Enter", StringComparison.OrdinalIgnoreCase))
                {
                    var refused = pages.FirstOrDefault(p => !p.Apply());
                    if (refused.Content != null) ScriptInput.Print($"  {refused.Title}: not applied, check the values");
                    else open = !(applied = true);
                    return true;
                }
                if (token.Equals("Cancel", StringComparison.OrdinalIgnoreCase)) { open = false; return true; }
                return false;
            });
            if (!applied) foreach (var page in pages) page.Cancel();
            return applied;
        }

        // ---------------------------------------------------------------- printing

        /// <summary>Prints a title and one line per control that shows text, in layout order.</summary>
        public static void Print(string title, Control content, string kind)
        {
            ScriptInput.Print(string.IsNullOrEmpty(title) ? kind : $"{kind}: {title}");
            object lastItems = null;
            foreach (var control in Controls(content))
            {
                var line = Describe(control);
                if (line != null) ScriptInput.Print("  " + line);
                // a list's items, once for lists that share them
                if (control is ListControl list && list.DataStore != null && list.DataStore != lastItems)
                    ScriptInput.Print("    items: " + string.Join(" | ", ((IEnumerable<object>)(lastItems = list.DataStore)).Select(item => ItemText(list, item))));
            }
        }

        static string Describe(Control c)
        {
            string state = c.Enabled ? "" : " (disabled)";
            switch (c)
            {
                case CheckBox cb: return $"check box [{(cb.Checked == true ? "x" : cb.Checked == null ? "-" : " ")}]: {TextOf(cb)}{state}";
                case RadioButton rb: return $"option ({(rb.Checked ? "o" : " ")}): {TextOf(rb)}{state}";
                case Button b: return $"button: {TextOf(b)}{state}";
                case LinkButton l: return $"link: {TextOf(l)}{state}";
                case Label l: return string.IsNullOrEmpty(l.Text) ? null : $"label: {OneLine(TextOf(l))}";
                case ComboBox cb: return $"combo box: {cb.Text}{state}";
                case DropDown dd: return $"drop-down: {ItemText(dd, dd.SelectedValue)}{state}";
                case ListBox lb: return $"list: {ItemText(lb, lb.SelectedValue)}{state}";
                case NumericStepper ns: return $"number: {ns.Value.ToString(CultureInfo.InvariantCulture)}{state}";
                case FilePicker fp: return $"file: {fp.FilePath}{state}";
                case TextArea ta: return $"text: {Excerpt(ta.Text)}{state}";
                case TextBox tb: return $"text box: {tb.Text}{state}";
                case GroupBox g: return string.IsNullOrEmpty(g.Text) ? null : $"group: {g.Text}";
                case TabPage p: return $"tab: {p.Text}";
                default: return null;
            }
        }

        static string TextOf(TextControl c) => StripMnemonic(c.Text);

        static string StripMnemonic(string s) => (s ?? "").Replace("&&", "\u0001").Replace("&", "").Replace("\u0001", "&");

        static string OneLine(string s) => string.Join(" / ", (s ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Select(l => l.Trim()).Where(l => l.Length > 0));

        static string Excerpt(string s)
        {
            var lines = (s ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            if (lines.Count == 0) return "";
            var first = lines[0].Length > 70 ? lines[0].Substring(0, 70) + "…" : lines[0];
            return lines.Count == 1 ? first : $"{first} … ({lines.Count} lines)";
        }

        static string ItemText(ListControl list, object item)
        {
            if (item == null) return "";
            return list.ItemTextBinding?.GetValue(item) ?? item.ToString();
        }

        /// <summary>Every visible control under <paramref name="root"/>, itself first, in layout order; a dialog's own buttons last.</summary>
        public static List<Control> Controls(Control root)
        {
            var result = new List<Control>();
            Walk(root, result);
            if (root is Dialog dialog)
                foreach (var b in dialog.PositiveButtons.Concat(dialog.NegativeButtons)) Walk(b, result);
            return result;
        }

        static void Walk(Control control, List<Control> result)
        {
            if (control == null || !control.Visible) return;
            result.Add(control);
            if (control is DynamicLayout dynamic && !dynamic.IsCreated) dynamic.Create();
            if (control is Container container)
                foreach (var child in container.Controls.ToList()) Walk(child, result);
        }

        // ---------------------------------------------------------------- tokens

        /// <summary>A click or a setting for a control under the roots; false when no control takes the token.</summary>
        public static bool HandleToken(IEnumerable<Control> roots, string token)
        {
            var controls = roots.SelectMany(Controls).ToList();
            int eq = token.IndexOf('=');
            if (eq > 0)
            {
                string label = token.Substring(0, eq), value = token.Substring(eq + 1);
                var target = Beside(controls, label) ?? Find(controls.OfType<CheckBox>(), label);
                if (target == null) return false;
                if (!target.Enabled) { ScriptInput.Print($"  {label} is disabled"); return true; }
                string error = SetValue(target, value);
                if (error != null) ScriptInput.Print("  " + error);
                return true;
            }
            var clickable = Find(controls.Where(c => c is Button || c is LinkButton || c is CheckBox || c is RadioButton).Cast<TextControl>(), token);
            return clickable != null && Click(clickable);
        }

        /// <summary>Clicks a button or link, flips a check box, picks an option button.</summary>
        public static bool Click(Control control)
        {
            if (!control.Enabled || !control.Visible)
            {
                ScriptInput.Print($"  {TextOf((TextControl)control)} is disabled");
                return true;
            }
            switch (control)
            {
                case Button b: b.PerformClick(); return true;
                case LinkButton l: HandlerProxy.Raise(l, "OnClick"); return true;
                case CheckBox cb: cb.Checked = !(cb.Checked ?? false); return true;
                case RadioButton rb: rb.Checked = true; return true;
            }
            return false;
        }

        /// <summary>The control whose text starts with <paramref name="text"/> (an exact match wins), in layout order.</summary>
        static T Find<T>(IEnumerable<T> controls, string text) where T : TextControl
        {
            var list = controls.ToList();
            return list.FirstOrDefault(c => string.Equals(TextOf(c).Trim(), text, StringComparison.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(c => TextOf(c).Trim().StartsWith(text, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The input after the label whose text starts with <paramref name="label"/> (right of it in its row,
        /// or next, with no other label between): an exact label first, then the first such label with an input.
        /// </summary>
        static Control Beside(List<Control> controls, string label)
        {
            Control InputAfter(Label l)
            {
                for (int i = controls.IndexOf(l) + 1; i < controls.Count; i++)
                {
                    if (controls[i] is Label) return null;
                    if (IsInput(controls[i])) return controls[i];
                }
                return null;
            }
            var labels = controls.OfType<Label>().ToList();
            return labels.Where(l => string.Equals(TextOf(l).Trim(), label, StringComparison.OrdinalIgnoreCase)).Select(InputAfter).FirstOrDefault(c => c != null)
                ?? labels.Where(l => TextOf(l).Trim().StartsWith(label, StringComparison.OrdinalIgnoreCase)).Select(InputAfter).FirstOrDefault(c => c != null);
        }

        static bool IsInput(Control c) => c is TextBox || c is TextArea || c is ComboBox || c is DropDown || c is ListBox
            || c is NumericStepper || c is FilePicker || c is CheckBox || c is Slider || c is DateTimePicker;

        /// <summary>Sets a control from typed text; an error message when the text does not fit.</summary>
        static string SetValue(Control c, string value)
        {
            switch (c)
            {
                case ComboBox combo:
                    {
                        int i = IndexOfItem(combo, value, exactOnly: true);
                        if (i >= 0) { combo.SelectedIndex = i; value = ItemText(combo, combo.DataStore.ElementAt(i)); }
                        combo.Text = value;
                        return null;
                    }
                case ListControl list:
                    {
                        int i = IndexOfItem(list, value, exactOnly: false);
                        if (i < 0) return $"no item {value}";
                        list.SelectedIndex = i;
                        return null;
                    }
                case NumericStepper ns:
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return $"{value} is not a number";
                    ns.Value = number;
                    return null;
                case Slider slider:
                    if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var whole)) return $"{value} is not a whole number";
                    slider.Value = whole;
                    return null;
                case DateTimePicker dt:
                    if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return $"{value} is not a date";
                    dt.Value = date;
                    return null;
                case CheckBox cb:
                    var yes = new[] { "yes", "true", "on", "1" };
                    var no = new[] { "no", "false", "off", "0" };
                    if (yes.Contains(value.ToLowerInvariant())) cb.Checked = true;
                    else if (no.Contains(value.ToLowerInvariant())) cb.Checked = false;
                    else return $"{value}: answer Yes or No";
                    return null;
                case FilePicker fp: fp.FilePath = value; return null;
                case TextControl text: text.Text = value; return null;
            }
            return $"cannot set {c.GetType().Name}";
        }

        static int IndexOfItem(ListControl list, string text, bool exactOnly)
        {
            var items = (list.DataStore ?? Enumerable.Empty<object>()).Select(item => ItemText(list, item)).ToList();
            int i = items.FindIndex(t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && !exactOnly) i = items.FindIndex(t => t.StartsWith(text, StringComparison.OrdinalIgnoreCase));
            return i;
        }

        // ---------------------------------------------------------------- message boxes and file dialogs

        /// <summary>Eto's MessageBox: prints caption and text; a box that asks takes Yes/No/OK/Cancel (Enter: its default button).</summary>
        internal static DialogResult ShowMessageBox(HandlerProxy box)
        {
            var buttons = box.Get("Buttons") is MessageBoxButtons mb ? mb : MessageBoxButtons.OK;
            var defaultButton = box.Get("DefaultButton") is MessageBoxDefaultButton db ? db : MessageBoxDefaultButton.Default;
            string[] answers = buttons == MessageBoxButtons.YesNo ? new[] { "Yes", "No" }
                : buttons == MessageBoxButtons.OKCancel ? new[] { "OK", "Cancel" }
                : buttons == MessageBoxButtons.YesNoCancel ? new[] { "Yes", "No", "Cancel" } : new[] { "OK" };
            // OK and Yes are one value of MessageBoxDefaultButton: the positive answer
            string byDefault = defaultButton == MessageBoxDefaultButton.No ? "No"
                : defaultButton == MessageBoxDefaultButton.Cancel ? answers.Last() : answers[0];
            var answer = Ask(box.Get("Caption") as string, box.Get("Text") as string, answers, byDefault);
            return answer == "OK" ? DialogResult.Ok : Enum.Parse<DialogResult>(answer);
        }

        /// <summary>
        /// A message box on the command line: prints caption and text; with more than one answer it prints them
        /// and takes one as a token (or its start) (<c>Enter</c>: <paramref name="byDefault"/>). Any other token, or no input,
        /// gives the cancelling answer (the last: No or Cancel), the token left for the command line.
        /// </summary>
        public static string Ask(string caption, string text, string[] answers, string byDefault)
        {
            ScriptInput.Print(string.IsNullOrEmpty(caption) ? "Message" : $"Message: {caption}");
            foreach (var line in (text ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
                ScriptInput.Print("  " + line);
            if (answers.Length == 1) return answers[0];
            ScriptInput.Print("  " + string.Join(" ", answers.Select(a => $"[{a}]")));
            var token = ScriptInput.Next();
            if (token == null) return answers.Last();
            var answer = answers.FirstOrDefault(a => a.StartsWith(token, StringComparison.OrdinalIgnoreCase));
            if (answer != null) return answer;
            if (string.Equals(token, "Enter", StringComparison.OrdinalIgnoreCase)) return byDefault;
            ScriptInput.PushBack(token);
            return answers.Last();
        }

        internal static DialogResult ShowFileDialog(FileDialog dialog)
        {
            var path = AskPath(dialog.Title, dialog is SaveFileDialog ? "Save file" : "Open file");
            if (path == null) return DialogResult.Cancel;
            dialog.FileName = path;
            return DialogResult.Ok;
        }

        /// <summary>A file dialog on the command line: prints its title and takes a path token; <c>Cancel</c> (or no input) cancels.</summary>
        public static string AskPath(string title, string kind)
        {
            ScriptInput.Print(string.IsNullOrEmpty(title) ? kind : $"{kind}: {title}");
            var token = ScriptInput.Next();
            if (token == null || string.Equals(token, "Cancel", StringComparison.OrdinalIgnoreCase)) return null;
            return token;
        }
    }
}
