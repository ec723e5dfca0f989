namespace NorleNo.JalneMex
{
    /// <summary>
    /// One component or macro entry listed in the catalog.
    /// </summary>
    public interface ICyAutoGdeCatalogEntry
    {
        // Component name stored in the ".cylib" files.
        string EntryName { get; }

        // Inteded display name stored in the ".cylib" files.
        // Do not use to refer to an indetermined component since it may contain spaces.
        string DisplayName { get; }

        /// <summary>
        /// Version of the entry as major and minor numbers.
        /// </summary>
        int MajorVersion { get; }
        int MinorVersion { get; }

        // Path to *.cylib file that provides the specific component.
        // If this is a latest version entry it will give the path of the latest version since
        // no distinction in made in the .cylib file.
        string FilePath { get; }

        /// <summary>
        /// Opens the data sheet of the entry.
        /// </summary>
        CyAutoErr OpenDataSheet();
        CyAutoErr OpenCompWebPage();

        /// <summary>
        /// Fills result with paths of example projects that use the entry.
        /// </summary>
        CyAutoErr FindExamplePrjs(out string[] result);
    }
}
