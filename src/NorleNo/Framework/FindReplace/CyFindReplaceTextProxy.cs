/*
 * Presents a file on disk to find and replace without opening it in an editor. GetBlocksToSearch
 * reads the file, caches its lines in m_lines and yields one block per line together with a binary
 * guess. Replace edits those cached lines and rewrites the whole file, so it depends on an earlier
 * search. GetDocLoc turns a match in a block into start and end file locations. DisplayResults
 * opens the file through the document manager and hands display to the opened document.
 */
namespace NorleNo.Framework.FindReplace
{
	using System.Collections;
	using System.Collections.Generic;
	using System;
	using System.Drawing;
	using System.IO;

	using NorleNo.Common.Base;

	public class CyFindReplaceTextProxy: ICyFindReplaceDoc
	{
		private readonly String Path;
		private readonly CyDocumentManager DocumentManager;

		public CyFindReplaceTextProxy(string path, CyDocumentManager docMgr)
		{
			this.Path = path;
			this.DocumentManager = docMgr;
		}

		public event EventHandler SelectionInfoChanged;

		protected virtual void OnSelectionInfoChanged(EventArgs e)
		{
			SelectionInfoChanged.RaiseEvent(this, e);
		}

		#region ICyFindReplaceDoc Members

		string ICyFindReplaceDoc.Name
		{
		    get
		    {
		        return Path;
		    }
		}

		bool ICyFindReplaceDoc.IsFile
		{
			get { return true; }
		}

		/// <summary>
		/// Reports true only when the ReadOnly attribute is clear. Any failure while reading the
		/// attributes, such as a missing file, gives false.
		/// </summary>
		bool ICyFindReplaceDoc.IsReplaceSupported
		{
			get
			{
				try
				{
					FileAttributes attributes = System.IO.File.GetAttributes(Path);
					return ((attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly);
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		bool ICyFindReplaceDoc.HasAreaSelected
		{
			get { return false; }
		}

		/// <summary>
		/// The hidden and selection flags are ignored, and reverse only changes the order. Each
		/// block's ID is its zero-based line index, and it spans the whole line from offset 0. The
		/// file is reread when enumeration starts, which replaces m_lines.
		/// </summary>
		IEnumerable<CyFindReplaceBlock> ICyFindReplaceDoc.GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection)
		{
			m_lines = GetFileContents();
			bool isBinary = IsProbablyBinary(m_lines);

			if (reverse)
			{
				for (int lineIx = m_lines.Length - 1; lineIx >= 0; lineIx--)
				{
					yield return new CyFindReplaceBlock(lineIx, 0, m_lines[lineIx].Length, m_lines[lineIx], isBinary);
				}
			}
			else
			{
				for (int lineIx = 0; lineIx < m_lines.Length; lineIx++)
				{
					yield return new CyFindReplaceBlock(lineIx, 0, m_lines[lineIx].Length, m_lines[lineIx], isBinary);
				}
			}
		}

		private String[] m_lines;
		
		/// <summary>
		/// Returns an empty array instead of throwing when the file is larger than 20,971,520 bytes
		/// or when an I/O, access or security error occurs.
		/// </summary>
		private String[] GetFileContents()
		{
			string[] ret = new string[] { };

			try
			{
				FileInfo fileInfo = new FileInfo(Path);
				if (fileInfo.Length <= 20971520L)
				{
					ret = System.IO.File.ReadAllLines(Path);
				}
			}
			catch (System.IO.IOException) { }
			catch (System.UnauthorizedAccessException) { }
			catch (System.Security.SecurityException) { }

			return ret;
		}

		private static bool IsProbablyBinary(string[] fileLines)
		{
			int charsSearched = 0;
			int numControlChars = 0;
			foreach (string line in fileLines)
			{
				for (int lineIx = 0; lineIx < line.Length; ++lineIx)
				{
					if (Char.IsControl(line, lineIx) && !Char.IsWhiteSpace(line, lineIx))
					{
						numControlChars++;
						if (numControlChars >= 50)
						{
							// if we have at least 50 non-whitespace control chars, its probably binary.
							return true;
						}
					}
				}

				charsSearched += line.Length;
				if (charsSearched >= 4096)
				{
					// We're going to only search the first 4k characters
					break;
				}
			}

			// Didn't search enough characters to know if its binary.  Just say not.
			return false;
		}

		/// <summary>
		/// Fails when no search has cached lines yet. Every target index is validated before any
		/// line is changed, so a bad index leaves m_lines untouched. All lines are then written
		/// back to the file.
		/// </summary>
		CyErr ICyFindReplaceDoc.Replace(IDictionary<Object, IList<CyFindReplaceLocation>> locations, string replacement)
		{
			if (m_lines == null)
			{
				return new CyErr("Unable to perform replace in file: " + Path);
			}

			bool isBinary = IsProbablyBinary(m_lines);
			if (isBinary)
			{
				return new CyErr("Replace is not supported in binary files.");
			}

			Dictionary<int, string> linesToReplace = CySyntaxEditorFindHelper.GetReplacementLines(locations, replacement);

			foreach (int index in linesToReplace.Keys)
			{
				if (index < 0 || m_lines.Length <= index)
				{
					return new CyErr("Invalid match range. Line {0} does not exist in the file: {1}.", index, Path);
				}
			}

			foreach (int index in linesToReplace.Keys)
			{
				string newLine = linesToReplace[index];
				m_lines[index] = newLine;
			}

			try
			{
				File.WriteAllLines(Path, m_lines);
			}
			catch (Exception e)
			{
				return new CyErr(e, "Unable to save replacements to disk in file: " + Path);
			}

			return CyErr.Ok;
		}

		/// <summary>
		/// block.ID is the line index set in GetBlocksToSearch. For example, offset 4 with length 3
		/// gives locations at columns 4 and 7 on that line.
		/// </summary>
		CyRsltOrErr<IList<CyDocLoc>> ICyFindReplaceDoc.GetDocLoc(CyFindReplaceBlock block, int startOffset, int len)
		{
			int line = (int)block.ID;
			int endOffset = startOffset + len;

			CyFileLocation0 start = new CyFileLocation0(Path, line, startOffset);
			CyFileLocation0 end = new CyFileLocation0(Path, line, endOffset);

			return new CyRsltOrErr<IList<CyDocLoc>>(new CyDocLoc[] { CyDocLoc.CreateFileEditorDocLoc(start), CyDocLoc.CreateFileEditorDocLoc(end) });
		}

		/// <summary>
		/// If opening the file fails, an empty rectangle is returned. Otherwise the opened document
		/// is cast to ICyFindReplaceDoc and shows the results itself.
		/// </summary>
		Rectangle ICyFindReplaceDoc.DisplayResults(IList<CyDocLoc> docLocs)
		{
			CyErr err;
			this.DocumentManager.OpenFile(Path, out err);
			if (err.IsOk)
			{
				ICyDocument doc;
				this.DocumentManager.TryGetDocument(Path, out doc);
				ICyFindReplaceDoc findReplaceDoc = (ICyFindReplaceDoc) doc;
				return findReplaceDoc.DisplayResults(docLocs);
			}
			return new Rectangle();
		}

		#endregion
	}
}
