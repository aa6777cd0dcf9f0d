// Part of the stand-in for the Rhino host: the typed input that drives commands and dialogs, and the printed output.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Rhino.Host
{
    /// <summary>The queue of typed tokens that prompts and modal dialogs read, and the console they print to.</summary>
    public static class ScriptInput
    {
        static readonly LinkedList<string> _tokens = new LinkedList<string>();

        /// <summary>Where prompts, results and dialogs are printed.</summary>
        public static TextWriter Out { get; set; } = System.Console.Out;

        public static void Print(string line) => Out.WriteLine(line);

        /// <summary>Splits typed input on white space; double quotes group.</summary>
        public static List<string> Split(string script)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in script ?? string.Empty)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (any) result.Add(current.ToString());
                    current.Clear(); any = false;
                }
                else { current.Append(c); any = true; }
            }
            if (any) result.Add(current.ToString());
            return result;
        }

        public static void Enqueue(IEnumerable<string> tokens)
        {
            foreach (var t in tokens) _tokens.AddLast(t);
        }

        public static int Count => _tokens.Count;

        /// <summary>Puts tokens ahead of those still waiting, keeping their order.</summary>
        public static void PushFront(IEnumerable<string> tokens)
        {
            var node = _tokens.First;
            foreach (var t in tokens)
            {
                if (node == null) _tokens.AddLast(t); else _tokens.AddBefore(node, t);
            }
        }

        /// <summary>The next token, or null when the input is used up.</summary>
        public static string Next()
        {
            if (_tokens.Count == 0) return null;
            var t = _tokens.First.Value;
            _tokens.RemoveFirst();
            return t;
        }

        public static string Peek() => _tokens.Count == 0 ? null : _tokens.First.Value;

        /// <summary>Leaves a token for the next reader (a dialog closed by a token it does not know).</summary>
        public static void PushBack(string token) => _tokens.AddFirst(token);

        public static void Clear() => _tokens.Clear();
    }
}
