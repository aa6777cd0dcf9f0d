// Part of the stand-in for the Rhino host: a prompt on the command line, answered by the next typed tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Host;

namespace Rhino.Input.Custom
{
    public abstract class GetBaseClass : IDisposable
    {
        readonly List<CommandLineOption> _options = new List<CommandLineOption>();
        string _prompt = string.Empty;
        bool _acceptNothing;
        private protected bool _acceptNumber;
        private protected bool _acceptPoint;
        /// <summary>What Enter answers with: the last default set (a number, a point or a string).</summary>
        object _default;

        private protected GetResult _result = GetResult.NoResult;
        private protected Point3d _point = Point3d.Unset;
        private protected double _number = RhinoMath.UnsetValue;
        private protected string _string;
        CommandLineOption _option;

        public void SetCommandPrompt(string prompt) => _prompt = prompt ?? string.Empty;
        public void AcceptNothing(bool enable) => _acceptNothing = enable;
        /// <summary>
        /// acceptZero is ignored here, so a typed zero is taken whenever numbers are; in
        /// RhinoCommon, passing false makes zero be refused.
        /// </summary>
        public void AcceptNumber(bool enable, bool acceptZero) => _acceptNumber = enable;
        public void AcceptPoint(bool enable) => _acceptPoint = enable;
        public void SetDefaultNumber(double value) => _default = value;
        public void SetDefaultPoint(Point3d value) => _default = value.IsValid ? value : null;
        public void SetDefaultString(string value) => _default = value;
        public void ClearCommandOptions() => _options.Clear();

        int Add(CommandLineOption option)
        {
            option.Index = _options.Count + 1;
            _options.Add(option);
            return option.Index;
        }

        public int AddOption(string englishName) => Add(new CommandLineOption(englishName));
        public int AddOption(string englishName, string englishValue) => Add(new CommandLineOption(englishName) { Value = englishValue });
        public int AddOptionToggle(string englishName, ref OptionToggle toggle) => Add(new CommandLineOption(englishName) { Toggle = toggle });
        public int AddOptionDouble(string englishName, ref OptionDouble number) => Add(new CommandLineOption(englishName) { Number = number });
        public int AddOptionEnumList<T>(string englishName, T defaultValue) where T : struct, Enum =>
            AddOptionEnumList(englishName, defaultValue, Enum.GetValues<T>());
        public int AddOptionEnumList<T>(string englishName, T defaultValue, T[] include) where T : struct, Enum =>
            Add(new CommandLineOption(englishName) { ListValues = include.Cast<object>().ToArray(), CurrentListOptionIndex = Math.Max(0, Array.IndexOf(include, defaultValue)) });

        /// <summary>The value picked for the enum list option that ended the last Get.</summary>
        public T GetSelectedEnumValue<T>() where T : struct, Enum =>
            _option?.ListValues != null ? (T)_option.ListValues[_option.CurrentListOptionIndex] : throw new InvalidOperationException("No list option was picked.");

        public GetResult Result() => _result;
        public Result CommandResult() => _result == GetResult.Cancel ? Commands.Result.Cancel : _result == GetResult.Nothing ? Commands.Result.Nothing : Commands.Result.Success;
        public CommandLineOption Option() => _result == GetResult.Option ? _option : null;
        public Point3d Point() => _point;
        public double Number() => _number;
        public string StringResult() => _string;

        internal static bool TryParsePoint(string token, out Point3d point)
        {
            point = Point3d.Unset;
            var parts = token.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            point = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        internal static bool TryParseNumber(string token, out double number) =>
            double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number);

        string PromptLine()
        {
            var text = _prompt;
            if (_options.Count > 0) text += " ( " + string.Join(" ", _options.Select(o => o.Describe())) + " )";
            return text + ":";
        }

        /// <summary>
        /// Prints the prompt and reads tokens until one answers it: Cancel, Enter, an option, or whatever
        /// <paramref name="accept"/> takes (it sets the result). An unknown token is reported and the prompt repeats.
        /// </summary>
        private protected GetResult Read(Func<string, bool> accept)
        {
            _option = null;
            while (true)
            {
                ScriptInput.Print(PromptLine());
                var token = ScriptInput.Next();
                if (token == null) return _result = GetResult.Cancel;
                var word = token.TrimStart('_');
                ScriptInput.Print("  > " + word);
                if (word.Equals("Cancel", StringComparison.OrdinalIgnoreCase) || word.Equals("Escape", StringComparison.OrdinalIgnoreCase))
                    return _result = GetResult.Cancel;
                if (word.Equals("Enter", StringComparison.OrdinalIgnoreCase) || word.Length == 0)
                    return _result = OnEnter();
                var option = MatchOption(word, out var value);
                if (option != null)
                {
                    if (option.Apply(value))
                    {
                        _option = option;
                        return _result = GetResult.Option;
                    }
                    ScriptInput.Print("Invalid value for option " + option.EnglishName + ": " + value);
                    continue;
                }
                if (accept(word)) return _result;
                ScriptInput.Print("Unknown input: " + word);
            }
        }

        /// <summary>Enter takes the default where there is one, else answers with nothing when that is accepted, else cancels.</summary>
        private protected virtual GetResult OnEnter()
        {
            switch (_default)
            {
                case double n: _number = n; return GetResult.Number;
                case Point3d p: _point = p; return GetResult.Point;
                case string s: _string = s; return GetResult.String;
                default: return _acceptNothing ? GetResult.Nothing : GetResult.Cancel;
            }
        }

        CommandLineOption MatchOption(string word, out string value)
        {
            value = null;
            int eq = word.IndexOf('=');
            var name = eq < 0 ? word : word.Substring(0, eq);
            if (eq >= 0) value = word.Substring(eq + 1);
            return _options.FirstOrDefault(o => o.EnglishName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Dispose does nothing here; RhinoCommon's releases the native object behind the getter.
        /// </summary>
        public void Dispose() { }
    }
}
