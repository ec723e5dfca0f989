/*
 * Runs find and replace over a file on disk that is not open in the editor. The constructor only
 * opens the file, and SetFindReplaceCfg must come next: it reads the whole text, splits it into
 * lines and queues them for a forward search or stacks them for a reverse one. For a project-wide
 * replace it also opens a temporary file. GetNext hands out one line at a time and first copies
 * the previous line into that temporary file; Replace writes its own text in place of the current
 * line. CleanUp writes out the remaining lines, restores line order after a reverse pass and
 * copies the result over the original.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using ActiproSoftware.SyntaxEditor;

using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common {
	public class CyFindReplaceTextProxy : ICyFindReplaceDoc, IDisposable {
		/// <summary>
		/// Carries the location list to the UI thread and brings the rectangle back, since an out
		/// parameter cannot cross BeginInvoke.
		/// </summary>
		public class DisplayArgs {
			public DisplayArgs(IList<CyDocLoc> list) {
				m_list = list;
			}
			public IList<CyDocLoc> m_list;
			public Rectangle m_rect;
		}
		/// <summary>
		/// Checked only for reverse searches, which must hold every line on a stack.
		/// </summary>
		const long MAX_FILE_SIZE = 20 * 1024*1024;// 20MB

		public CyFindReplaceTextProxy(string path, WellaTo framework) {
			m_framework = framework;
			m_path = path;
			m_lines = new CyVector<string>();
			m_writeLocation = string.Empty;
			m_delayWrite = false;
			m_invalid = false;
			m_lineQueue = new Queue<string>();
			m_lineStack = new Stack<string>();
			m_timer = new CyProfTimer();
			m_lock = new object();

			// this can happen if attempting to farm through the Program Files folder
			// where the current user has insufficient permissions
			try {
				// Read-write access is tried first, then read-only on UnauthorizedAccessException.
				// Any other failure leaves m_file null, so SetFindReplaceCfg later returns "failed
				// to open".
				m_fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				m_file = new FileInfo(path);
			} catch (UnauthorizedAccessException) {
				try {
					m_fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					m_file = new FileInfo(path);
				} catch (Exception) {
					m_invalid = true;
				}
			} catch (Exception) {
				m_invalid = true;
			}
		}
		/// <summary>
		/// Passing true throws away the temporary file. Passing false finishes it and, for a
		/// project replace, copies it over the source. Reads m_cfg, so SetFindReplaceCfg must have
		/// run.
		/// </summary>
		public void CleanUp(bool ignoreChangesMade) {
			if (ignoreChangesMade) {
				if (m_writeStream != null)
					m_writeStream.Close();
				if (File.Exists(m_writeLocation))
					File.Delete(m_writeLocation);
			} else {
				try {
					if (m_writeStream != null) {
						// m_delayWrite means Replace already wrote the current line. A line with
						// nothing after it gets no trailing newline, so the line split
						// round-trips.
						if (m_delayWrite) {
							// nothing left to write for the last line
						} else if (EndOfFile) {
							m_writeStream.Write(m_lastReadLine);
						} else {
							m_writeStream.WriteLine(m_lastReadLine);
						}
						while (!EndOfFile) {
							string line = string.Empty;
							if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Forward) {
								line = m_lineQueue.Dequeue();
							} else {
								line = m_lineStack.Pop();
							}
							if (EndOfFile)
								m_writeStream.Write(line);
							else
								m_writeStream.WriteLine(line);

						}
					}
				} catch (Exception e) {

					// On a write failure the message is reported and the partial output is
					// discarded.
					edt.FindReplaceCleanUp(CyApp.CurrentMsgMgr, e.Message, m_path, System.Windows.Forms.Application.ProductName);
					CleanUp(true);
					return;
				}

				if (m_searchType == CyAutoFwkFindSearchType.ReplaceProject) {
					try {
						if (m_writeStream != null)
							m_writeStream.Close();
						if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Reverse) {
							// A reverse pass writes lines last-first. For lines a, b, c the file
							// holds c, b, a, and reversing it gives a, b, c again.
							string[] written = File.ReadAllText(m_writeLocation).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
							Array.Reverse(written);
							File.WriteAllText(m_writeLocation, string.Join(Environment.NewLine, written));
						}

						File.Copy(m_writeLocation, m_path, true);
					} catch (Exception e) {
						edt.FindReplaceCopyError(CyApp.CurrentMsgMgr, e.Message, m_writeLocation, m_path, System.Windows.Forms.Application.ProductName);
					} finally {
						// The temporary file is removed whether or not the copy succeeded.
						if (!String.IsNullOrEmpty(m_writeLocation))
							File.Delete(m_writeLocation);
					}
				}
			}
		}
		#region IFindReplaceDoc implementation
		/// <summary>
		/// True once the container for the current direction is empty.
		/// </summary>
		public bool EndOfFile {
			get {
				if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Forward) {
					return this.m_lineQueue.Count == 0;
				} else {
					return this.m_lineStack.Count == 0;
				}
			}
		}
		public bool ProxyInvalid { get { return m_invalid; } }
		public bool IsProxy { get { return true; } }
		public string CanonicalName { get { return m_path; } }

		public CyErr SetFindReplaceCfg(CyAutoFwkFindInfo cfg) {
			m_cfg = cfg;
			m_searchType = cfg.SearchType;
			if (m_file == null)
				return new CyErr("failed to open");

			// For a 30 MB file this reports "30 MB" against the "20 MB" limit, closes the stream
			// and gives up.
			if ((m_file.Length > MAX_FILE_SIZE) && (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Reverse)) {
				fmk.FileToLargeForReverseSearch(CyApp.CurrentMsgMgr, CanonicalName, (m_file.Length / (1024 * 1024)) + " MB", (MAX_FILE_SIZE / (1024 * 1024)) + " MB", Application.ProductName);
				if (m_fs != null)
					m_fs.Close();
				return new CyErr("file too large");
			}

			try {
				m_readStream = new StreamReader(m_fs);
				if (m_searchType == CyAutoFwkFindSearchType.ReplaceProject) {
					m_writeLocation = Path.GetTempFileName();
					m_writeStream = new StreamWriter(m_writeLocation);
				}
				m_timer.Resume();
				string str = m_readStream.ReadToEnd();
				FileAttributes attributes = m_file.Attributes;
				// Both CRLF and bare LF end a line, so files with either convention split into
				// lines.
				string[] lines = str.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
				if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Forward) {
					// Stack(lines) pushes in array order, so the last line pops first.
					this.m_lineQueue = new Queue<string>(lines);
				} else {
					this.m_lineStack = new Stack<string>(lines);
				}
				m_timer.Suspend(null);
			} catch (Exception e) {
				return new CyErr(e.Message);
			} finally {
				if (m_readStream != null)
					m_readStream.Close();
				if (m_fs != null)
					m_fs.Close();
				if (m_searchType != CyAutoFwkFindSearchType.ReplaceProject)
					if (m_writeStream != null)
						m_writeStream.Close();
			}
			return CyErr.Ok;
		}
		/// <summary>
		/// Ids are zero-based line indexes. Forward they count up from 0. In reverse they start at
		/// Count - 1 before the pop, so three lines give 2, 1, 0. A reverse search starts at the
		/// end of the line.
		/// </summary>
		public void GetNext(object prevID, out string text, out int startOffset, out object id, out CyErr err) {
			int newID;
			if (m_cfg.Direction == CyAutoFwkFindReplaceDirection.Forward) {
				if (prevID == null)
					newID = 0;
				else
					newID = (int)prevID + 1;
				// Copies the previous line to the output unless Replace already wrote a substitute
				// for it.
				if ((m_lastReadLine != null) && (m_searchType == CyAutoFwkFindSearchType.ReplaceProject)) {
					if (!m_delayWrite) {
						m_writeStream.WriteLine(m_lastReadLine);
					}
					m_delayWrite = false;
				}
				this.m_lastReadLine = this.m_lineQueue.Dequeue();
				text = m_lastReadLine;
				startOffset = 0;
			} else {
				if (prevID == null)
					newID = m_lineStack.Count - 1;
				else
					newID = (int)prevID - 1;
				if ((m_lastReadLine != null) && (m_searchType == CyAutoFwkFindSearchType.ReplaceProject)) {
					if (!m_delayWrite) {
						m_writeStream.WriteLine(this.m_lastReadLine);
					}
					m_delayWrite = false;
				}
				m_lastReadLine = m_lineStack.Pop();
				text = m_lastReadLine;
				startOffset = text.Length;
			}
			id = newID;
			err = CyErr.OK;
			return;
		}
		/// <summary>
		/// Writes the replacement where the current line belongs, with no newline if it is the last
		/// line. The flag keeps GetNext and CleanUp from also writing the original.
		/// </summary>
		public CyErr Replace(object id, string replacement) {
			try {
				if (EndOfFile)
					m_writeStream.Write(replacement);
				else
					m_writeStream.WriteLine(replacement);
				m_lastReadLine = replacement;
				m_delayWrite = true;
				return CyErr.Ok;
			} catch (Exception e) {
				return new CyErr(e.Message);
			}
		}
		public IList<CyDocLoc> GetDocLoc(object id, int startOffset, int len, CyAutoFwkFindInfo cfg, out CyErr err) {
			List<CyDocLoc> lst = new List<CyDocLoc>();
			// Converts the id to a one-based line number. Id 4, offset 3 and length 5 give "5.3"
			// and "5.8".
			id = ((int)id) + 1;
			int endOffset = startOffset + len;
			lst.Add(new CyDocLoc(this.CanonicalName, "linecol", id.ToString() + "." + startOffset.ToString(), this.m_lastReadLine)); //start
			lst.Add(new CyDocLoc(this.CanonicalName, "linecol", id.ToString() + "." + endOffset.ToString(), this.m_lastReadLine)); //end
			err = CyErr.OK;
			return lst;
		}
		delegate CyErr _displayDelegate(DisplayArgs args);
		/// <summary>
		/// Re-enters itself on the UI thread and blocks in EndInvoke until that call returns.
		/// </summary>
		private CyErr _display(DisplayArgs args) {
			CyApp app = (CyApp)CyApp.GetCurrentApp();
			if (app.InvokeRequired) {
				IAsyncResult a = app.BeginInvoke(new _displayDelegate(_display), new object[] { args } );
				return (CyErr) app.EndInvoke(a);
			} else {
				lock (m_lock) {
					return DisplayFindResult(args.m_list, out args.m_rect);
				}
			}
		}
		/// <summary>
		/// Discards pending output and marks the proxy invalid so it is not cleaned up twice. Then
		/// it opens the file in the editor and hands the display to that document's own
		/// DisplayFindResult.
		/// </summary>
		public CyErr DisplayFindResult(IList<CyDocLoc> list, out Rectangle r) {
			r = new Rectangle();
			try {
				// ignore changes to the file we just read from, since copy on write is used
				if (!m_invalid)
					CleanUp(true);
				m_invalid = true;
			} catch (Exception e) {
				return new CyErr(e.Message);
			}
			CyApp app = (CyApp)CyApp.GetCurrentApp();
			if (app.InvokeRequired) {
				DisplayArgs args = new DisplayArgs(list);
				IAsyncResult a = app.BeginInvoke(new _displayDelegate(_display), new object[] { args });
				CyErr er = (CyErr) app.EndInvoke(a);
				r = args.m_rect;
				return er;
			} else {
				// Keeps the find/replace manager from treating this open as a user change or a new
				// document.
				m_framework.FRManager.IgnoreNextChange = true;
				m_framework.FRManager.IgnoreNextDocOpening = true;
				CyErr er;
				m_framework.DocumentManager.OpenFile(this.CanonicalName, out er);
				if (er.IsNotOK)
					return er;
				ICyDocument doc;
				m_framework.DocumentManager.TryGetDocument(CanonicalName, out doc);
				ICyFindReplaceDoc findDoc = (ICyFindReplaceDoc)doc;
				CyErr x = findDoc.DisplayFindResult(list, out r);
				return x;
			}
		}
		/// <summary>
		/// A file on disk has no selection.
		/// </summary>
		public CySelectionInfo<IComparable> SelectionInfo() {
			throw new System.InvalidOperationException("This file is on disk; it has no selection and this method should never be called");
		}
		/// <summary>
		/// Always reports no selection, with empty outputs.
		/// </summary>
		public bool HasValidSelection(out int selStart, out int selLength, out string line, out object selID) {
			selStart = 0;
			selLength = 0;
			line = string.Empty;
			selID = null;
			return false;
		}
		public string MakeSelection() {
			return string.Empty;
		}
		#endregion

		#region IDisposable Members

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only an explicit Dispose releases the streams and the temporary file. The finalizer's
		/// call does nothing.
		/// </summary>
		protected virtual void Dispose(bool user) {
			if (user) {
				if (m_writeStream != null)
					m_writeStream.Close();
				CyFile.Delete(m_writeLocation);
				if (m_readStream != null)
					m_readStream.Close();
			}
		}

		~CyFindReplaceTextProxy() {
			Dispose(false);
		}

		#endregion

		private WellaTo m_framework;
		private string m_path;
		protected StreamReader m_readStream;
		private CyVector<string> m_lines;
		private FileInfo m_file;
		private FileStream m_fs;
		/// <summary>
		/// Empty until SetFindReplaceCfg runs a project replace.
		/// </summary>
		private string m_writeLocation;
		private bool m_invalid;
		protected StreamWriter m_writeStream;
		protected CyAutoFwkFindSearchType m_searchType;
		/// <summary>
		/// Set by Replace and cleared by the next GetNext.
		/// </summary>
		protected bool m_delayWrite;
		protected CyAutoFwkFindInfo m_cfg;
		/// <summary>
		/// The line most recently returned, or its replacement. GetDocLoc reports it, and GetNext
		/// and CleanUp write it out.
		/// </summary>
		protected string m_lastReadLine;
		/// <summary>
		/// Only one of the queue or stack is filled, chosen by direction.
		/// </summary>
		private Queue<string> m_lineQueue;
		private Stack<string> m_lineStack;
		private readonly object m_lock;
		private CyProfTimer m_timer;
	}
}
