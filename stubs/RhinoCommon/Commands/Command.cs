// Part of the stand-in for the Rhino host: the base of every command; the host creates one of each.
using Rhino.PlugIns;

namespace Rhino.Commands
{
    public abstract class Command
    {
        public PlugIn PlugIn { get; internal set; }
        public abstract string EnglishName { get; }
        protected virtual string CommandContextHelpUrl => string.Empty;
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);
    }
}
