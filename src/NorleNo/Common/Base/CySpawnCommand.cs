/*
 * Builds and parses one delimited string that holds a spawn command: an optional modifier token,
 * optional redirect switches, the command, then its arguments, all separated by the 0x01
 * character. EncodeCommand joins the non-empty pieces in that order. DecodeCommand splits on the
 * same character and reads the tokens left to right, so both sides must keep the order modifier,
 * redirects, command, arguments. Instances cannot be changed after construction, and the argument
 * list is copied both on the way in and on the way out.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Spawn command container for storing the following formats to use for Spawn
    /// prelink/postlink:
    /// [ModifierPrefix][CyCmdModifier.Delimiter][RedirectSwitch1][Delimiter][RedirectSwitch1][Delimiter]SpawnCommand[Delimiter]Argument1[Delimiter]Argument2[Delimiter]...[Delimiter]ArgumentN
    /// OR
    /// [ModifierPrefix][CyCmdModifier.Delimiter][RedirectSwitch1][Delimiter][RedirectSwitch2][Delimiter]SpawnCommand[Delimiter]Argument1[Delimiter]Argument2[Delimiter]...[Delimiter]ArgumentN[Delimiter]
    /// OR
    /// SpawnCommand[Delimiter]Argument1[Delimiter]Argument2[Delimiter]...[Delimiter]ArgumentN
    /// OR
    /// [ModifierPrefix][CyCmdModifier.Delimiter]SpawnCommand[Delimiter]Argument1[Delimiter]Argument2[Delimiter]...[Delimiter]ArgumentN[Delimiter]
    /// OR
    /// SpawnCommand[Delimiter]Argument1[Delimiter]Argument2[Delimiter]...[Delimiter]ArgumentN[Delimiter]
    /// OR [only has a ModifierPrefix and a SpawnCommand]
    /// [ModifierPrefix][CyCmdModifier.Delimiter]SpawnCommand[Delimiter]
    /// OR
    /// SpawnCommand[Delimiter]
    /// </summary>
	public class CySpawnCommand
	{
		const string SILENT_MODIFIER          = "@";
		const string IGNORE_ERR_MODIFIER      = "-";
		/// <summary>
		/// Evaluates to "-@". DecodeModifier compares the whole token to this exact string, so a
		/// token written "@-" does not decode as ALL.
		/// </summary>
		const string ALL_MODIFIERS            = IGNORE_ERR_MODIFIER + SILENT_MODIFIER;
		const string RedirectDelimiter        = ":";
		const string RedirectStdinSwitch      = "-redirect stdin";
		const string RedirectStdoutSwitch     = "-redirect stdout";
		const string RedirectStderrSwitch     = "-redirect stderr";
		const string RedirectStdouterrSwitch  = "-redirect stdo/e";

		/// <summary>
		/// Decoding splits with RemoveEmptyEntries, so repeated or trailing delimiters produce no
		/// empty tokens.
		/// </summary>
		public const char Delimiter           = (char)0x01;
		public const string CommentIdentifier = "//";

        string          m_command;
        string          m_stdinFile;
        string          m_stdoutFile;
        string          m_stderrFile;
        CyCmdModifier   m_modifier;
        IEnumerable<string> m_args;
        public string Command
        {
            get { return m_command; }
        }
        public CyCmdModifier Modifier
        {
            get { return m_modifier; }
        }
        public string StdinFile
        {
            get { return m_stdinFile; }
        }

        public string StdoutFile
        {
            get { return m_stdoutFile; }
        }

        public string StderrFile
        {
            get { return m_stderrFile; }
        }

        public IEnumerable<string> Arguments
        {
            // Returns a new list on every call, so callers cannot change the stored arguments.
            get { return new List<string>(m_args); }
        }
        #region Interface
		/// <summary>
		/// Stores the values as given and copies the argument sequence into a private list.
		/// </summary>
		public CySpawnCommand(string command, CyCmdModifier modifier, string stdinFile, string stdoutFile, string stderrFile, IEnumerable<string> args)
        {
            m_command = command;
            m_modifier = modifier;
            m_stdinFile = stdinFile;
            m_stdoutFile = stdoutFile;
            m_stderrFile = stderrFile;
            m_args = new List<string>(args);
        }

        public string EncodeCommand()
        {
            // When a modifier is present, the returned string already ends with the delimiter, so
            // the other parts can be appended straight after it.
            string encodedCmd = EncodeModifier(m_modifier);
            List<string> parts = new List<string>();
            List<string> rdSwitches = MakeRedirectionSwitchEncodings();
            parts.AddRange(rdSwitches);
            parts.Add(m_command);
            parts.AddRange(m_args);
            foreach (string part in parts)
            {
                // Null or empty parts are dropped, so empty arguments or an empty redirect file do
                // not survive a round trip.
                if (string.IsNullOrEmpty(part))
                    continue;
                encodedCmd += part + Delimiter;
            }
            // Removes the delimiter added after the last part. For example, command "cc" with
            // argument "a" first becomes "cc\x01a\x01" and then "cc\x01a".
            int idx = encodedCmd.LastIndexOf(Delimiter);
            if (idx > 0)
                encodedCmd = encodedCmd.Substring(0, idx);
            return encodedCmd;
        }
		 public static CySpawnCommand DecodeCommand(string encodedCmd)
        {
            string[] parts = encodedCmd.Split(new char[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length < 1)
            {
                return null;
            }
            int i = 0;
            // Only the first token is checked as a modifier. A command named exactly "@", "-" or
            // "-@" would be read as a modifier instead of a command.
            CyCmdModifier modifier = DecodeModifier(parts[i]);
            if (modifier != CyCmdModifier.NONE)
            {
                // A modifier with no token after it has no command, so decoding fails with null.
                if (parts.Length == 1)
                    return null;
                i++;// advance the index
            }
            string stdinFile = string.Empty;
            string stdoutFile = string.Empty;
            string stderrFile = string.Empty;
            // rd switches are optional
            RedirectSwitch sw;
            string file;

            // Reads redirect tokens until the first token that is not one. A later redirect token
            // is then treated as the command or an argument. If the same switch appears twice, the
            // later file replaces the earlier one.
            while (i < parts.Length && (sw = DecodeRedirecSwitches(parts[i], out file)) != RedirectSwitch.NONE)
            {
                switch (sw)
                {
                    case RedirectSwitch.STDIN:
                        stdinFile = file;
                        break;
                    case RedirectSwitch.STDOUT:
                        stdoutFile = file;
                        break;
                    case RedirectSwitch.STDERR:
                        stderrFile = file;
                        break;
                    case RedirectSwitch.STDOUTERR:
                        // The combined switch puts the same file into both stdout and stderr. This
                        // mirrors the single token the encoder writes when the two file names
                        // match.
                        stdoutFile = stderrFile = file;
                        break;
                }
                i++;// advance the index
            }

            // Every remaining token was a redirect, so there is no command and the result is null.
            if (i >= parts.Length)
                return null;

            // decode the command itself
            string command = parts[i];
            i++;// advance the index

            // decode the arguments
            List<string> args = new List<string>();
            for (int j = i; j < parts.Length; j++)
                args.Add(parts[j]);

            CySpawnCommand spawnCmd = new CySpawnCommand(command, modifier, stdinFile, stdoutFile, stderrFile, args);
            return spawnCmd;
        }
        #endregion

        #region Helpers
		 /// <summary>
		 /// Matches the switch by prefix and takes the file name as everything after the switch
		 /// name plus one delimiter character. The character it skips is not checked to be ":".
		 /// </summary>
		 private static RedirectSwitch DecodeRedirecSwitches(string part, out string file)
		{
			RedirectSwitch sw = RedirectSwitch.NONE;
			file = string.Empty;
			if (part.StartsWith(RedirectStdinSwitch))
			{
				sw = RedirectSwitch.STDIN;
				file = part.Substring(RedirectStdinSwitch.Length + RedirectDelimiter.Length);
			}
			else if (part.StartsWith(RedirectStdoutSwitch))
			{
				sw = RedirectSwitch.STDOUT;
				file = part.Substring(RedirectStdoutSwitch.Length + RedirectDelimiter.Length);
			}
			else if (part.StartsWith(RedirectStderrSwitch))
			{
				sw = RedirectSwitch.STDERR;
				file = part.Substring(RedirectStderrSwitch.Length + RedirectDelimiter.Length);
			}
			else if (part.StartsWith(RedirectStdouterrSwitch))
			{
				sw = RedirectSwitch.STDOUTERR;
				file = part.Substring(RedirectStdouterrSwitch.Length + RedirectDelimiter.Length);
			}
			return sw;
		}

		/// <summary>
		/// Only an exact whole-token match counts. Any other token returns NONE and is left for the
		/// redirect or command steps.
		/// </summary>
		static CyCmdModifier DecodeModifier(string part)
		{
			if (part == SILENT_MODIFIER)
				return CyCmdModifier.SILENT;
			if (part == IGNORE_ERR_MODIFIER)
				return CyCmdModifier.IGNORE_ERR;
			if (part == ALL_MODIFIERS)
				return CyCmdModifier.ALL;
			return CyCmdModifier.NONE;
		}
	
		private List<string> MakeRedirectionSwitchEncodings()
		{
			List<string> encodings = new List<string>();
			string template = "{0}" + RedirectDelimiter + "{1}";
			if (!string.IsNullOrEmpty(m_stdinFile))
				encodings.Add(string.Format(template, RedirectStdinSwitch, m_stdinFile));
			// If stdout and stderr name the same file, compared without regard to case, a single
			// stdo/e switch is written. For example, both set to "log.txt" gives "-redirect
			// stdo/e:log.txt".
			if (!string.IsNullOrEmpty(m_stderrFile) && !string.IsNullOrEmpty(m_stdoutFile) && string.Compare(m_stderrFile, m_stdoutFile, true) == 0)
				encodings.Add(string.Format(template, RedirectStdouterrSwitch, m_stderrFile));
			else if (!string.IsNullOrEmpty(m_stderrFile))
				encodings.Add(string.Format(template, RedirectStderrSwitch, m_stderrFile));
			// Stdout gets its own switch only when it differs from stderr. If stderr is empty, it
			// always differs, so a stdout-only redirect is still written. The output order is
			// stdin, then stderr or stdo/e, then stdout.
			if (!string.IsNullOrEmpty(m_stdoutFile) && string.Compare(m_stderrFile, m_stdoutFile, true) != 0)
				encodings.Add(string.Format(template, RedirectStdoutSwitch, m_stdoutFile));
			return encodings;
		}

		/// <summary>
		/// NONE, or any value with no case below, encodes as an empty string with no delimiter.
		/// </summary>
		private static string EncodeModifier(CyCmdModifier modifier)
		{
			string encodedModifier = string.Empty;
			switch (modifier)
			{
				case CyCmdModifier.SILENT:
					encodedModifier = SILENT_MODIFIER;
					break;
				case CyCmdModifier.IGNORE_ERR:
					encodedModifier = IGNORE_ERR_MODIFIER;
					break;
				case CyCmdModifier.ALL:
					encodedModifier = ALL_MODIFIERS;
					break;
			}
			if (!string.IsNullOrEmpty(encodedModifier))
				encodedModifier += Delimiter;
			return encodedModifier;
		}

        private enum RedirectSwitch
        {
            /// <summary>
            /// NONE marks a token that is not a redirect, and it ends the redirect loop in
            /// DecodeCommand.
            /// </summary>
            NONE = 0,
            STDIN,
            STDOUT,
            STDERR,
            STDOUTERR,
		}
		#endregion
	}
}
