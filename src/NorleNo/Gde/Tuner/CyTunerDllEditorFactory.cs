using System;

using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Gde.Tuner {
	/// <summary>
	/// This is the Factory class for the GDE tuner DLL editor 
	/// </summary>
	public class CyTunerDllEditorFactory : ICyEditorFactory {
		public CyTunerDllEditorFactory(WellaTo framework) {

		}

		#region ICyEditorFactory Members
		/// <summary>
		/// this editor doesn't need any find/replace support from the framework
		/// </summary>
		public bool SupportsFindReplace {
			get { return false; }
		}

		/// <summary>
		/// no find/replace doc is needed
		/// </summary>
		/// <param name="canonicalFileName"></param>
		/// <returns></returns>
		public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName) {
			return null;
		}

		/// <summary>
		/// returns handled file filter
		/// </summary>
		public string Filter {
			get {
				string sFilter = string.Empty;
				foreach (string extn in this.Extensions) {
					sFilter = sFilter + "*" + extn + ";";
				}
				// Drops the trailing ';'; an empty Extensions collection would make this Substring
				// throw ArgumentOutOfRangeException.
				sFilter = sFilter.Substring(0, sFilter.Length - 1);
				// Two extensions ".a" and ".b" give "Caption (*.a;*.b)|*.a;*.b", the description
				// and pattern pair of a Windows Forms file filter.
				return FileTypeHandled + " (" + sFilter + ")|" + sFilter;
			}
		}
		#endregion

		#region Open/New - Docs
		/// <summary>
		/// Opens the file as a tuner document.
		/// </summary>
		/// <param name="pathname">canonical file name</param>
		/// <param name="document">file that was opened</param>
		/// <param name="err"></param>
		/// <returns></returns>
		public bool OpenFile(string pathname, out ICyDocument document, out CyErr err) {
			// Opening at position 0, 0; the position is ignored by the overload anyway.
			return this.OpenFile(pathname, 0, 0, out document, out err);
		}

		/// <summary>
		/// Never reads the file and always reports success; the document only keeps the path.
		/// </summary>
		public bool OpenFile(string filename, int x, int y, out ICyDocument document, out CyErr err) {
			err = CyErr.Ok;
			document = new CyTunerDocument(filename);
			return true;
		}
		#endregion

		#region ICyEditorFactory Members
		/// <summary>
		/// Returns the type of file this factory handles
		/// </summary>
		public string FileTypeHandled {
			get { return ValleRixResource.TunerDllCaption; }
		}

		/// <summary>
		/// Returns the file extensions (i.e. *.ext) that this factory handles
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> Extensions {
			get {
				return CyBlockRepTypeInfo.GetExtns(CyBlockRepTypeEnum.TUNER_DLL);
			}
		}

		/// <summary>
		/// Notifies a listener that the handled extensions have changed
		/// </summary>
		public event EventHandler ExtensionsHandledChanged {
			// Extensions come from a fixed block-rep lookup, so no change is ever raised and
			// handlers are discarded.
			add {
			}
			remove {
			}
		}
		#endregion

		#region ICyEditorFactory Members

		/// <summary>
		/// Set build type to none because tuners don't have a real build step
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public CyBuildType GetBuildType(string filename) {
			return CyBuildTypeMgr.NONE;
		}

		#endregion

		#region ICyEditorFactory Members


		public bool ProvidesDefaultFilter {
			get { return true; }
		}

		#endregion

		#region ICyEditorFactory Members

		public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err) {
			err = CyErr.Ok;
			// Creates or truncates to an empty file and closes the handle at once so the document
			// and others can open it; the template is ignored.
			System.IO.File.Create(filename).Dispose();
			document = new CyTunerDocument(filename);
			return true;
		}

		public ICyDocument NewFile(string filename, string canonicalName, out CyErr err) {
			ICyDocument doc;
			// The canonical name, not filename, is the path actually created.
			this.NewFileFromTemplate(canonicalName, string.Empty, out doc, out err);
			return doc;
		}

		#endregion

		#region IDisposable Members

		public void Dispose() {
		}

		#endregion
	}
}
