namespace NorleNo.Common.Base
{
    public enum CyFileType
    {
        /// <summary>
        /// Header file
        /// </summary>
        HEADER,
        /// <summary>
        /// .lib file
        /// </summary>
        LIBRARY,
        /// <summary>
        /// .o files
        /// </summary>
        OBJECT,
        /// <summary>
        /// .c files
        /// </summary>
        SOURCE_C,
        /// <summary>
        /// .s files
        /// </summary>
        SOURCE_ASM,
        /// <summary>
        /// .ld files
        /// </summary>
        LINKER_SCRIPT,
        /// <summary>
        /// Documentation files.
        /// </summary>
        DOC,
        /// <summary>
        /// Files of all other types.
        /// </summary>
        OTHER,
    };
}
