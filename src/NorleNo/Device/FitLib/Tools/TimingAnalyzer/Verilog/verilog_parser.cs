/*
 * Declares the contract between lexer and parser for Verilog input, in the same form as the SDF
 * one: a token source interface, token codes and an error callback.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    using NorleNo.Common.Base;

    /// <summary>
    /// Same members as the SDF yyInput but a separate type, so a class implementing only that one
    /// cannot be passed where this one is required.
    /// </summary>
    public interface yyInput
    {
        int token();
        object yyval();
        location yyloc();
    }

    public enum yytokentype
    {
        EOF,
        /// <summary>
        /// ALWAYS is 258 and each later member adds one, so inserting or removing a name shifts
        /// every code after it, down to RNUMBER at the end.
        /// </summary>
        ALWAYS=258, AND, ASSIGN, AUTOMATIC, BEGIN, BUF, BUFIF0, BUFIF1, CASE, CASEX,
        CASEZ, CELL, CMOS, CONFIG, DEASSIGN, DEFAULT, DEFPARAM, DESIGN, DISABLE, EDGE,
        ELSE, END, ENDCASE, ENDCONFIG, ENDFUNCTION, ENDGENERATE, ENDMODULE, ENDPRIMITIVE,
        ENDSPECIFY, ENDTABLE, ENDTASK, EVENT, FOR, FORCE, FOREVER, FORK, FUNCTION,
        GENERATE, GENVAR, HIGHZ0, HIGHZ1, IF, IFNONE, INCDIR, INCLUDE, INITIAL, INOUT,
        INPUT, INSTANCE, INTEGER, JOIN, LARGE, LIBLIST, LIBRARY, LOCALPARAM, MACROMODULE,
        MEDIUM, MODULE, NAND, NEGEDGE, NMOS, NOR, NOSHOWCANCELLED, NOT, NOTIF0, NOTIF1,
        OR, OUTPUT, PARAMETER, PMOS, POSEDGE, PRIMITIVE, PULL0, PULL1, PULLDOWN, PULLUP,
        PULSESTYLE_ONEVENT, PULSESTYLE_ONDETECT, RCMOS, REAL, REALTIME, REG, RELEASE,
        REPEAT, RNMOS, RPMOS, RTRAN, RTRANIF0, RTRANIF1, SCALARED, SHOWCANCELLED, SIGNED,
        SMALL, SPECIFY, SPECPARAM, STRONG0, STRONG1, SUPPLY0, SUPPLY1, TABLE, TASK, TIME,
        TRAN, TRANIF0, TRANIF1, TRI, TRI0, TRI1, TRIAND, TRIOR, TRIREG, UNSIGNED, USE,
        UWIRE, VECTORED, WAIT, WAND, WEAK0, WEAK1, WHILE, WIRE, WOR, XNOR, XOR,
        EXCL, HASH, DOLLAR, PERCENT, AMP, LPAREN, RPAREN, ASTERISK2, ASTERISK, PLUS,
        COMMA, MINUS, PERIOD, SLASH, COLON, SEMI, LBRACKET, RBRACKET, AT, LBRACE, RBRACE,
        LT, LE, GT, GE,
        LAND, TRIPLE_AMP, LOR, EQ, NE, EQ_CASE, NE_CASE,
        TILDE, VBAR, CARET, TILDE_CARET, TILDE_AMP, TILDE_VBAR, LSHIFT, LROT, RSHIFT, RROT,
        /// <summary>
        /// ZERO, ONE and DONTCARE here are token codes, not the CyVerilogTableInputValues flags of
        /// the same names, and their numbers differ: the flag ZERO is 1, while this token is far
        /// above 258.
        /// </summary>
        QUESTION, EQUAL, ARROW, ZERO, ONE, DONTCARE, BOOLEAN, RISING, FALLING, POSTRANSITION, NEGTRANSITION, IDENTIFIER, STRING, NUMBER, RNUMBER
    }

    /// <summary>
    /// Shares its name and signature with the SDF parser's delegate, so a file importing both
    /// namespaces must qualify which one it means.
    /// </summary>
    public delegate void PrintErrorDelegate(location loc, string msg);
}
