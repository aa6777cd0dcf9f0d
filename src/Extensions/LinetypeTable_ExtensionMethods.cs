using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System.Collections.Generic;
using System.Linq;



namespace TELSAZO.Grade.Extensions
{
    /// <summary>
    /// Finds linetypes by name, copying them from the plug-in's template cache or creating them
    /// when missing.
    /// </summary>
    public static class LinetypeTable_ExtensionMethods
    {
        /// <summary>
        /// A null or empty name gives null. A linetype already in the document wins over the cache;
        /// with no match, a linetype with a single segment of length 1.0 is added.
        /// </summary>
        public static Linetype FindOrCreate(this LinetypeTable table, string name, bool use_cache)
        {
            Linetype good_linetype = null;
            
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            good_linetype = table.FindName(name);
            if (good_linetype != null)
            {
                return good_linetype;
            }

            if (use_cache)
            {
                //search our cache first and add from cache is possible with same settings...
                foreach (Linetype cached_linetype in CalviViaPlugIn.Instance.TemplateCacheLinetypes)
                {
                    // Deleted cache entries are skipped so that a removed template linetype is
                    // never copied.
                    if (cached_linetype.Name == name && !cached_linetype.IsDeleted)
                    {
                        //need to copy this one to the doc
                        return table[table.Add(cached_linetype)];
                    }
                }
            }

            return table[table.Add(name, new List<double>(){1.0})];


        }

        /// <summary>
        /// Maps an index in the template cache to a document linetype found or created by its name.
        /// Returns null when no live cache entry has that index.
        /// </summary>
        public static Linetype FindOrCreateByCachedIndex(this LinetypeTable table, int cache_index)
        {
            foreach (Linetype linetype in CalviViaPlugIn.Instance.TemplateCacheLinetypes)
            {
                if (linetype.Index == cache_index && !linetype.IsDeleted)
                {
                    // An entry missing from the document is copied from the cache with its pattern.
                    return table.FindOrCreate(linetype.Name, true);
                }
            }

            return null;
        }


    }
}
