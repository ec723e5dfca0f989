/*
 * Builds the catalog entries for one device family by calling CreatePrivoNo4Gen4Device once per
 * variant. Each call gets the same parent die, one shared display object, one shared family
 * dictionary, and a 42-string row that describes that variant. Rows are built in source order, and
 * each non-null result is appended, so the returned list keeps that order and leaves out any
 * variant for which the builder returns null. Every row has "CY8CTMA4" as its second string and
 * repeats many other columns unchanged. Rows differ mainly in part number, package, a few numeric
 * and Yes/No columns, and the hex ID near the end. Several IDs appear on more than one row, and
 * this method never checks for that.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
	////////////////////////////////////////////////////////////////////////////
	/// CLASS:    CyDcDeviceData
	///
	/// <summary>
	///   This class manages the various individual device catalog data 
	///  accesor classes
	/// </summary>
	////////////////////////////////////////////////////////////////////////////
	public partial class CyDcDeviceData
	{
		#region PrivoNo4_Gen4 Devices

	        //Utility method to reduce duplicated code from default catelog
	        internal static List<CyDcElement> LoadPrivoNo4Gen4Devices(CyDcBaseDie parent, out CyDictionary<string, int> deviceFamilies)
		{
		    // Created once and passed to every CreatePrivoNo4Gen4Device call below, so all 59
		    // variants receive the same display instance. Moving this call into the row sequence
		    // would give each variant its own object.
		    var deviceDisplay = CreatePrivoNo4Gen4Display();
		    // Results are collected in call order. A device is added only after its null check, so
		    // this list never holds null and can end up with fewer than the 59 rows built below.
		    List <CyDcElement> devices = new List<CyDcElement>();
		    // The out parameter is assigned before any variant is built, so the caller always
		    // receives a dictionary, even if every variant fails to build. This method never
		    // writes to it directly. Any family counts in it come only from the
		    // CreatePrivoNo4Gen4Device calls, which all receive this same instance.
		    deviceFamilies = new CyDictionary<string, int> ();
		    // Reused for every row. Each call overwrites it before the following null check reads
		    // it, so the initial null is never read and a device from an earlier row is never
		    // added a second time.
		    CyDcDevice dev = null;

						// Columns are positional. On every row below, the second through eighth,
						// tenth, twelfth, fourteenth through eighteenth, twenty-second through
						// twenty-fifth, thirtieth through thirty-second, thirty-fourth through
						// thirty-seventh and last three strings are the same. Any change to the
						// row layout therefore has to be made on all 59 rows. The fourth string is
						// "ES2" on every row, whether or not the part number ends in "ES2".
						dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA400-60FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "40", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "400", "5.8", "No", "Yes", "No", "Yes", "10", "Yes", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "PrivoNo (Custom)", "No", "Yes", "4", "No (Industrial Grade Only)", "60-WLCSP", "0x01012190", "GEN4-TTSDK-BASEFW", "None", ""});
				// A null return drops only this variant. The rows after it are still built and
				// added, and the same check follows every row.
				if (dev != null)
				{
					// The position in the list matches the row's position in the source, so moving
					// a row changes the order the caller receives.
					devices.Add(dev);
				}
				// This row differs from the one above only in its part number, the "ASSP (TTSP)"
				// column in place of "PrivoNo (Custom)", and its silicon ID. All other columns match.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA473-60FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "40", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "400", "5.8", "No", "Yes", "No", "Yes", "10", "Yes", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "60-WLCSP", "0x01052190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The 443 "-60FNIES2" row below repeats the silicon ID of the 443 row that follows. No
				// lookup or check here rejects repeated IDs, so both variants are added.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA463-60FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "40", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "400", "5.8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "60-WLCSP", "0x01432190", "GEN4-TTSDK-BASEFW", "None", ""});
				// The 463 60-WLCSP row above keeps "Yes" in the nineteenth column but has "No" in
				// the twenty-seventh, unlike the 400 and 473 60-WLCSP rows. Its ID appears on no
				// other row.
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Differs from the 463 60-WLCSP row above only in part number, "No" in the
				// nineteenth column, and ID. Every 60-WLCSP row has "6" in the ninth column and
				// 40, 400 and 5.8 in the eleventh, twentieth and twenty-first.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-60FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "40", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "400", "5.8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "60-WLCSP", "0x013A2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// First 49-WLCSP row. All 49, 48 and 44-pin rows have "0" in the ninth column,
				// where the 60-WLCSP and 84-BGA rows have "6". Every 49-WLCSP row uses 36, 324 and
				// 5.2 in the eleventh, twentieth and twenty-first columns. This row's ID is used
				// by no other row.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA400-49FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "36", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "324", "5.2", "No", "Yes", "No", "Yes", "10", "Yes", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "PrivoNo (Custom)", "No", "Yes", "4", "No (Industrial Grade Only)", "49-WLCSP", "0x01032190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Every 48-QFN row uses 35, 306 and 5.1 in the eleventh, twentieth and
				// twenty-first columns. This row's ID is repeated by the 400 48-QFN "ES2" row
				// further down, which has "Yes" in the twenty-seventh column where this row has
				// "No".
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA400-48LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "306", "5.1", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "PrivoNo (Custom)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x013D2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The 473 48-QFN row has "Yes" in both the nineteenth and twenty-seventh columns,
				// as the 400 and 473 60-WLCSP rows do. Its ID is used by no other row.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA473-48LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "306", "5.1", "No", "Yes", "No", "Yes", "10", "Yes", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x01062190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Its ID is repeated by the 463 48-QFN "ES2" row below, which matches it in every
				// other column as well.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA463-48LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "306", "5.1", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x013B2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Has the same ID as the 443 48-QFN "ES2" row that comes next, and the two rows
				// differ only in part number.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-48LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "306", "5.1", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x01352190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The 1036 84-BGA rows use 65, 1036 and 10 in the eleventh, twentieth and
				// twenty-first columns and "6" in the ninth. This row is one of "PrivoNo (Custom)"
				// rows, and its ID is shared only with the 1036BUI-00 row near the end.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-00", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "PrivoNo (Custom)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014F2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Identical to the 443 48-QFN row above in every column except part number, ID
				// included.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-48LQIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "306", "5.1", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x01352190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Shares its ID with the 443 49-WLCSP row further down, and the two match in every
				// column except part number.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-49FNIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "36", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "324", "5.2", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "49-WLCSP", "0x01392190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-60FNIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "40", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "400", "5.8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "60-WLCSP", "0x013A2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Three rows carry this ID: this one, the 1036BZI-13 row that follows, and the
				// 1036BUI-13 row further down. All three differ only in part number.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-13ES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01382190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-13", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01382190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// First 44-QFN row. Every 44-QFN row has "3.6" in the thirteenth column where the
				// other packages have "5.5". Its eleventh, twentieth and twenty-first columns are
				// 31, 240 and 4.5, which every 44-QFN row shares except the 161 and 162 rows. Its
				// ID is repeated by the 463 44-QFN row further down.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA463-44LQIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x013C2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Identical to the 463 48-QFN row above apart from part number, including the ID.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA463-48LQIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "306", "5.1", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x013B2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Shares its ID with the 463 49-WLCSP row further down, and the two differ only in
				// part number.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA463-49FNIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "36", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "324", "5.2", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "49-WLCSP", "0x013E2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Shares its ID with the 400 48-QFN row above but has "Yes" in the twenty-seventh
				// column where that row has "No". Two devices with one ID can therefore still
				// carry different values.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA400-48LQIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "306", "5.1", "No", "Yes", "No", "Yes", "10", "Yes", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "PrivoNo (Custom)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x013D2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Like the 44-pin "ES2" row above, this row has "3.6" in its thirteenth
				// column. The non-"ES2" 44-QFN rows below follow this row with "3.6".
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-44LQIES2", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x01372190", "GEN4-TTSDK-BASEFW", "None", ""});
				// The row just built repeats the ID of the 443 44-QFN row further down and matches
				// it in every other column too.
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The 441 and 461 48-QFN rows have "2" in the twenty-sixth column, where the other
				// 48-QFN rows have "10". Each has an ID used by no other row.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA441-48LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "306", "5.1", "No", "Yes", "No", "Yes", "2", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x01322190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Matches the 441 48-QFN row above except for part number and ID.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA461-48LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "306", "5.1", "No", "Yes", "No", "Yes", "2", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x012A2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Repeats the ID of the 443 49-WLCSP "ES2" row above.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-49FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "36", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "324", "5.2", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "49-WLCSP", "0x01392190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// This row is listed as "ASSP (TTSP)" even though its part number follows the
				// "400" pattern that the earlier rows list as "PrivoNo (Custom)". The builder
				// receives whatever is written here.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA400-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "240", "4.5", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x01572190", "GEN4-TTSDK-BASEFW", "None", ""});
				// The 400 44-QFN row just built keeps "Yes" in the nineteenth column like the
				// other 400 rows, and its ID is used by no other row.
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Differs from the 443 44-QFN row that follows in part number, ID and the
				// twenty-sixth column, which holds "4" here against "10" there.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA441-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "4", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x01402190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Repeats the ID of the 443 44-QFN "ES2" row above.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA443-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x01372190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Matches the 441 44-QFN row above except for part number and ID, so both have "4"
				// in the twenty-sixth column.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA461-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "4", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x01412190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA463-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x013C2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The 161, 162, 171 and 172 rows have "No" in the twenty-seventh through
				// twenty-ninth columns, where the other 44-QFN rows have "No", "Yes", "Yes". The
				// 161 and 162 rows also use 28, 196 and 3.5 in the eleventh, twentieth and
				// twenty-first columns.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA161-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "28", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "196", "3.5", "No", "Yes", "No", "Yes", "2", "No", "No", "No", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x01582190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Differs from the 161 row above only in part number, ID and the twenty-sixth
				// column ("4" against "2"). The 171 and 172 rows below follow the same 2/4 split.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA162-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "28", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "196", "3.5", "No", "Yes", "No", "Yes", "4", "No", "No", "No", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x01592190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Like the 161 row except that it uses the common 44-QFN values 31, 240 and 4.5 in
				// the eleventh, twentieth and twenty-first columns.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA171-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "2", "No", "No", "No", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x015A2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA172-44LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "31", "2.6", "3.6", "1.8", "5.5", "Yes", "Yes", "No", "No", "240", "4.5", "No", "Yes", "No", "Yes", "4", "No", "No", "No", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "44-QFN", "0x015B2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The only 453 row: a 48-QFN variant with "No" in the twenty-seventh through
				// twenty-ninth columns and "10" in the twenty-sixth, with an ID used by no other
				// row.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA453-48LQI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "35", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "306", "5.1", "No", "Yes", "No", "Yes", "10", "No", "No", "No", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "48-QFN", "0x010E2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA463-49FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "36", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "324", "5.2", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "49-WLCSP", "0x013E2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// This 473 row keeps "Yes" in the nineteenth column but has "No" in the
				// twenty-seventh, unlike the 473 48-QFN and 60-WLCSP rows, and its ID is its own.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA473-49FNI", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "0", "6", "36", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "Yes", "324", "5.2", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "49-WLCSP", "0x01072190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// From here on, each BUI row carries the same ID as the BZI row with the same
				// suffix and matches it in every column but part number. The -12 and -22 rows have
				// "5" in the twenty-sixth column, and the -13, -23, -33 and -43 rows have "10".
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-12", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014B2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BUI-12", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014B2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Has no BZI row beside it. Its ID and every other column match the two 1036BZI-13
				// rows earlier in the list.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BUI-13", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01382190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-22", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014C2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BUI-22", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014C2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// With the -23 pair, the twenty-sixth column returns to "10".
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-23", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01502190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BUI-23", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01502190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-33", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014E2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BUI-33", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014E2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The list follows source order, not ID order. For example, 0x01522190 for -43
				// comes after 0x014E2190 for -33.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BZI-43", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01522190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BUI-43", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01522190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// This row uses the same ID as "BZI-00" above, and it is the only BUI row listed
				// as "PrivoNo (Custom)".
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA1036BUI-00", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "65", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "1036", "10", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "PrivoNo (Custom)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014F2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The 768 rows use 56, 768 and 8 in the eleventh, twentieth and twenty-first
				// columns. They keep the 84-BGA package and the "6" in the ninth column that the
				// 1036 rows have, and they follow the same BZI/BUI ID pairing and
				// twenty-sixth-column split.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BZI-12", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01462190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BUI-12", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01462190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// The -13 pair has "10" in the twenty-sixth column, unlike the -12 pair above.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BZI-13", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01472190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BUI-13", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01472190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BZI-22", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01482190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BUI-22", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "5", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01482190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Like the 1036 -23 IDs, the 768 -23 pair's ID sorts below the -12, -13 and -22
				// IDs yet comes later in the list.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BZI-23", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01452190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BUI-23", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01452190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BZI-33", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014A2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BUI-33", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x014A2190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BZI-43", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01512190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}
				// Last row, so its device, if any, ends the returned list.
				dev = CreatePrivoNo4Gen4Device(parent, deviceDisplay, deviceFamilies, new string[] {"CY8CTMA768BUI-43", "CY8CTMA4", "Active", "ES2", "48", "65536", "8192", "4", "6", "6", "56", "2.6", "5.5", "1.8", "5.5", "Yes", "Yes", "No", "No", "768", "8", "No", "Yes", "No", "Yes", "10", "No", "Yes", "Yes", "Yes", "I2C, SPI", "1.8", "ASSP (TTSP)", "No", "Yes", "4", "No (Industrial Grade Only)", "84-BGA", "0x01512190", "GEN4-TTSDK-BASEFW", "None", ""});
				if (dev != null)
				{
					devices.Add(dev);
				}

			// Returned as built, with no sorting and no filtering of repeated IDs. Each ID
			// repeated above appears once in the result for each of its rows that built
			// successfully.
			return devices;
		}
		#endregion PrivoNo4_Gen4 Devices

	}
}
