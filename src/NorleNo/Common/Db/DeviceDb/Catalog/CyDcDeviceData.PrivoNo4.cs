/*
 * Builds catalog parts for three device layouts from fixed rows of strings, where each value's
 * position in the row decides which resource it fills. A loader builds one display-order list and
 * a new family dictionary, then passes each hard-coded row with both to a create method. The
 * create method checks the row's required-kit field. Only when that field reads "none" or names an
 * unlocked tag does it record the family, parse the status and wrap the remaining fields as
 * resources in a new CyDcPart. The loaders keep only the non-null results, so the returned list
 * and the family dictionary both reflect just the rows that passed the check. Loaders are shown
 * for the 4A and 4C layouts; the Gen4 create method reads the widest row, with touch-feature
 * columns between the voltage and package columns.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
public partial class CyDcDeviceData
{

        #region PrivoNo 4A
		#region CreatePrivoNo4ADevice
		/// <summary>Creates a part from the data array sent using the filter rules.</summary>
		/// <param name="dispRes">All the resources.</param>
		/// <param name="familyDict">A dictionary of all device families.</param>
		/// <param name="res">Array of all the data for the part.</param>
		/// <returns>The controller.</returns>
		private static CyDcDevice CreatePrivoNo4ADevice(CyDcBaseDie parent, CyLinkedList<CyDevCatRscs> dispRes, CyDictionary<string, int> familyDict, string[] res)
		{
			// Stays null when the kit check fails, which is how the loader tells a filtered row
			// from a built part.
			CyDcDevice part = null;
			// The kit field is index 22 in this layout. The comparison ignores case, so the value
			// "None" would match "none". Because of the ||, the plugin's tag parsing and unlock
			// check run only when the field holds something else.
			if ((string.Compare(res[22], "none", true) == 0) ||
				CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(res[22])))
			{
				//{0}device name,{1}family name,{2}status,{3}silicon revision,{4}speed,{5}flash size,{6}sram size,
				//{7}capsense,{8}dir drive lcd,{9}udbs,{10}gpios,{11}sios,{12}sense ios,{13}timer/counte/pwms,
				//{14}scbs,{15}vdda min,{16}Vdda max,{17}Vddd min,{18}Vddd max,{19}automotive qualified,{20}package type
				string name = res[0];

				// The column comment above stops at index 20, but indexes 21 to 23 hold the
				// silicon ID, required kits and next best alternative. Each row must therefore
				// have 24 entries, or a read below throws IndexOutOfRangeException.
				string fam = res[1];
				// The family is recorded before the status is parsed, so if Enum.Parse throws, the
				// family is already in the dictionary. The stored value 1 is never read here; the
				// keys serve as the set of families with at least one loaded part.
				familyDict[fam] = 1;
				// Parsing ignores case, so "Active" and "active" map to the same member. A name
				// with no matching member throws ArgumentException.
				CyDcDeviceStatus devStatus = (CyDcDeviceStatus)Enum.Parse(typeof(CyDcDeviceStatus), res[2], true);
				CyDictionary<CyDevCatRscs, CyDcResource> res2use = new CyDictionary<CyDevCatRscs, CyDcResource>();
				// This matrix is left empty for every part made here; nothing is added to it
				// before it is handed to the part.
				CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>> extMatrix = new CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>>();
				// Each field from index 3 onward is paired with its Resource1 entry under the same
				// key. Values stay as strings, so "16384" is stored as text, not as a number.
				res2use.Add(CyDevCatRscs.SILICON_REVISION, new CyDcResource(Resource1.SILICON_REVISION, res[3]));
				res2use.Add(CyDevCatRscs.SPEED_MHZ, new CyDcResource(Resource1.SPEED_MHZ, res[4]));
				res2use.Add(CyDevCatRscs.FLASH_BYTES, new CyDcResource(Resource1.FLASH_BYTES, res[5]));
				res2use.Add(CyDevCatRscs.SRAM_BYTES, new CyDcResource(Resource1.SRAM_BYTES, res[6]));
				res2use.Add(CyDevCatRscs.CAPSENSE, new CyDcResource(Resource1.CAPSENSE, res[7]));
				res2use.Add(CyDevCatRscs.DIRDRIVELCD, new CyDcResource(Resource1.DIRDRIVELCD, res[8]));
				res2use.Add(CyDevCatRscs.UDB_COUNT, new CyDcResource(Resource1.UDB_COUNT, res[9]));
				res2use.Add(CyDevCatRscs.GPIO_COUNT, new CyDcResource(Resource1.GPIO_COUNT, res[10]));
				res2use.Add(CyDevCatRscs.SIO_COUNT, new CyDcResource(Resource1.SIO_COUNT, res[11]));
				res2use.Add(CyDevCatRscs.SENSE_IO_COUNT, new CyDcResource(Resource1.SENSE_IO_COUNT, res[12]));
				res2use.Add(CyDevCatRscs.TIMERCOUNTERPWM_COUNT, new CyDcResource(Resource1.TIMERCOUNTERPWM_COUNT, res[13]));
				res2use.Add(CyDevCatRscs.SCB_COUNT, new CyDcResource(Resource1.SCB_COUNT, res[14]));
				res2use.Add(CyDevCatRscs.VDDAMIN_VOLTS, new CyDcResource(Resource1.VDDAMIN_VOLTS, res[15]));
				res2use.Add(CyDevCatRscs.VDDAMAX_VOLTS, new CyDcResource(Resource1.VDDAMAX_VOLTS, res[16]));
				res2use.Add(CyDevCatRscs.VDDDMIN_VOLTS, new CyDcResource(Resource1.VDDDMIN_VOLTS, res[17]));
				res2use.Add(CyDevCatRscs.VDDDMAX_VOLTS, new CyDcResource(Resource1.VDDDMAX_VOLTS, res[18]));
				res2use.Add(CyDevCatRscs.AUTOMOTIVE_QUALIFIED, new CyDcResource(Resource1.AUTOMOTIVE_QUALIFIED, res[19]));
				res2use.Add(CyDevCatRscs.PACKAGE, new CyDcResource(Resource1.PACKAGE, res[20]));
				// The silicon ID, kit tag and alternative part are stored as resources, but
				// CreatePrivoNo4ADisplay does not list them, so they are kept on the part without
				// appearing in its display order.
				res2use.Add(CyDevCatRscs.SILICONID, new CyDcResource(Resource1.SILICONID, res[21]));
				res2use.Add(CyDevCatRscs.REQUIRED_KITS, new CyDcResource(Resource1.REQUIRED_KITS, res[22]));
				res2use.Add(CyDevCatRscs.NEXT_BEST_ALT_PART, new CyDcResource(Resource1.NEXT_BEST_ALT_PART, res[23]));
				// The display list passed in is the one the loader built once, so every part from
				// one load receives the same list instance.
				part = new CyDcPart(name, parent, fam, devStatus, res2use, dispRes, extMatrix);
			}
			// Null means the row was filtered out, and in that case the family dictionary is left
			// untouched.
			return part;
		}

		/// <summary>Creates the display order of the resources.</summary>
		private static CyLinkedList<CyDevCatRscs> CreatePrivoNo4ADisplay()
		{
			// The order of the AddLast calls is the display order: 17 entries from speed to
			// package. Silicon revision is stored on each part but is not listed here.
			CyLinkedList<CyDevCatRscs> ret = new CyLinkedList<CyDevCatRscs>();
			ret.AddLast(CyDevCatRscs.SPEED_MHZ);
			ret.AddLast(CyDevCatRscs.FLASH_BYTES);
			ret.AddLast(CyDevCatRscs.SRAM_BYTES);
			ret.AddLast(CyDevCatRscs.CAPSENSE);
			ret.AddLast(CyDevCatRscs.DIRDRIVELCD);
			ret.AddLast(CyDevCatRscs.UDB_COUNT);
			ret.AddLast(CyDevCatRscs.GPIO_COUNT);
			ret.AddLast(CyDevCatRscs.SIO_COUNT);
			ret.AddLast(CyDevCatRscs.SENSE_IO_COUNT);
			ret.AddLast(CyDevCatRscs.TIMERCOUNTERPWM_COUNT);
			ret.AddLast(CyDevCatRscs.SCB_COUNT);
			ret.AddLast(CyDevCatRscs.VDDAMIN_VOLTS);
			ret.AddLast(CyDevCatRscs.VDDAMAX_VOLTS);
			ret.AddLast(CyDevCatRscs.VDDDMIN_VOLTS);
			ret.AddLast(CyDevCatRscs.VDDDMAX_VOLTS);
			ret.AddLast(CyDevCatRscs.AUTOMOTIVE_QUALIFIED);
			ret.AddLast(CyDevCatRscs.PACKAGE);
			return ret;
		}
		#endregion

		#region LoadPrivoNo4ADevices
		/// <summary>Loads the PrivoNo 4A parts.</summary>
		/// <param name="parent">The parent of the parts.</param>
		/// <param name="deviceFamilies">This is used to add device families.</param>
		internal static List<CyDcElement> LoadPrivoNo4ADevices(CyDcBaseDie parent, out CyDictionary<string, int> deviceFamilies)
		{
			// This list is built once and passed with every row in this load, so changing the
			// order here changes it for all 4A parts.
			CyLinkedList<CyDevCatRscs> dispOrder = CreatePrivoNo4ADisplay();
			// A new dictionary is created on each call. It comes back empty if no row passes the
			// kit check; with these rows it can hold at most the one family name they all share.
			deviceFamilies = new CyDictionary<string, int>();

			// This variable is reused for each row, and every create call overwrites it before the
			// null check reads it.
			CyDcDevice dev;
			List<CyDcElement> ret = new List<CyDcElement>();

			//{0}device name,{1}family name,{2}status,{3}silicon revision,{4}speed,{5}flash size,{6}sram size,
			//{7}capsense,{8}dir drive lcd,{9}udbs,{10}gpios,{11}sios,{12}sense ios,{13}timer/counte/pwms,
			//{14}scbs,{15}vdda min,{16}Vdda max,{17}Vddd min,{18}Vddd max,{19}automotive qualified,{20}package type
			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111PVI-013", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"N", "No", "0", "22", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "28-SSOP", "0x04a11193", "FAKE-PRIVONO4", "None" });
			// Filtered rows return null and are skipped, so the list holds anywhere from 0 to 19
			// parts, in the order of these calls.
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111PVI-025", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"Y", "Yes", "0", "22", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "28-SSOP", "0x04a31193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111PVI-004", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"N", "Yes", "4", "22", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "28-SSOP", "0x04a51193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			// Rows differ mainly by package and pin count: the 28-SSOP rows list 22 GPIOs, the
			// 40-QFN rows 34, and the 44-TQFP rows 36.
			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111LTI-011", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"N", "No", "0", "34", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "40-QFN", "0x04b11193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111LTI-008", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"Y", "Yes", "0", "34", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "40-QFN", "0x04b51193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111LTI-007", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"N", "Yes", "4", "34", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "40-QFN", "0x04b31193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111AXI-031", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"N", "No", "0", "36", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04c11193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111AXI-021", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"Y", "Yes", "0", "36", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04c51193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4111AXI-034", "CY8C41", "Active", "ES0", "48", "16384", "4096",
			"N", "No", "4", "36", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04c31193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			// From this row on, flash doubles to "32768", which is 32 KiB; SRAM stays at 4 KiB.
			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112PVI-011", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"Y", "Yes", "0", "22", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "28-SSOP", "0x04a21193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112PVI-014", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"N", "Yes", "4", "22", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "28-SSOP", "0x04a41193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112PVI-009", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"Y", "Yes", "4", "22", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "28-SSOP", "0x04a61193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112LTI-022", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"Y", "Yes", "0", "34", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "40-QFN", "0x04b41193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112LTI-005", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"N", "No", "4", "34", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "40-QFN", "0x04b21193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112LTI-017", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"Y", "Yes", "4", "34", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "40-QFN", "0x04b61193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112AXI-025", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"N", "No", "0", "36", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04c21193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112AXI-018", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"Y", "Yes", "0", "36", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04c61193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112AXI-028", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"N", "No", "4", "36", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04c41193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			dev = CreatePrivoNo4ADevice(parent, dispOrder, deviceFamilies, new string[] { "CY8C4112AXI-027", "CY8C41", "Active", "ES0", "48", "32768", "4096",
			"Y", "Yes", "4", "36", "0", "0", "4", "2", "1.71", "5.5", "1.71", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04c81193", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);

			// The list holds only the parts that passed the kit check, typed as the base
			// CyDcElement.
			return ret;
		}
		#endregion
		#endregion

		/// <summary>
		/// Loads the PrivoNo 4C parts with their own display order. Like the 4A loader, it returns
		/// only the parts whose kit is unlocked, and it fills deviceFamilies with the families of
		/// those parts.
		/// </summary>
		internal static List<CyDcElement> LoadPrivoNo4CDevices(CyDcBaseDie parent, out CyDictionary<string, int> deviceFamilies)
		{
			// This uses the 4C display order, which leaves out the capsense, LCD drive,
			// timer/counter/PWM and SCB columns that the 4A layout has.
			CyLinkedList<CyDevCatRscs> dispOrder = CreatePrivoNo4CDisplay();
			deviceFamilies = new CyDictionary<string, int>();

			CyDcDevice dev;
			List<CyDcElement> ret = new List<CyDcElement>();

			//{0}device name,{1}family name,{2}status,{3}silicon revision,{4}speed,{5}flash size,{6}sram size,
			//{7}udbs,{8}gpios,{9}sios,{10}sense ios,{11}vdda min,{12}Vdda max,{13}Vddd min,{14}Vddd max,
			//{15}automotive qualified,{16}package type
			dev = CreatePrivoNo4CDevice(parent, dispOrder, deviceFamilies, new string[] { "CY8CFAKE4C-48LQI", "CY8C46", "Active", "ES0", "48", "131072", "16384", "4", "36", "5", "35", "2.6", "5.5", "1.8", "5.5", "No (Industrial Grade Only)", "44-TQFP", "0x04020090", "FAKE-PRIVONO4", "None" });
			// Each row needs at least 20 entries (indexes 0 to 19), because CreatePrivoNo4CDevice
			// reads up to index 19. Here "131072" is 128 KiB of flash and "16384" is 16 KiB of
			// SRAM.
			if (dev != null) ret.Add(dev);

			// This row has the same layout as the first 4C row. Only the name, GPIO count (62
			// instead of 36), package and silicon ID differ.
			dev = CreatePrivoNo4CDevice(parent, dispOrder, deviceFamilies, new string[] { "CY8CFAKE4C-100TQFP", "CY8C46", "Active", "ES0", "48", "131072", "16384", "4", "62", "5", "35", "2.6", "5.5", "1.8", "5.5", "No (Industrial Grade Only)", "100-TQFP", "0x04020091", "FAKE-PRIVONO4", "None" });
			if (dev != null) ret.Add(dev);
			// The list holds at most two parts, in row order, and is empty when both rows fail the
			// kit check.
			return ret;
		}

		/// <summary>Creates a part from the data array sent using the filter rules.</summary>
		/// <param name="dispRes">All the resources.</param>
		/// <param name="familyDict">A dictionary of all device families.</param>
		/// <param name="res">Array of all the data for the part.</param>
		/// <returns>The controller.</returns>
		private static CyDcDevice CreatePrivoNo4CDevice(CyDcBaseDie parent, CyLinkedList<CyDevCatRscs> dispRes, CyDictionary<string, int> familyDict, string[] res)
		{
			// Stays null when the kit check fails, as in the 4A create method.
			CyDcDevice part = null;
			// The kit field sits at index 18 in this 20-column layout. As in the 4A check, the
			// plugin call is skipped when the field reads "none" in any case.
			if ((string.Compare(res[18], "none", true) == 0) ||
				CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(res[18])))
			{
				//{0}device name,{1}family name,{2}status,{3}silicon revision,{4}speed,{5}flash size,{6}sram size,
				//{7}udbs,{8}gpios,{9}sios,{10}sense ios,{11}vdda min,{12}Vdda max,{13}Vddd min,{14}Vddd max,
				//{15}automotive qualified,{16}package type
				string name = res[0];

				string fam = res[1];
				// As in the 4A version, the family is recorded before the status is parsed, and
				// the value 1 only marks presence.
				familyDict[fam] = 1;
				CyDcDeviceStatus devStatus = (CyDcDeviceStatus)Enum.Parse(typeof(CyDcDeviceStatus), res[2], true);
				CyDictionary<CyDevCatRscs, CyDcResource> res2use = new CyDictionary<CyDevCatRscs, CyDcResource>();
				CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>> extMatrix = new CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>>();
				res2use.Add(CyDevCatRscs.SILICON_REVISION, new CyDcResource(Resource1.SILICON_REVISION, res[3]));
				res2use.Add(CyDevCatRscs.SPEED_MHZ, new CyDcResource(Resource1.SPEED_MHZ, res[4]));
				res2use.Add(CyDevCatRscs.FLASH_BYTES, new CyDcResource(Resource1.FLASH_BYTES, res[5]));
				res2use.Add(CyDevCatRscs.SRAM_BYTES, new CyDcResource(Resource1.SRAM_BYTES, res[6]));
				// From index 7 the columns shift left compared with 4A: UDB count comes straight
				// after SRAM because this layout has no capsense or LCD drive columns.
				res2use.Add(CyDevCatRscs.UDB_COUNT, new CyDcResource(Resource1.UDB_COUNT, res[7]));
				res2use.Add(CyDevCatRscs.GPIO_COUNT, new CyDcResource(Resource1.GPIO_COUNT, res[8]));
				res2use.Add(CyDevCatRscs.SIO_COUNT, new CyDcResource(Resource1.SIO_COUNT, res[9]));
				res2use.Add(CyDevCatRscs.SENSE_IO_COUNT, new CyDcResource(Resource1.SENSE_IO_COUNT, res[10]));
				res2use.Add(CyDevCatRscs.VDDAMIN_VOLTS, new CyDcResource(Resource1.VDDAMIN_VOLTS, res[11]));
				res2use.Add(CyDevCatRscs.VDDAMAX_VOLTS, new CyDcResource(Resource1.VDDAMAX_VOLTS, res[12]));
				res2use.Add(CyDevCatRscs.VDDDMIN_VOLTS, new CyDcResource(Resource1.VDDDMIN_VOLTS, res[13]));
				res2use.Add(CyDevCatRscs.VDDDMAX_VOLTS, new CyDcResource(Resource1.VDDDMAX_VOLTS, res[14]));
				res2use.Add(CyDevCatRscs.AUTOMOTIVE_QUALIFIED, new CyDcResource(Resource1.AUTOMOTIVE_QUALIFIED, res[15]));
				res2use.Add(CyDevCatRscs.PACKAGE, new CyDcResource(Resource1.PACKAGE, res[16]));
				// Indexes 17 to 19 hold the silicon ID, kit tag and alternative part; the column
				// comment above ends at index 16.
				res2use.Add(CyDevCatRscs.SILICONID, new CyDcResource(Resource1.SILICONID, res[17]));
				res2use.Add(CyDevCatRscs.REQUIRED_KITS, new CyDcResource(Resource1.REQUIRED_KITS, res[18]));
				res2use.Add(CyDevCatRscs.NEXT_BEST_ALT_PART, new CyDcResource(Resource1.NEXT_BEST_ALT_PART, res[19]));
				// The part is built with the empty extMatrix and the caller's 4C display list.
				part = new CyDcPart(name, parent, fam, devStatus, res2use, dispRes, extMatrix);
			}
			return part;
		}

		/// <summary>Creates the display order of the resources.</summary>
		private static CyLinkedList<CyDevCatRscs> CreatePrivoNo4CDisplay()
		{
			// The list has 13 entries. Silicon revision, silicon ID, kits and alternative part are
			// stored on each part but are not listed here.
			CyLinkedList<CyDevCatRscs> ret = new CyLinkedList<CyDevCatRscs>();
			ret.AddLast(CyDevCatRscs.SPEED_MHZ);
			ret.AddLast(CyDevCatRscs.FLASH_BYTES);
			ret.AddLast(CyDevCatRscs.SRAM_BYTES);
			ret.AddLast(CyDevCatRscs.UDB_COUNT);
			ret.AddLast(CyDevCatRscs.GPIO_COUNT);
			ret.AddLast(CyDevCatRscs.SIO_COUNT);
			ret.AddLast(CyDevCatRscs.SENSE_IO_COUNT);
			ret.AddLast(CyDevCatRscs.VDDAMIN_VOLTS);
			ret.AddLast(CyDevCatRscs.VDDAMAX_VOLTS);
			ret.AddLast(CyDevCatRscs.VDDDMIN_VOLTS);
			ret.AddLast(CyDevCatRscs.VDDDMAX_VOLTS);
			ret.AddLast(CyDevCatRscs.AUTOMOTIVE_QUALIFIED);
			ret.AddLast(CyDevCatRscs.PACKAGE);
			return ret;
		}

		#region PrivoNo 4100-Gen4
		#region CreatePrivoNo4Gen4Device
		/// <summary>Creates a part from the data array sent using the filter rules.</summary>
		/// <param name="dispRes">All the resources.</param>
		/// <param name="familyDict">A dictionary of all device families.</param>
		/// <param name="res">Array of all the data for the part.</param>
		/// <returns>The controller.</returns>
		private static CyDcDevice CreatePrivoNo4Gen4Device(CyDcBaseDie parent, CyLinkedList<CyDevCatRscs> dispRes, CyDictionary<string, int> familyDict, string[] res)
		{
			CyDcDevice part = null;
			// The kit field is index 39 in this layout, so a row needs 41 entries to reach the
			// alternative part at index 40.
			if ((string.Compare(res[39], "none", true) == 0) ||
				CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(res[39])))
			{
				//{0}device name,{1}family name,{2}status,{3}silicon revision,{4}speed,{5}flash size,{6}sram size,
				//{7}udbs,{8}gpios,{9}sios,{10}sense ios,{11}vdda min,{12}Vdda max,{13}Vddd min,{14}Vddd max,
				//{15}-{35}touch features,{36}automotive qualified,{37}package type
				string name = res[0];

				string fam = res[1];
				// The family is recorded only after the kit check passes, with 1 marking presence
				// as in the other create methods.
				familyDict[fam] = 1;
				CyDcDeviceStatus devStatus = (CyDcDeviceStatus)Enum.Parse(typeof(CyDcDeviceStatus), res[2], true);
				CyDictionary<CyDevCatRscs, CyDcResource> res2use = new CyDictionary<CyDevCatRscs, CyDcResource>();
				CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>> extMatrix = new CyDictionary<CyDcSiliconRev, CyDictionary<CyDcExternalEnum, object>>();
				res2use.Add(CyDevCatRscs.SILICON_REVISION, new CyDcResource(Resource1.SILICON_REVISION, res[3]));
				res2use.Add(CyDevCatRscs.SPEED_MHZ, new CyDcResource(Resource1.SPEED_MHZ, res[4]));
				res2use.Add(CyDevCatRscs.FLASH_BYTES, new CyDcResource(Resource1.FLASH_BYTES, res[5]));
				res2use.Add(CyDevCatRscs.SRAM_BYTES, new CyDcResource(Resource1.SRAM_BYTES, res[6]));
				res2use.Add(CyDevCatRscs.UDB_COUNT, new CyDcResource(Resource1.UDB_COUNT, res[7]));
				res2use.Add(CyDevCatRscs.GPIO_COUNT, new CyDcResource(Resource1.GPIO_COUNT, res[8]));
				res2use.Add(CyDevCatRscs.SIO_COUNT, new CyDcResource(Resource1.SIO_COUNT, res[9]));
				res2use.Add(CyDevCatRscs.SENSE_IO_COUNT, new CyDcResource(Resource1.SENSE_IO_COUNT, res[10]));
				res2use.Add(CyDevCatRscs.VDDAMIN_VOLTS, new CyDcResource(Resource1.VDDAMIN_VOLTS, res[11]));
				res2use.Add(CyDevCatRscs.VDDAMAX_VOLTS, new CyDcResource(Resource1.VDDAMAX_VOLTS, res[12]));
				res2use.Add(CyDevCatRscs.VDDDMIN_VOLTS, new CyDcResource(Resource1.VDDDMIN_VOLTS, res[13]));
				res2use.Add(CyDevCatRscs.VDDDMAX_VOLTS, new CyDcResource(Resource1.VDDDMAX_VOLTS, res[14]));
				// Indexes 15 to 35 are 21 touch-feature columns, each stored as its own resource
				// at a fixed position. Inserting a column here shifts every later index, including
				// the kit check at 39.
				res2use.Add(CyDevCatRscs.BUILT_IN_GESTURE_DECODING, new CyDcResource(Resource1.BUILT_IN_GESTURE_DECODING, res[15]));
				res2use.Add(CyDevCatRscs.GHOST_FREE_TRACKING, new CyDcResource(Resource1.GHOST_FREE_TRACKING, res[16]));
				res2use.Add(CyDevCatRscs.HAPTICS, new CyDcResource(Resource1.HAPTICS, res[17]));
				res2use.Add(CyDevCatRscs.HOVER, new CyDcResource(Resource1.HOVER, res[18]));
				res2use.Add(CyDevCatRscs.INTERSECTIONS_MAX_COUNT, new CyDcResource(Resource1.INTERSECTIONS_MAX_COUNT, res[19]));
				res2use.Add(CyDevCatRscs.SCREEN_SIZE_MAX_INCHES, new CyDcResource(Resource1.SCREEN_SIZE_MAX_INCHES, res[20]));
				res2use.Add(CyDevCatRscs.PROXIMITY_GESTURES, new CyDcResource(Resource1.PROXIMITY_GESTURES, res[21]));
				res2use.Add(CyDevCatRscs.CAPSENSE_BUTTONS, new CyDcResource(Resource1.CAPSENSE_BUTTONS, res[22]));
				res2use.Add(CyDevCatRscs.PROX_SENSING_IR_REP, new CyDcResource(Resource1.PROX_SENSING_IR_REP, res[23]));
				res2use.Add(CyDevCatRscs.REGISTER_CONFIG, new CyDcResource(Resource1.REGISTER_CONFIG, res[24]));
				res2use.Add(CyDevCatRscs.REPORTED_FINGER_TOUCH_MAX_COUNT, new CyDcResource(Resource1.REPORTED_FINGER_TOUCH_MAX_COUNT, res[25]));
				res2use.Add(CyDevCatRscs.RESISTIVE_STYLUS_REP, new CyDcResource(Resource1.RESISTIVE_STYLUS_REP, res[26]));
				
				// This block continues the touch-feature columns without a gap in the indexes,
				// running from 27 up to 35.
				res2use.Add(CyDevCatRscs.WATER_REJECTION, new CyDcResource(Resource1.WATER_REJECTION, res[27]));
				res2use.Add(CyDevCatRscs.WET_FINGER_TRACKING, new CyDcResource(Resource1.WET_FINGER_TRACKING, res[28]));
				res2use.Add(CyDevCatRscs.CHARGER_ARMOR, new CyDcResource(Resource1.CHARGER_ARMOR, res[29]));
				res2use.Add(CyDevCatRscs.COMMUNICATION_INTERFACE, new CyDcResource(Resource1.COMMUNICATION_INTERFACE, res[30]));
				res2use.Add(CyDevCatRscs.COMM_INTERFACE_MIN_VOLTS, new CyDcResource(Resource1.COMM_INTERFACE_MIN_VOLTS, res[31]));
				res2use.Add(CyDevCatRscs.DESIGN_FLOW, new CyDcResource(Resource1.DESIGN_FLOW, res[32]));
				res2use.Add(CyDevCatRscs.FORCE_SENSING, new CyDcResource(Resource1.FORCE_SENSING, res[33]));
				res2use.Add(CyDevCatRscs.IMO_SPREADER, new CyDcResource(Resource1.IMO_SPREADER, res[34]));
				res2use.Add(CyDevCatRscs.TSS_GENERATION, new CyDcResource(Resource1.TSS_GENERATION, res[35]));
				
				// After the touch block, the common tail resumes: qualification at index 36,
				// package at 37 and silicon ID at 38.
				res2use.Add(CyDevCatRscs.AUTOMOTIVE_QUALIFIED, new CyDcResource(Resource1.AUTOMOTIVE_QUALIFIED, res[36]));
				res2use.Add(CyDevCatRscs.PACKAGE, new CyDcResource(Resource1.PACKAGE, res[37]));
				res2use.Add(CyDevCatRscs.SILICONID, new CyDcResource(Resource1.SILICONID, res[38]));
				res2use.Add(CyDevCatRscs.REQUIRED_KITS, new CyDcResource(Resource1.REQUIRED_KITS, res[39]));
				res2use.Add(CyDevCatRscs.NEXT_BEST_ALT_PART, new CyDcResource(Resource1.NEXT_BEST_ALT_PART, res[40]));
				// The display order is whichever list the caller passes; nothing in this method
				// decides which of the 38 stored resources are shown.
				part = new CyDcPart(name, parent, fam, devStatus, res2use, dispRes, extMatrix);
			}
			// Returns null when the kit check at index 39 fails; otherwise it returns a CyDcPart
			// holding 38 resources from indexes 3 to 40.
			return part;
		}
		#endregion
		#endregion
	}
}
