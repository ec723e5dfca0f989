namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Image indexes in the syntax editor's reflection image list for the items of member lists
    /// (the same indexes the parameter table view uses).
    /// </summary>
    public static class CyIImageProvider
    {
        public static class ImageListItemIndex
        {
            /// <summary>true and false.</summary>
            public const int BOOLEAN_LITERAL = 51;
            /// <summary>The values of an enumerated type.</summary>
            public const int CLASS = 38;
        }
    }
}
