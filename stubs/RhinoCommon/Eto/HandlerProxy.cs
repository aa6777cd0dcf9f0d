// Part of the stand-in for the Rhino host: the one handler behind every Eto widget of the headless platform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.Host.EtoPlatform
{
    /// <summary>
    /// Serves any Eto handler interface. Properties keep what was set (else a sensible default); a set
    /// that changes a value calls the widget's On&lt;Property&gt;Changed callback, as a real control would.
    /// Create(...) methods keep their arguments under their parameter names. Modal showing is handed to
    /// <see cref="ModalDriver"/>.
    /// </summary>
    public class HandlerProxy : DispatchProxy
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly Dictionary<string, object> _created = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The handler interface this proxy serves.</summary>
        public Type HandlerType { get; private set; }

        public static object Create(Type handlerType)
        {
            var proxy = DispatchProxy.Create(handlerType, typeof(HandlerProxy));
            ((HandlerProxy)proxy).HandlerType = handlerType;
            return proxy;
        }

        /// <summary>The proxy behind a widget's handler, or null when the widget has another handler.</summary>
        public static HandlerProxy Of(object widget) => (widget as IHandlerSource)?.Handler as HandlerProxy;

        public Widget Widget => Get("Widget") as Widget;

        public object Get(string name) => _values.TryGetValue(name, out var v) ? v : null;

        public bool Has(string name) => _values.ContainsKey(name);

        public void Set(string name, object value) => _values[name] = value;

        /// <summary>The handler a helper (such as a rich text area's buffer) belongs to.</summary>
        HandlerProxy Owner { get; set; }

        /// <summary>True while a window served by this proxy is shown modally.</summary>
        public bool IsOpen { get; set; }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string name = method.Name;
            if (method.IsSpecialName && name.StartsWith("get_", StringComparison.Ordinal) && args.Length == 0)
                return GetProperty(name.Substring(4), method.ReturnType, method.DeclaringType);
            if (method.IsSpecialName && name.StartsWith("set_", StringComparison.Ordinal) && args.Length == 1)
            {
                SetProperty(name.Substring(4), args[0]);
                return null;
            }
            if (method.IsSpecialName && (name.StartsWith("add_", StringComparison.Ordinal) || name.StartsWith("remove_", StringComparison.Ordinal)))
                return null;

            switch (name)
            {
                case "Create":
                    // keep the arguments: a font's size, a bitmap's width and height, an image's stream
                    var parameters = method.GetParameters();
                    for (int i = 0; i < parameters.Length; i++) _created[parameters[i].Name] = args[i];
                    if (args.Length == 1 && args[0] is Stream stream) _values["Size"] = ImageSize(stream);
                    if (args.Length == 1 && args[0] is string file && File.Exists(file))
                        using (var fs = File.OpenRead(file)) _values["Size"] = ImageSize(fs);
                    return DefaultFor(method.ReturnType, name);
                case "Invoke":
                case "AsyncInvoke":
                    if (args.Length == 1 && args[0] is Action action) { action(); return null; }
                    break;
                case "ShowModal":
                    ModalDriver.ShowModal((Window)Widget);
                    return null;
                case "ShowDialog":
                    if (HandlerType == typeof(MessageBox.IHandler)) return ModalDriver.ShowMessageBox(this);
                    if (Widget is FileDialog fileDialog) return ModalDriver.ShowFileDialog(fileDialog);
                    return DialogResult.Cancel; // colour, font, folder and print dialogs: nothing chosen
                case "Close":
                    if (args.Length == 0 && Widget is Window closing) { ModalDriver.Close(closing, this); return null; }
                    break;
                // a rich text area's buffer holds the text of the area it belongs to
                // (as plain text; the RTF it was loaded from is kept for saving it back)
                case "Load" when Owner != null && args.Length == 2 && args[0] is Stream input:
                    var loaded = new StreamReader(input).ReadToEnd();
                    bool rtf = args[1] is RichTextAreaFormat.Rtf;
                    Owner.SetProperty("Text", rtf ? RtfText(loaded) : loaded);
                    _values["Rtf"] = rtf ? loaded : null;
                    return null;
            }
            return DefaultFor(method.ReturnType, name);
        }

        object GetProperty(string name, Type type, Type declaringType = null)
        {
            if (_values.TryGetValue(name, out var value) && TryConvert(value, type, out var result)) return result;
            // what was given to Create: a font's size and decoration, a font family's name, a bitmap's width and height
            foreach (var arg in _created)
                if ((name.EndsWith(arg.Key, StringComparison.OrdinalIgnoreCase) || arg.Key.EndsWith(name, StringComparison.OrdinalIgnoreCase))
                    && TryConvert(arg.Value, type, out result))
                    return result;
            switch (name)
            {
                case "Width": return ((Size)GetProperty("Size", typeof(Size))).Width;
                case "Height": return ((Size)GetProperty("Size", typeof(Size))).Height;
                case "Size" when type == typeof(Size) && _created.ContainsKey("width") && _created.ContainsKey("height"):
                    return new Size(Convert.ToInt32(_created["width"] ?? 0), Convert.ToInt32(_created["height"] ?? 0));
                case "Size" when type == typeof(float):
                    return 9f; // a font's size when the system default was asked for
                case "FamilyName":
                    return (_created.TryGetValue("family", out var family) ? (family as FontFamily)?.Name : null) ?? "Sans";
                case "Screens":
                    return new[] { (Screen)GetProperty("PrimaryScreen", typeof(Screen)) };
            }
            // a property the widget sets (a list's DataStore, a window's Content) is null until set;
            // one only the handler provides (a buffer, the supported commands) is made once and kept
            if (!type.IsValueType && type != typeof(string) && type != typeof(Font) && declaringType?.GetProperty(name)?.CanWrite == true)
                return null;
            if (name == "Checked" && type == typeof(bool?)) return false;
            // the children a native container shows: a panel its content, others their controls
            if (name == "VisualControls")
                return Get("Content") is Control content ? new[] { content }
                    : (Widget as Eto.Forms.Container)?.Controls.ToArray() ?? Array.Empty<Control>();
            value = DefaultFor(type, name);
            if (value is HandlerProxy helper) helper.Owner = this;
            if (value != null && !type.IsValueType && !(value is string)) _values[name] = value;
            return value;
        }

        static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value)) return true;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !target.IsEnum && !(value is string))
            {
                result = Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            return false;
        }

        void SetProperty(string name, object value)
        {
            if (name == "Width" || name == "Height")
            {
                var size = (Size)GetProperty("Size", typeof(Size));
                SetProperty("Size", name == "Width" ? new Size((int)value, size.Height) : new Size(size.Width, (int)value));
                return;
            }
            bool changed = _values.TryGetValue(name, out var old) ? !Equals(old, value)
                : value is ValueType || value is string ? !Equals(DefaultFor(value.GetType(), name), value) : value != null;
            _values[name] = value;
            if (name == "Value" || name == "MinValue" || name == "MaxValue") changed |= ClampValue();
            if (changed) Raise(Widget, "On" + (name == "MinValue" || name == "MaxValue" ? "Value" : name) + "Changed");
        }

        /// <summary>A stepper's or slider's value stays within its minimum and maximum; a stepper's is rounded to its decimal places.</summary>
        bool ClampValue()
        {
            if (!(Get("Value") is IComparable v)) return false;
            object clamped = Widget is NumericStepper && v is double d
                ? Math.Round(d, Math.Max(Get("DecimalPlaces") as int? ?? 0, Get("MaximumDecimalPlaces") as int? ?? 0)) : v;
            if (Get("MinValue") is IComparable min && min.GetType() == v.GetType() && ((IComparable)clamped).CompareTo(min) < 0) clamped = min;
            if (Get("MaxValue") is IComparable max && max.GetType() == v.GetType() && ((IComparable)clamped).CompareTo(max) > 0) clamped = max;
            if (Equals(clamped, v)) return false;
            _values["Value"] = clamped;
            return true;
        }

        /// <summary>
        /// Calls a callback of the widget (e.g. OnCheckedChanged, OnClick, OnClosing) as the native control
        /// would: through the callback object the widget hands its handler. Returns false when there is none.
        /// </summary>
        public static bool Raise(Widget widget, string callbackName, EventArgs e = null)
        {
            if (widget == null) return false;
            var callback = ((ICallbackSource)widget).Callback;
            if (callback == null) return false;
            foreach (var iface in callback.GetType().GetInterfaces())
            {
                var m = iface.GetMethod(callbackName);
                if (m == null) continue;
                var ps = m.GetParameters();
                if (ps.Length != 2 || !ps[0].ParameterType.IsInstanceOfType(widget)) continue;
                var args = e;
                if (args == null || !ps[1].ParameterType.IsInstanceOfType(args))
                {
                    if (ps[1].ParameterType == typeof(EventArgs)) args = EventArgs.Empty;
                    else if (ps[1].ParameterType == typeof(CancelEventArgs)) args = new CancelEventArgs();
                    else continue;
                }
                m.Invoke(callback, new object[] { widget, args });
                return true;
            }
            return false;
        }

        /// <summary>What a fresh native control reports for a property it was never given.</summary>
        static object DefaultFor(Type type, string name)
        {
            if (type == typeof(void)) return null;
            if (type == typeof(bool))
                return name == "Enabled" || name == "Visible" || name == "ShowBorder" || name == "TabStop"
                    || name == "Closeable" || name == "Resizable" || name == "IsPrimary" || name == "FontFamilyAvailable"
                    || name == "RecurseToChildren";
            if (type == typeof(int)) return name == "SelectedIndex" || name == "CurrentFilterIndex" ? -1 : 0;
            if (type == typeof(double))
                return name == "MaxValue" ? double.MaxValue : name == "MinValue" ? double.MinValue
                    : name == "Increment" || name == "Opacity" || name == "Zoom" ? 1.0 : 0.0;
            if (type == typeof(float))
                return name == "Scale" || name == "RealScale" || name == "LogicalPixelSize" || name == "Zoom" ? 1f : 0f;
            if (type == typeof(string)) return name == "Text" ? string.Empty : null;
            if (type == typeof(Task)) return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = DefaultFor(type.GetGenericArguments()[0], name);
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { result });
            }
            if (type == typeof(RectangleF) && (name == "Bounds" || name == "WorkingArea")) return new RectangleF(0, 0, 1920, 1080);
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type == typeof(Font)) return new Font(SystemFont.Default);
            if (type == typeof(Screen)) return new Screen();
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsInterface && type.IsGenericType)
            {
                var def = type.GetGenericTypeDefinition();
                var args = type.GetGenericArguments();
                if (args.Length == 1 && (def == typeof(IEnumerable<>) || def == typeof(ICollection<>) || def == typeof(IList<>)
                    || def == typeof(IReadOnlyCollection<>) || def == typeof(IReadOnlyList<>)))
                    return Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
            }
            if (type == typeof(IEnumerable) || type == typeof(IList) || type == typeof(ICollection)) return new ArrayList();
            // helper interfaces a handler exposes (a rich text area's buffer, ...) are served the same way
            if (type.IsInterface && type.IsVisible && !type.IsGenericType && type.Assembly == typeof(Widget).Assembly)
                return Create(type);
            return null;
        }

        /// <summary>The text of an RTF document: groups of fonts, colours and other tables left out, \\par a line break.</summary>
        static string RtfText(string rtf)
        {
            var text = new System.Text.StringBuilder();
            int depth = 0, skipFrom = int.MaxValue;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{') { depth++; continue; }
                if (c == '}') { if (--depth < skipFrom) skipFrom = int.MaxValue; continue; }
                if (c == '\\' && i + 1 < rtf.Length && "\\{}".IndexOf(rtf[i + 1]) >= 0) { if (depth < skipFrom) text.Append(rtf[++i]); continue; }
                if (c == '\\')
                {
                    int start = ++i;
                    if (i >= rtf.Length) break;
                    if (rtf[i] == '\'') { if (depth < skipFrom) text.Append((char)Convert.ToInt32(rtf.Substring(i + 1, 2), 16)); i += 2; continue; }
                    if (!char.IsLetter(rtf[i])) // a control symbol: \* starts an optional group, \~ is a space
                    {
                        if (rtf[i] == '*') skipFrom = Math.Min(skipFrom, depth);
                        else if (rtf[i] == '~' && depth < skipFrom) text.Append(' ');
                        continue;
                    }
                    while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                    string word = rtf.Substring(start, i - start);
                    while (i < rtf.Length && (char.IsDigit(rtf[i]) || rtf[i] == '-')) i++;
                    if (i >= rtf.Length || rtf[i] != ' ') i--;
                    if (word == "fonttbl" || word == "colortbl" || word == "stylesheet" || word == "info") skipFrom = Math.Min(skipFrom, depth);
                    else if (depth < skipFrom && (word == "par" || word == "line")) text.Append('\n');
                    else if (depth < skipFrom && word == "tab") text.Append('\t');
                    continue;
                }
                if (depth < skipFrom && c != '\r' && c != '\n') text.Append(c);
            }
            return text.ToString();
        }

        /// <summary>The pixel size written in a PNG's or ICO's header (empty for other data).</summary>
        static Size ImageSize(Stream stream)
        {
            try
            {
                var head = new byte[24];
                if (stream.CanSeek) stream.Position = 0;
                int n = stream.Read(head, 0, head.Length);
                if (stream.CanSeek) stream.Position = 0;
                if (n >= 24 && head[0] == 0x89 && head[1] == (byte)'P' && head[2] == (byte)'N' && head[3] == (byte)'G')
                    return new Size(BigEndian(head, 16), BigEndian(head, 20));
                if (n >= 8 && head[0] == 0 && head[1] == 0 && head[2] == 1 && head[3] == 0)
                    return new Size(head[6] == 0 ? 256 : head[6], head[7] == 0 ? 256 : head[7]);
            }
            catch (IOException) { }
            catch (NotSupportedException) { }
            return Size.Empty;
        }

        static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
    }
}
