/*
 * Wraps another TextWriter and turns each bare line feed in the text written into a carriage
 * return plus line feed. It remembers the last character written, so a \r\n split across two Write
 * calls is not doubled. If the wrapped writer's NewLine is anything other than \r\n, strings are
 * passed straight through. Every overload builds a string and routes it through Write(string).
 * Closing or disposing this wrapper also closes the wrapped writer.
 */
using System;
using System.IO;
using System.Text;

namespace NorleNo.Common.Base {
	public class CyTextWriterHelper : TextWriter {
		protected char m_lastChar;
		protected TextWriter m_strm;
		protected Encoding m_encoding;
		protected bool m_bPassThrough;

		public CyTextWriterHelper(TextWriter outstrm) {
			m_encoding = outstrm.Encoding;
			// For example, a target whose NewLine is "\n" gets text unchanged, with no \r added.
			m_bPassThrough = (outstrm.NewLine != "\r\n");
			m_strm = outstrm;
			m_lastChar = '\x0';
		}

		public override void Write(string value) {
			if (m_bPassThrough) {
				if (value != null) {
					m_strm.Write(value);
				}
				return;
			}
			int len = (value != null) ? value.Length : 0;
			for (int i = 0; i < len; i++) {
				char val = value[i];
				switch (val) {
					// Example: "a\nb" is written as a, \r, \n, b. "a\r\nb" is written the same,
					// with no extra \r, because m_lastChar is '\r' when the \n is reached.
					case '\n':
						if (m_lastChar != '\r')
							m_strm.Write('\r');
						m_strm.Write('\n');
						break;
					default:
						m_strm.Write(val);
						break;
				}
				// Carried across calls, so a string ending in '\r' still suppresses the \r before
				// a '\n' that starts the next string.
				m_lastChar = val;
			}
		}
		private void LocalWriteLine() {
			m_strm.WriteLine();
			// Set to '\n' so a '\r' written before this line end cannot suppress the \r of a later
			// bare line feed.
			m_lastChar = '\n';
		}
		public override void Write(char value) {
			Write(new string(value, 1));
		}
		public override void Write(char[] buffer) {
			Write(new string(buffer));
		}
		public override void Write(char[] buffer, int index, int count) {
			// Copies count characters from index into a new array so only that slice is converted.
			char[] tmp = new char[count];
			Array.Copy(buffer, index, tmp, 0, count);
			Write(tmp);
		}
		public override void Write(string format, params object[] arg) {
			string tmp = String.Format(format, arg);
			Write(tmp);
		}
		public override void Write(string format, object arg0) {
			string tmp = String.Format(format, arg0);
			Write(tmp);
		}
		public override void Write(string format, object arg0, object arg1) {
			string tmp = String.Format(format, arg0, arg1);
			Write(tmp);
		}
		public override void Write(string format, object arg0, object arg1, object arg2) {
			string tmp = String.Format(format, arg0, arg1, arg2);
			Write(tmp);
		}
		public override void WriteLine() {
			LocalWriteLine();
		}
		public override void WriteLine(char value) {
			Write(new string(value, 1));
			LocalWriteLine();
		}
		public override void WriteLine(char[] buffer) {
			Write(new string(buffer));
			LocalWriteLine();
		}
		public override void WriteLine(char[] buffer, int index, int count) {
			for (int i = 0; i < count; i++) {
				// Each character goes through Write(char), so the line-feed conversion still
				// applies.
				Write(buffer[i + index]);
			}
			LocalWriteLine();
		}
		public override void WriteLine(string format, params object[] arg) {
			string tmp = String.Format(format, arg);
			Write(tmp);
			LocalWriteLine();
		}
		public override void WriteLine(string format, object arg0) {
			string tmp = String.Format(format, arg0);
			Write(tmp);
			LocalWriteLine();
		}
		public override void WriteLine(string format, object arg0, object arg1) {
			string tmp = String.Format(format, arg0, arg1);
			Write(tmp);
			LocalWriteLine();
		}
		public override void WriteLine(string format, object arg0, object arg1, object arg2) {
			string tmp = String.Format(format, arg0, arg1, arg2);
			Write(tmp);
			LocalWriteLine();
		}
		public override void Flush() {
			m_strm.Flush();
		}
		public override void Close() {
			Dispose();
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The wrapped writer is owned by this wrapper and closed with it.
				m_strm.Close();
			}
			base.Dispose(disposing);
		}
		public override Encoding Encoding {
			get {
				return m_encoding;
			}
		}
		public TextWriter Stream {
			get {
				return m_strm;
			}
		}
	}
}
