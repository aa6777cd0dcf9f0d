// Part of the stand-in for the Rhino host: a named item of a document table (layer, linetype, style, ...).
using System;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
    public abstract class ModelComponent : CommonObject
    {
        public static string NamePathSeparator => "::";
        /// <summary>Set by the table that holds the component; -1 until then.</summary>
        public Guid Id { get; set; }
        public int Index { get; set; } = -1;
        public string Name { get; set; }
    }
}
