/*
 * Declares the contract between lexer and parser for SDF input: token codes, a token source
 * interface and an error callback that gets a position and a message.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf
{
    using NorleNo.Common.Base;

    /// <summary>
    /// token() returns the next token code, and yyval and yyloc give that token's value and
    /// position, typed as object and location.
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
        /// Named tokens count up from 258, so LPAREN is 258 and RPAREN 259, while EOF stays 0;
        /// codes 1 to 257 are left free, the range bison-style parsers keep for character literals
        /// and their own reserved codes.
        /// </summary>
        LPAREN=258, RPAREN, QUESTION, COLON, DELAYFILE, SDFVERSION, DESIGN,		DATE,
        VENDOR, PROGRAM, VERSION, DIVIDER, VOLTAGE, PROCESS, TEMPERATURE, TIMESCALE,
        CELL, CELLTYPE, INSTANCE, DELAY, TIMINGCHECK, TIMINGENV, PATHPULSE, PATHPULSEPERCENT,
        ABSOLUTE, INCREMENT, IOPATH, COND, CONDELSE, RETAIN, PORT, INTERCONNECT, DEVICE,
        SETUP, HOLD, SETUPHOLD, RECOVERY, REMOVAL, RECREM, SKEW, WIDTH, PERIOD, NOCHANGE,
        NAME, EXCEPTION, PATHCONSTRAINT, PERIODCONSTRAINT, SUM, DIFF, SKEWCONSTANT,
        ARRIVAL, DEPARTURE, SLACK, WAVEFORM, POSEDGE, NEGEDGE,
        EXCL, TILDE, ASTERISK, SLASH, PERCENT, PLUS, MINUS, LSHIFT, RSHIFT,
        LT, LE, GT, GE, EQ, NE, EQ_CASE, NE_CASE, AMP, CARET, CARET_TILDE, VBAR, AMP_AMP, VBAR_VBAR,
        IDENTIFIER, QSTRING, TSVALUE, DNUMBER, RNUMBER, SCALAR_CONSTANT
    }

    /// <summary>
    /// Same name and signature as the Verilog parser's delegate in another namespace, so code
    /// importing both namespaces must qualify it.
    /// </summary>
    public delegate void PrintErrorDelegate(location loc, string msg);
}
