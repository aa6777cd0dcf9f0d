// Part of the stand-in for the Rhino host: the base of the plug-in class; the host creates it, loads and shuts it down.
using System.Collections.Generic;
using System.Reflection;
using Rhino.FileIO;
using Rhino.UI;

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
        PersistentSettings _settings;

        public Assembly Assembly => GetType().Assembly;
        public string Version => Assembly.GetName().Version?.ToString();
        public PersistentSettings Settings => _settings ??= PersistentSettings.Load(Assembly.GetName().Name);
        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
        protected virtual void OnShutdown() { }
        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }
        protected virtual void OptionsDialogPages(List<OptionsDialogPage> pages) { }
        protected virtual void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages) { }

        internal LoadReturnCode Load(ref string errorMessage) => OnLoad(ref errorMessage);
        internal void Shutdown() { OnShutdown(); _settings?.Save(); }
        internal bool CallShouldWriteDocument(FileWriteOptions options) => ShouldCallWriteDocument(options);
        internal void CallWriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) => WriteDocument(doc, archive, options);
        internal void CallReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) => ReadDocument(doc, archive, options);
        internal List<OptionsDialogPage> GetOptionsPages() { var pages = new List<OptionsDialogPage>(); OptionsDialogPages(pages); return pages; }
        internal List<OptionsDialogPage> GetDocumentPropertiesPages(RhinoDoc doc) { var pages = new List<OptionsDialogPage>(); DocumentPropertiesDialogPages(doc, pages); return pages; }
    }
}
