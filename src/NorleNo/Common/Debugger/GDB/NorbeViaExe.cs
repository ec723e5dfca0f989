/*
 * One value per external tool, named as GDB, OBJ_DUMP, READ_ELF and the like, with values numbered
 * from zero.
 */
namespace NorleNo.Common.Debugger.GDB
{
    public enum NorbeViaExe
    {
        ADDR_2_LINE,
        AR,
        CPP_FILT,
        GDB,
        NM,
        OBJ_COPY,
        OBJ_DUMP,
        RAN_LIB,
        READ_ELF,
        RUN,
        SIZE,
        STRINGS,
        STRIP,
        STUB
    }
}
