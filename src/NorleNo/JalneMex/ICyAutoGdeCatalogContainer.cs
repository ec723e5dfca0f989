/*
 * One catalog tab that holds folders, components and macros. Each kind has a count and a list, and
 * can be fetched by name through an out parameter.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeCatalogContainer
    {
        String Name { get; }

        int FolderCount { get; }
        IEnumerable<ICyAutoGdeCatalogFolder> Folders { get; }
        CyAutoErr GetFolder(String name, out ICyAutoGdeCatalogFolder folder);

        /// <summary>
        /// Components and macros share the ICyAutoGdeCatalogEntry type, so only the list or getter
        /// an entry came from tells the two apart.
        /// </summary>
        int ComponentCount { get; }
        IEnumerable<ICyAutoGdeCatalogEntry> Components { get; }
        CyAutoErr GetComponent(String name, out ICyAutoGdeCatalogEntry comp);

        int MacroCount { get; }
        IEnumerable<ICyAutoGdeCatalogEntry> Macros { get; }
        CyAutoErr GetMacro(String name, out ICyAutoGdeCatalogEntry macro);
    }
}
