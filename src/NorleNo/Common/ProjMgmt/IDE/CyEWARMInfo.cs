using System;
using Microsoft.Win32;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.IDE
{
	/// <summary>
	/// This class provides functionality to discover where EWARM is installed on the 
	/// current system.
	/// </summary>
	public static class CyEWARMInfo
	{
		#region Constants
		// Registry paths for finding the EWARM information
		private const string RegPathBaseWin32 = "SOFTWARE\\IAR Systems\\Embedded Workbench\\5.0\\Locations";
		private const string RegPathBaseWin64 = "SOFTWARE\\Wow6432Node\\IAR Systems\\Embedded Workbench\\5.0\\Locations";

		// There are multiple keys here that might correspond (i.e. evaluation kickstart)
		private const string RequiredKey = "Product Families\\ARM\\10.EW";
		private const string NameValue = "Name";
		private const string VersionValue = "Version";
		private const string InstallPathKey = "InstallPath";

		// There are multiple potential registry base keys, so search all of them
		private static string[] m_potentialRegKeys = new string[] { RegPathBaseWin32, RegPathBaseWin64 };
		public static readonly CyVersion MinIARVersion = new CyVersion(6, 60);
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Gets the EWARM install path. Note that this method uses the IAR Systems's
		/// registry key to find the install path (such as "C:\Program Files x86\IAR Systems\Embedded Workbench 5.4 Kickstart") and
		/// not the path stored in the application's own development systems support registry settings.
		/// </summary>
		public static string GetEWARMInstallPath()
		{
			// Returned unchanged when no EWARM entry is found, so callers see an empty string
			// rather than null.
			string installPath = string.Empty;

			CyVersion foundVersion;
			RegistryKey productKey = FindLatestVersionKey(out foundVersion);

			if (productKey != null)
			{
				try
				{
					// A non-string value makes the cast throw. That is logged and the empty path
					// is returned.
					installPath = (string)productKey.GetValue(InstallPathKey, string.Empty);
				}
				catch (Exception e)
				{
					ReportError(e);
				}
				finally
				{
					productKey.Close();
				}
			}
			return installPath;
		}

		/// <summary>
		/// Gets this machine's EWARM version specified in the registry.
		/// </summary>
		public static CyVersion GetEWARMVersion()
		{
			CyVersion ewarmVersion = null;

			// Only the version is needed here, so the returned key is closed right away.
			RegistryKey productKey = FindLatestVersionKey(out ewarmVersion);
			if (productKey != null)
			{
				productKey.Close();
			}

			return ewarmVersion;
		}
		#endregion

		#region Private Static Methods
		/// <summary>
		/// Helper method that finds the most recent registry key (across potentialRegKeys)
		/// for any EWARM support.
		/// </summary>
		/// <param name="ewarmVersion">The EWARM version of the return registry key or null if the registry key could not be found.</param>
		/// <returns>The registry key that contains the EWARM info or null if the requested information could not be found.</returns>
		private static RegistryKey FindLatestVersionKey(out CyVersion ewarmVersion)
		{
			RegistryKey correctSubkey = null;
			CyVersion latestFoundVersion = new CyVersion(0, 0);

			// Go through the potential regkeys to find the one that should be used
			for (int regKeyIndex = 0; regKeyIndex < m_potentialRegKeys.Length && correctSubkey == null; ++regKeyIndex)
			{
				// Try to open a registry key reserved for IAR Systems
				string regPath = m_potentialRegKeys[regKeyIndex];

				try
				{
					// OpenSubKey returns null when the path does not exist, which simply moves on
					// to the next base path.
					using (RegistryKey allIARProductsKey = Registry.LocalMachine.OpenSubKey(regPath))
					{
						if (allIARProductsKey != null)
						{

							// Get all of the subkeys and it should contain a key like Location 1, Location 2, Location 3, ...). 
							// The key that we want is the correct name (i.e. EWARM have installed) and in ARM product group.
							foreach (string subkeyName in allIARProductsKey.GetSubKeyNames())
							{
								// Only work on subkeys that are of the desired type
								if (subkeyName.Contains("Location"))
								{
									// Open the subkey
									RegistryKey subkey = allIARProductsKey.OpenSubKey(subkeyName);

									// Search for the product key that we want within the subkey (the desired product is the ARM product).
									// If it is found, validate it contents.
									RegistryKey productKey = subkey.OpenSubKey(RequiredKey);	

									// Only Location subkeys that contain the ARM EW product key
									// are considered; others are skipped silently.
									if (productKey != null)
									{
										// The name of the product should be "EWARM"
										string productName = (string)productKey.GetValue(NameValue, string.Empty);

										if (!string.IsNullOrEmpty(productName) && productName == "EWARM")
										{
											// Get the version number value of the version string and check if it is bigger than the current found version.
											string versionString = (string)productKey.GetValue(VersionValue, string.Empty);

											if (!string.IsNullOrEmpty(versionString))
											{
												// Any exception thrown while scanning, including one
												// from parsing here, abandons the rest of this base
												// path. It is logged below, and the next base path
												// is still tried if nothing was selected yet.
												CyVersion currentProduct = CyVersion.Create(versionString);

												// The comparison is strictly greater, so among equal
												// versions the first subkey listed wins. Because the
												// search starts from 0.0, an entry reporting version
												// 0.0 is never selected.
												if (currentProduct.CompareTo(latestFoundVersion) > 0)
												{
													// A more recent version was found
													latestFoundVersion = currentProduct;
													// Setting this also ends the outer loop once the
													// current base path is fully scanned. The
													// Wow6432Node path is searched only when the first
													// path yields no EWARM entry, so versions are never
													// compared across the two paths.
													if (correctSubkey != null)
													{
														correctSubkey.Close();
													}
													correctSubkey = subkey;
												}
											}
										}
									}

									// Keys that were not selected are no longer needed
									if (productKey != null)
									{
										productKey.Close();
									}
									if (subkey != correctSubkey)
									{
										subkey.Close();
									}
								}
							}
						}
					}
				}
				catch (Exception e)
				{
					ReportError(e);
				}
			}

			// The version is reported only together with a key, so callers get null rather than
			// 0.0 when nothing matched.
			ewarmVersion = null;
			if (correctSubkey != null)
			{
				ewarmVersion = latestFoundVersion;
			}

			return correctSubkey;
		}

		/// <summary>
		/// Helper method to report an error
		/// </summary>
		private static void ReportError(Exception e)
		{
			CyApp cyApp = CyApp.GetCurrentApp();
			{
				string errorMsg = string.Format("Error discovering EWARM version: {0}", e.Message);
				cyApp.LogFileMsgMgr.WriteLine(errorMsg);
				Console.WriteLine(errorMsg);
			}
		}
		#endregion
	}
}
