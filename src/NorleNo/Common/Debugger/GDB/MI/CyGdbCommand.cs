/*
 * Defines the base for command objects that hold a fixed command string, collect output lines
 * through AddOutput, and hand results to a subclass's ParseResult and ReportError. The chain flags
 * are plain settable state that callers use to mark a command's place in a sequence; nothing here
 * reads them. The generic subclass adds a callback and a client object, both fixed at
 * construction. The static helpers build quoted, backslash-escaped argument text.
 */
using NorleNo.Common.Base;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;


namespace NorleNo.Common.Debugger.GDB.MI
{
    internal abstract class CyGdbCommand
    {
        private readonly string m_cmd_string;

        /// <summary>
        /// These are only stored; this class never reads them, so their meaning rests with whoever
        /// sets and checks them.
        /// </summary>
        private bool m_start_of_chain = false;
        private bool m_end_of_chain = false;
        private bool m_part_of_chain = false;

        protected IList<string> m_output;

        protected CyGdbCommand(string str)
        {
            m_cmd_string = str;
            m_output = new List<string>();
        }

        public virtual string CommandString
        {
            get
            {
                return m_cmd_string;
            }
        }

        public bool StartOfChain
        {
            get
            {
                return m_start_of_chain;
            }
            set
            {
                m_start_of_chain = value;
            }
        }

        public bool EndOfChain
        {
            get
            {
                return m_end_of_chain;
            }
            set
            {
                m_end_of_chain = value;
            }
        }

        public bool PartOfChain
        {
            get
            {
                return m_part_of_chain;
            }
            set
            {
                m_part_of_chain = value;
            }
        }

        public virtual bool EndChainOnFailure
        {
            get
            {
                return true;
            }
        }

        public bool ParseResult(string result)
        {
            // Passes a shared zero-length array as the CLI output, so implementations receive an
            // empty list; the array is fixed-size, so adding to it throws NotSupportedException.
            return ParseResult(result, EMPTY_STRING_ARRAY);
        }

        public abstract bool ParseResult(string result, IList<string> cliOutput);

        public void AddOutput(string line)
        {
            m_output.Add(line);
        }

        public override string ToString()
        {
            return CommandString;
        }

        public abstract CyGdbCommandType CommandType
        { get; }

        public abstract void ReportError(CyErr error);

        private static readonly string[] EMPTY_STRING_ARRAY = new string[0];

        protected static string QuoteData(string data)
        {
            // Wraps data as quote, backslash, quote, then the data, then backslash, quote, quote.
            // For data a\b, EscapeSlashes first doubles the backslash, giving "\"a\\b\"".
            var sb = new StringBuilder("\"\\\"");
            sb.Append(EscapeSlashes(data));
            sb.Append("\\\"\"");
            return sb.ToString();
        }

        internal static string EscapeSlashes(string data)
        {
            // escape all backslash
            var sb = new StringBuilder();
            // Doubles every backslash and copies other characters unchanged; an empty string
            // yields an empty string, and a null argument makes the foreach throw
            // NullReferenceException.
            foreach (var c in data)
            {
                if (c == '\\')
                {
                    sb.Append("\\\\");
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }

    [DebuggerDisplay("{CommandString}")]
    internal abstract class CyGdbCommand<Tcb, Tclient> : CyGdbCommand
    {
        /// <summary>
        /// Set once in the constructor and exposed read-only through Callback and Client; this
        /// class never invokes the callback itself.
        /// </summary>
        private readonly Tcb m_callback;
        private readonly Tclient m_client_data;

        protected CyGdbCommand(string str, Tcb cb, Tclient client)
		: base(str)
        {
            m_callback = cb;
            m_client_data = client;
        }

        public Tclient Client
        {
            get
            {
                return m_client_data;
            }
        }

        public Tcb Callback
        {
            get
            {
                return m_callback;
            }
        }
    }
}
