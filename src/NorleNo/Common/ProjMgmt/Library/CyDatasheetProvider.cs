using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library.LanguagePlugin;

namespace NorleNo.Common.ProjMgmt.Library
{
	/// <summary>
	/// This class is responsible for determining if a symbol has a datasheet available, and delivering the path to that datasheet.
	/// </summary>
	public static class CyDatasheetProvider
	{
		#region nested types

		/// <summary>
		/// Simple helper class for datasheets
		/// </summary>
		internal class Datasheet
		{
			/// <summary>
			/// Language holds a language code such as "en", as used in the pack tables.
			/// </summary>
			public Datasheet(String path, CyCompName version, String language)
			{
				this.Path = path;
				this.VersionName = version;
				this.Language = language;
			}

			public String Path { get; private set; }

			public CyCompName VersionName { get; private set; }

			public String Language { get; private set; }
		}

		/// <summary>
		/// Helper enumeration used when searching language packs for datasheets.
		/// </summary>
		enum LangPackSearchParameter
		{
			/// <summary>
			/// Keeps files whose name gives the same major version as the master.
			/// </summary>
			MATCHES_MAJOR_VERSION,
			/// <summary>
			/// Applies no version check; the file name prefix alone is taken as the exact match.
			/// </summary>
			MATCHES_EXACT_VERSION
		}

		#endregion

		#region data members

		/// <summary>
		/// Read on every access instead of cached, so packs installed or removed while running are
		/// seen by the next call.
		/// </summary>
		private static CyLanguagePlugin LanguagePlugin
		{
			get
			{
				CyLanguagePlugin plugin = CyLanguagePlugin.GetAppPlugin();
				return plugin;
			}
		}

		#endregion

		#region interface

		/// <summary>
		/// Retrieves all datasheet languages currently installed
		/// </summary>
		/// <returns>A list of language name codes</returns>
		public static List<String> GetInstalledDatasheetLanguages()
		{
			List<String> availableLanguages = new List<string>();
			foreach (CyLanguagePack pack in LanguagePlugin.LanguagePacks)
			{
				foreach (string language in pack.DatasheetLanguages.Keys)
				{
					// Several packs may offer the same language; the list keeps each code once, in
					// the order first seen.
					if (!availableLanguages.Contains(language))
					{
						availableLanguages.Add(language);
					}
				}
			}
			return availableLanguages;
		}

		/// <summary>
		/// Gets a mapping of language code -> language name for all language packs available, along with English. English
		/// is always included.
		/// </summary>
		/// <returns>A collection of all language codes mapped to language names</returns>
		public static Dictionary<String, String> GetDatasheetLanguageOptions()
		{
			List<String> availableLanguages = GetInstalledDatasheetLanguages();
			Dictionary<String, String> langNameByLanguageCode = new Dictionary<string, string>();
			// English is added first and always, even with no packs installed, because library
			// datasheets are English.
			langNameByLanguageCode["en"] = "English";

			foreach (string language in availableLanguages)
			{
				String langName = CyLanguagePlugin.GetLanguageDisplayFromCode(language);
				// The indexer overwrites rather than throws, so a pack that also lists "en"
				// replaces the name "English" with the plugin's display name.
				langNameByLanguageCode[language] = langName;
			}
			return langNameByLanguageCode;
		}

		/// <summary>
		/// Determines if a datasheet is available for the given master.
		/// </summary>
		/// <param name="master">The master to be queried</param>
		/// <param name="selector">The component selecter for the project</param>
		/// <param name="library">The library to retrieve datasheets from</param>
		/// <param name="exactVersionNeeded">True if datasheets without the same major and minor version are allowed to return 
		/// an answer of yes, when calculating the results</param>
		/// <returns>True if the component has a datasheet</returns>
		public static Boolean HasDatasheet(CyComponentMaster master, DralaZaelector selector, CyLibrary library, 
			Boolean exactVersionNeeded)
		{
			// get the language the user wants
			String language = CyLanguagePlugin.DatasheetLanguage;

			// first check the library for a version that matches the symbol's... but only one--divergent versions of datasheets are not handled 
			// here
			if (FindExactVersionMatchesFromLibrary(master).Count > 0)
			{
				return true;
			}

			// no exact match, so see if language packs have any compatible datasheets
			if (FindExactVersionMatchesFromPacks(master).Count > 0)
			{
				return true;
			}

			// if no exact version is needed, check the library for any version that matches the major version and is preferred
			// If the language is the user's default language then check the library also
			if (!exactVersionNeeded)
			{
				if (FindMajorVersionAndLanguageMatchesFromLibrary(master, language, library, selector).Count > 0)
				{
					return true;
				}

				// no luck, check what language pack versions match the major version
				if (FindMajorVersionAndLanguageMatchesFromPacks(master, language).Count > 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the path of the most appropriate datasheet for the given master/symbol.
		/// </summary>
		/// <param name="fileName">A particular file whose datasheet should be retrieved. Null if any datasheet is to be retrieved.</param>
		/// <param name="master">The master to be queried</param>
		/// <param name="selector">The component selecter for the project</param>
		/// <param name="library">The library to retrieve datasheets from</param>
		/// <param name="exactVersionNeeded">True if datasheets without the same major and minor version are allowed, when 
		/// calculating the results</param>
		/// <returns>The path to the datasheet, or an empty string if no datasheet could be found</returns>
		public static String GetDatasheet(string fileName, CyComponentMaster master, DralaZaelector selector, CyLibrary library, 
			Boolean exactVersionNeeded)
		{
			// Return value
			String datasheetPath = String.Empty;

			// With a file name, only documentation-type extensions go on; any other file gives an
			// empty result without a search.
			if (fileName == null || (fileName!=null && CyComponentRepTypeInfo.IsValidExtensionForType(Path.GetExtension(fileName), CyComponentRepTypeEnums.DOCUMENTATION)))
			{
				//Get the user's language code
				string language = CyLanguagePlugin.DatasheetLanguage;

				// get the component name, for choosing between several possible datasheets
				CyCompName compName = new CyCompName(master.StorageName);

				// gather several options, which can be chosen from afterwards
				Dictionary<String, Datasheet> availableVersions = new Dictionary<String, Datasheet>();

				// first exact matches from the library... but make sure to honor the user datasheet language preference
				if (fileName != null)
				{
					foreach (Datasheet ds in FindExactVersionAndLanguageMatch(fileName, master, language))
					{
						// Keying by path means the same file found by several searches appears
						// once in the choice.
						availableVersions[ds.Path] = ds;
					}
				}
				else
				{
					foreach (Datasheet ds in language == "en" ? FindExactVersionAndLanguageMatch(master) : FindExactVersionAndLanguageMatch(null, master, language))
					{
						availableVersions[ds.Path] = ds;
					}
				}
				// A language-matched hit stops the search here; the wider library and pack search
				// below runs only when none was found.
				if (availableVersions.Count > 0)
				{
					datasheetPath = GetDatasheetChoice(availableVersions, compName);
				}
				else
				{
					// fileName may still be null here; the helpers below then fall back to the
					// component name.
					datasheetPath = GetDatasheetFromPacksSpecificFile(fileName, master, selector, library, exactVersionNeeded, language);
				}
			}
			return datasheetPath;
		}

		/// <summary>
		/// Returns the path of the most appropriate datasheet for the given master/symbol.
		/// </summary>
		/// <param name="master">The master to be queried</param>
		/// <param name="selector">The component selecter for the project</param>
		/// <param name="library">The library to retrieve datasheets from</param>
		/// <param name="exactVersionNeeded">True if datasheets without the same major and minor version are allowed, when 
		/// calculating the results</param>
		/// <returns>The path to the datasheet, or an empty string if no datasheet could be found</returns>
		public static String GetDatasheet(CyComponentMaster master, DralaZaelector selector, CyLibrary library,
			Boolean exactVersionNeeded)
		{
			// A null file name means any documentation for the master may be returned.
			return GetDatasheet(null, master, selector, library, exactVersionNeeded);
		}
		
		/// <summary>
		/// Figures out the datasheet for a specific file of a master.
		/// </summary>
		/// <param name="fileName">The specific file of the master</param>
		/// <param name="master"></param>
		/// <param name="selector"></param>
		/// <param name="library"></param>
		/// <param name="exactVersionNeeded"></param>
		/// <param name="userLanguage"></param>
		/// <returns></returns>
		private static string GetDatasheetFromPacksSpecificFile(string fileName, CyComponentMaster master, DralaZaelector selector, CyLibrary library,
			bool exactVersionNeeded, string userLanguage)
		{
			Dictionary<String, Datasheet> availableVersions = new Dictionary<String, Datasheet>();

			// get the component name, for choosing between several possible datasheets
			CyCompName compName = new CyCompName(master.StorageName);

			string datasheetPath = String.Empty;

			// first exact matches from the library
			foreach (Datasheet ds in FindExactVersionMatchesFromLibrary(fileName, master))
			{
				availableVersions[ds.Path] = ds;
			}

			// then exact matches from the packs
			foreach (Datasheet ds in FindExactVersionMatchesFromPacks(fileName, master))
			{
				availableVersions[ds.Path] = ds;
			}

			// if no exact version is needed, check the library for any version that matches the major version
			if (!exactVersionNeeded)
			{
				foreach (Datasheet ds in FindMajorVersionAndLanguageMatchesFromLibrary(fileName, master, userLanguage, library, selector))
				{
					availableVersions[ds.Path] = ds;
				}

				// no luck, return what language pack versions match the major version, or lower, up to the selected language
				foreach (Datasheet ds in FindMajorVersionAndLanguageMatchesFromPacks(fileName, master, userLanguage))
				{
					availableVersions[ds.Path] = ds;
				}
			}
			// An empty dictionary gives back an empty string, which callers read as "no
			// datasheet".
			datasheetPath = GetDatasheetChoice(availableVersions, compName);

			return datasheetPath;
		}

		/// <summary>
		/// Retrieves a list that includes all valid language choices
		/// </summary>
		/// <param name="master"></param>
		/// <param name="selector"></param>
		/// <param name="library"></param>
		/// <param name="exactVersionNeeded"></param>
		/// <returns></returns>
		public static List<String> GetDatasheetPaths(CyComponentMaster master, DralaZaelector selector, CyLibrary library,
				Boolean exactVersionNeeded)
		{
			// get the language the user wants
			String language = CyLanguagePlugin.DatasheetLanguage;

			// Populate a CyBag with language choices to 1. Determine choice availability 2. Generate list of choices for return
			CyBag<String> availableVersions = new CyBag<String>();

			// get the component name, for choosing between several possible datasheets
			CyCompName compName = new CyCompName(master.StorageName);

			// first exact matches from the library... but make sure to honor the user datasheet language preference
			foreach (Datasheet ds in language == "en" ? FindExactVersionAndLanguageMatch(master) : FindExactVersionAndLanguageMatch(null, master, language))
			{
				// CyBag is used as the collection here; whether it collapses repeated paths
				// depends on its own code.
				availableVersions.Add(ds.Path);
			}

			// The wider search runs only when the master has no library datasheet of its own;
			// otherwise that single path is the whole answer.
			if (availableVersions.Count == 0)
			{
				// exact matches might not exist... find other results
				// first exact matches from the library... but expand the scope to include any language
				foreach (Datasheet ds in FindExactVersionMatchesFromLibrary(master))
				{
					availableVersions.Add(ds.Path);
				}

				// then exact matches from the packs
				foreach (Datasheet ds in FindExactVersionMatchesFromPacks(master))
				{
					availableVersions.Add(ds.Path);
				}

				// if no exact version is needed, check the library for any version that matches the major version
				if (!exactVersionNeeded)
				{
					foreach (Datasheet ds in FindMajorVersionAndLanguageMatchesFromLibrary(master, language, library, selector))
					{
						availableVersions.Add(ds.Path);
					}

					// no luck, return what language pack versions match the major version, or lower, up to the selected language
					foreach (Datasheet ds in FindMajorVersionAndLanguageMatchesFromPacks(master, language))
					{
						availableVersions.Add(ds.Path);
					}
				}
			}

			// convert collection to a list
			List<String> availableVersionsList = new List<string>(availableVersions.Count);
			foreach (String path in availableVersions)
			{
				availableVersionsList.Add(path);
			}
			return availableVersionsList;
		}

		/// <summary>
		/// Uses various heuristics to pick a datasheet from a list of possible choices. Uses a Datasheet as the value because
		/// this is the most convenient form to use the version
		/// </summary>
		/// <param name="availableVersions"></param>
		/// <param name="compName"></param>
		/// <returns></returns>
		private static String GetDatasheetChoice(Dictionary<String, Datasheet> availableVersions, CyCompName compName)
		{
			// result
			String datasheetPath = String.Empty;

			List<Datasheet> datasheetList = new List<Datasheet>(availableVersions.Values);
			// A single candidate is returned without asking; with none the result stays empty.
			if (datasheetList.Count == 1)
			{
				// there's only one choice, return it
				datasheetPath = datasheetList[0].Path;
			}
			else if (datasheetList.Count > 1)
			{
				// there's many choices... let the user help out
				CyDatasheetSelectionDialog datasheetSelection = new CyDatasheetSelectionDialog(datasheetList, compName);
				// A null result means the user dismissed the dialog without a choice, which gives
				// an empty path, the same as no datasheet.
				Datasheet selectedDatasheet = datasheetSelection.ShowDatasheetSelection();
				if (null != selectedDatasheet)
				{
					datasheetPath = selectedDatasheet.Path;
				}
				// The dialog is disposed only after the choice has been read from it.
				datasheetSelection.Dispose();
			}
			return datasheetPath;
		}
		#endregion

		#region private helper methods

		/// <summary>
		/// Searches language packs that are appropriate for the user's chosen language and returns the datasheets found.
		/// </summary>
		/// <param name="fileNameNoExt">The specific file name (understood to be without a file extension) to search for. It may contain wildcards, but should identify only one file</param>
		/// <param name="compName">The component name being searched for</param>
		/// <param name="userLanguage">The user's preferred language</param>
		/// <param name="parameter">Reflects searching behavior - did you want an exact match or just a major version match?</param>
		/// <returns>A list of possible datasheets among all the language packs</returns>
		private static List<Datasheet> SearchLangPacks(string fileNameNoExt, CyCompName compName, String userLanguage, LangPackSearchParameter parameter)
		{
			// use just the component name if the filename is not specified
			if (fileNameNoExt == null)
			{
				fileNameNoExt = compName.ComponentName;
			}

			List<Datasheet> possibleDatasheets = new List<Datasheet>();

			// Get the valid documentation extensions
			string[] documentationExtensions = CyComponentRepTypeInfo.GetFileExtensions(CyComponentRepTypeEnums.DOCUMENTATION);

			foreach (CyLanguagePack pack in LanguagePlugin.LanguagePacks)
			{
				if (pack.DatasheetLanguages.ContainsKey(userLanguage))
				{
					// A pack whose folder is missing or unreadable throws from
					// DirectoryInfo.GetFiles; the catch skips only that pack, so the search still
					// returns what other packs yielded.
					try
					{
						DirectoryInfo directory = new DirectoryInfo(pack.DatasheetLanguages[userLanguage]);
						// The pattern is a prefix match: "Foo" also picks up "Foo_v1_20.pdf" and
						// "FooBar.pdf", so the version check below and the extension check are
						// what narrow the result.
						FileInfo[] possibleMatches = directory.GetFiles(fileNameNoExt + "*");
						foreach (FileInfo file in possibleMatches)
						{
							// It needs to be a documentation file, to be valid
							if (documentationExtensions.Contains(file.Extension))
							{
								// The Datasheet records the master's name and version, not the
								// version parsed from the file, so the selection dialog shows the
								// master's version.
								Datasheet possibleDatasheet = new Datasheet(file.FullName, compName, userLanguage);

								// now ensure it matches the selection
								// always get the filename without the extension, because practically anything could have a version name
								// of x.x.x.x
								CyCompName datasheetCompName = new CyCompName(Path.GetFileNameWithoutExtension(file.FullName));
								switch (parameter)
								{
									case LangPackSearchParameter.MATCHES_MAJOR_VERSION:
										// Only the major number is compared, so a master at 2.1
										// accepts pack files at 2.0 or 2.5 but not 1.9 or 3.0.
										if (datasheetCompName.Version.Major != compName.Version.Major)
										{
											// This break leaves the switch, not the file loop, so
											// the file is skipped and the loop moves to the next
											// one.
											break;
										}
										possibleDatasheets.Add(possibleDatasheet);
										break;
									// Under this mode any version is accepted; the name prefix
									// from the file pattern is the only filter.
									case LangPackSearchParameter.MATCHES_EXACT_VERSION:
										// otherwise we don't care what the version is
										possibleDatasheets.Add(possibleDatasheet);
										break;
									default:
										// In a switch inside a foreach, continue moves to the next
										// file, the same effect as break here.
										continue;
								}
							}
						}
					}
					catch (Exception)
					{
						// silently ignore it
					}
				}
			}
			return possibleDatasheets;
		}

		/// <summary>
		/// Attempts to find matches to the given master among specific datasheet languages.
		/// Specifically, matches a master to its file name exactly, and therefore the master must be specific to a symbol/schematic/hex.
		/// Matches the language, foremost and the version second.
		/// Searches the library for datasheets exactly matching the master, and then language packs.
		/// </summary>
		/// <param name="fileName">A particular file whose datasheet should be retrieved.</param>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <param name="userLanguage">Language requirement</param>
		/// <returns></returns>
		private static List<Datasheet> FindExactVersionAndLanguageMatch(String fileName, CyComponentMaster master, String userLanguage)
		{
			CyCompName compName = new CyCompName(master.StorageName);
			// get the filename without extension, and use the name from the filename, rather than the version... because a file must be compiled before 
			// the version of the datasheet could be determined
			String fileNameNoExt = fileName == null ? compName.ComponentName : Path.GetFileNameWithoutExtension(fileName);
			List<Datasheet> possibleDatasheets = SearchLangPacks(fileNameNoExt, compName, userLanguage, LangPackSearchParameter.MATCHES_EXACT_VERSION);

			// Searching for exact version might be searching for a particular schematic. Because the master is the CYM, the "CYM" documentation would
			//  never be found, and is exact.
			if (userLanguage == "en")
			{
				possibleDatasheets.AddRange(FindExactVersionMatchesFromLibrary(fileName, master));
			}
			return possibleDatasheets;
		}

		/// <summary>
		/// Attempts to find exact version matches to the given master among the default language datasheets.
		/// Specifically, matches the master to its file name exactly, and therefore the master must be specific to a symbol/schematic/hex.
		/// Searches the library for datasheets exactly matching the master, and then language packs.
		/// </summary>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <returns></returns>
		private static List<Datasheet> FindExactVersionAndLanguageMatch(CyComponentMaster master)
		{
			List<Datasheet>possibleDatasheets = new List<Datasheet>();

			CyCompName compName = new CyCompName(master.StorageName);
			if (master.HasRepresentation(CyComponentRepTypeEnums.DOCUMENTATION))
			{
				// This overload ignores any specific file name and takes the master's default
				// documentation file.
				string datasheetPath = master.GetFileName(CyComponentRepTypeEnums.DOCUMENTATION);
				// Library files are tagged "en" because the library holds only the
				// default-language datasheets.
				possibleDatasheets.Add(new Datasheet(datasheetPath, compName, "en"));
			}
			return possibleDatasheets;
		}

		/// <summary>
		/// Attempts to find matches to the given master among all datasheet languages.
		/// Specifically, matches the master to its file name exactly, and therefore the master must be specific to a symbol/schematic/hex.
		/// Searches the library for datasheets exactly matching the master, and then language packs.
		/// </summary>
		/// <param name="fileName">The specific filename that is being searched for a datasheet. Is null if there is to be no specific filename.</param>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <returns></returns>
		private static List<Datasheet> FindExactVersionMatchesFromLibrary(String fileName, CyComponentMaster master)
		{
			List<Datasheet> possibleDatasheets = new List<Datasheet>();

			CyCompName compName = new CyCompName(master.StorageName);
			if (master.HasRepresentation(CyComponentRepTypeEnums.DOCUMENTATION))
			{
				string datasheetPath = master.GetFileName(fileName, CyComponentRepTypeEnums.DOCUMENTATION);
				// GetFileName can return null when the named file has no documentation
				// counterpart; such a result is dropped rather than stored as a path.
				if (null != datasheetPath)
				{
					possibleDatasheets.Add(new Datasheet(datasheetPath, compName, "en"));
				}
			}
			return possibleDatasheets;
		}

		/// <summary>
		/// Attempts to find matches to the given master among all datasheet languages.
		/// Specifically, matches the master to its file name exactly, and therefore the master must be specific to a symbol/schematic/hex.
		/// Searches the library for datasheets exactly matching the master, and then language packs.
		/// </summary>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <returns></returns>
		private static List<Datasheet> FindExactVersionMatchesFromLibrary(CyComponentMaster master)
		{
			return FindExactVersionMatchesFromLibrary(null, master);
		}

		/// <summary>
		/// Searches the library for versions that match the major and minor, prefered the user's language
		/// Specifically, matches the master to its file name exactly, and therefore the master must be specific to a symbol/schematic/hex.
		/// </summary>
		/// <param name="fileName">A particular file whose datasheet should be retrieved. Defaults to the name of the symbol if null.</param>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <param name="userLanguage"></param>
		/// <param name="library"></param>
		/// <param name="selector"></param>
		/// <returns></returns>
		private static List<Datasheet> FindMajorVersionAndLanguageMatchesFromLibrary(String fileName, CyComponentMaster master, String userLanguage, 
			CyLibrary library, DralaZaelector selector)
		{
			List<Datasheet> possibleDatasheets = new List<Datasheet>();

			// Library datasheets are treated as English; for any other language this search
			// returns nothing and the packs are left to supply the file.
			if (userLanguage == "en")
			{
				IEnumerable<CyComponentMaster> allSimilarComponents = library.GetAllVersionsOfComponent(selector, master);

				// The major version is read from DisplayCategory here, while the exact-match
				// searches read it from StorageName; both sides of the comparison below use
				// DisplayCategory.
				CyCompName compName = new CyCompName(master.DisplayCategory);

				foreach (CyComponentMaster potentialMatch in allSimilarComponents)
				{
					// check the version now
					CyCompName potentialMatchCompName = new CyCompName(potentialMatch.DisplayCategory);
					if (potentialMatchCompName.Version.Major == compName.Version.Major && potentialMatch.HasRepresentation(CyComponentRepTypeEnums.DOCUMENTATION))
					{
						String datasheetPath = String.Empty;
						if (fileName != null)
						{
							datasheetPath = potentialMatch.GetFileName(fileName, CyComponentRepTypeEnums.DOCUMENTATION);
						}
						else
						{
							datasheetPath = potentialMatch.GetFileName(CyComponentRepTypeEnums.DOCUMENTATION);
						}
						if (!String.IsNullOrEmpty(datasheetPath))
						{
							// The candidate keeps its own name and version so that the dialog can
							// tell the versions apart.
							possibleDatasheets.Add(new Datasheet(datasheetPath, potentialMatchCompName, userLanguage));
						}
					}
				}
			}
			return possibleDatasheets;
		}

		/// <summary>
		/// Searches the library for versions that match the major and minor, and match the user's language.
		/// Used in cases where the filename of the component is not known
		/// </summary>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <returns></returns>
		private static List<Datasheet> FindMajorVersionAndLanguageMatchesFromLibrary(CyComponentMaster master, String userLanguage, 
			CyLibrary library, DralaZaelector selector)
		{
			return FindMajorVersionAndLanguageMatchesFromLibrary(null, master, userLanguage, library, selector);
		}

		/// <summary>
		/// Attempts to find matches to the given master among all datasheet language packs.
		/// Specifically, matches major versions, and therefore can use any symbol/schematic/hex.
		/// Searches language packs for a language that matches and then major/minor versions.
		/// </summary>
		/// <param name="fileName">A particular file whose datasheet should be retrieved. Defaults to the major version of the symbol if null.</param>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <param name="userLanguage">The user's language preference</param>
		/// <returns></returns>
		private static List<Datasheet> FindMajorVersionAndLanguageMatchesFromPacks(String fileName, CyComponentMaster master, 
			String userLanguage)
		{
			CyCompName compName = new CyCompName(master.StorageName);
			List<Datasheet> possibleDatasheets = new List<Datasheet>();

			// get the filename without extension, and use name from the filename, rather than the version... because a file must be compiled before 
			// the version of the datasheet could be determined
			String fileNameNoExt = fileName == null ? compName.ComponentName : Path.GetFileNameWithoutExtension(fileName);

			foreach (CyLanguagePack pack in LanguagePlugin.LanguagePacks)
			{
				if (pack.DatasheetLanguages.ContainsKey(userLanguage))
				{
					// SearchLangPacks already walks every pack, so calling it once per pack
					// holding the language adds the same files again for each such pack; callers
					// that key by path collapse the duplicates.
					possibleDatasheets.AddRange(SearchLangPacks(fileNameNoExt, compName, userLanguage, LangPackSearchParameter.MATCHES_MAJOR_VERSION));
				}
			}
			return possibleDatasheets;
		}

		/// <summary>
		/// Attempts to find matches to the given master among all datasheet language packs.
		/// Specifically, matches major versions based on the component name--no regard for filenames
		/// </summary>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <param name="userLanguage">The user's language preference</param>
		/// <returns></returns>
		private static List<Datasheet> FindMajorVersionAndLanguageMatchesFromPacks(CyComponentMaster master, String userLanguage)
		{
			CyCompName compName = new CyCompName(master.StorageName);
			// Passing the component name as the file name gives the same prefix search as a null
			// one.
			return FindMajorVersionAndLanguageMatchesFromPacks(compName.ComponentName, master, userLanguage);
		}

		/// <summary>
		/// Attempts to find matches to the given master among all datasheet language packs.
		/// Specifically, matches the master to its filename, and can only use symbol/schematic/hex.
		/// Expands the language search.
		/// </summary>
		/// <param name="fileName">The filename the user specifies to dictate what documentation is appropriate to search for</param>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <returns></returns>
		private static List<Datasheet> FindExactVersionMatchesFromPacks(String fileName, CyComponentMaster master)
		{
			List<Datasheet> possibleMatches = new List<Datasheet>();

			CyCompName compName = new CyCompName(master.StorageName);
			// get the filename without extension, and use the filename rather than version name as a user might be requesting a specific language datasheet
			// of a specific symbol AND version... which'll be documented by the filename exactly
			String fileNameNoExt = fileName == null ?  compName.ComponentName : Path.GetFileNameWithoutExtension(fileName);

			foreach (CyLanguagePack pack in LanguagePlugin.LanguagePacks)
			{
				foreach (KeyValuePair<String, String> language in pack.DatasheetLanguages)
				{
					// Each language found in any pack triggers a search over all packs, so with
					// two packs sharing a language the same files come back twice.
					possibleMatches.AddRange(SearchLangPacks(fileNameNoExt, compName, language.Key, LangPackSearchParameter.MATCHES_EXACT_VERSION)); 
				}
			}
			return possibleMatches;
		}

		/// <summary>
		/// Attempts to find matches to the given master among all datasheet language packs.
		/// Specifically, matches the master to its file name exactly, and therefore the master must be specific to a symbol/schematic/hex.
		/// Expands the language search.
		/// </summary>
		/// <param name="master">The component that should serve as the datasheet requirement</param>
		/// <returns></returns>
		private static List<Datasheet> FindExactVersionMatchesFromPacks(CyComponentMaster master)
		{
			CyCompName compName = new CyCompName(master.StorageName);
			// The component name stands in for a file name, so the pack search is for any file
			// starting with that name.
			return FindExactVersionMatchesFromPacks(compName.ComponentName, master);
		}
		#endregion
	}
}
