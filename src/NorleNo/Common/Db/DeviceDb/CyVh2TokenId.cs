/*
 * Enumerates token kinds: keywords, punctuation, operators and literal classes such as NAME,
 * QSTRING, BITLIT, INTEGER and REAL. UNKNOWN is first, so a default value is UNKNOWN.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;


public enum CyVh2TokenId
{
    // unknown token
    UNKNOWN,
    ARCHITECTURE,
    ATTRIBUTE,
    BEGINX,
    BUFFER,
    COLON,
    COMMA,
    COMPONENT,
    DIRECTION,
    END,
    ENTITY,
    GENERIC,
    GETS,
    GOESTO,
    IN,
    INOUT,
    IS,
    LP,
    LABEL,
    MAP,
    OF,
    OTHERS,
    OUT,
    PACKAGE,
    PERIOD,
    PORT,
    SEMI,
    SIGNAL,
    TERMINAL,
    USE,
    NAME,
    QSTRING,
    BITLIT,
    INTEGER,
    REAL,
    OR,
    AND,
    NOT,
    PTERMTOEQN,
    RP,
    EOF
};
