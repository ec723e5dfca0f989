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
        // Other names in use.
        Header = HEADER, header = HEADER, CUST_FILE_TYPE_Header = HEADER, Inc = HEADER, LIB = LIBRARY, Lib = LIBRARY,
        Library = LIBRARY, library = LIBRARY, CUST_FILE_TYPE_Library = LIBRARY, StaticLib = LIBRARY, STATIC_LIB = LIBRARY, CLIBRARY = LIBRARY,
        Object = OBJECT, CUST_FILE_TYPE_Object = OBJECT, CYBINARY = OBJECT, C = SOURCE_C, CFILE = SOURCE_C, CFile = SOURCE_C,
        CYFILETYPE_C = SOURCE_C, CYFILETYPE_CPP = SOURCE_C, SourceC = SOURCE_C, CUST_FILE_TYPE_SourceC = SOURCE_C, HARD_C = SOURCE_C, COMPILE = SOURCE_C,
        Compile = SOURCE_C, Source = SOURCE_C, source = SOURCE_C, Src = SOURCE_C, ASM = SOURCE_ASM, AFILE = SOURCE_ASM,
        AsmFile = SOURCE_ASM, SourceAsm = SOURCE_ASM, sourceAsm = SOURCE_ASM, CUST_FILE_TYPE_SourceAsm = SOURCE_ASM, ASSEMBLE = SOURCE_ASM, Linker = LINKER_SCRIPT,
        LINK_FILE = LINKER_SCRIPT, linkerScript = LINKER_SCRIPT, CUST_FILE_TYPE_Linker = LINKER_SCRIPT, Doc = DOC, doc = DOC, CUST_FILE_TYPE_Doc = DOC,
        Other = OTHER, other = OTHER, CUST_FILE_TYPE_None = OTHER, ARM_MDK = OTHER,
    };
}
