/*
 * Turns a fixed table of part rows into catalog entries for one product line under a single parent
 * die. LoadPrivoNo5PantherDevices first creates the display resource list and the family
 * dictionary, then hands both to CreatePrivoNo5PantherDevice together with each 42-field string
 * row. Each non-null result is added in call order. The dictionary goes back through the out
 * parameter next to the returned list. Rows are grouped by the family prefix at index 1 (CY8C52 to
 * CY8C55), then by memory size and package, and the alternative at index 41 names another row's
 * part number in the same table.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public partial class CyDcDeviceData
    {
        /// <summary>
        /// Builds every catalog entry for this product line under one parent die and returns them
        /// in declaration order. The order of the calls below is the order of the returned list.
        /// deviceFamilies is always a new dictionary, so nothing from an earlier load carries over.
        /// </summary>
        internal static List<CyDcElement> LoadPrivoNo5PantherDevices(CyDcBaseDie parent,
            out CyDictionary<string, int> deviceFamilies)
        {
            // The display resource list is built once and shared by every call below, so all
            // entries here use the same display set.
            CyLinkedList<CyDevCatRscs> PrivoNo5PantherDisplay = CreatePrivoNo5PantherDisplay();

            // One dictionary is handed to every call below rather than one per entry, so whatever
            // each call records about its family goes into the same table.
            deviceFamilies = new CyDictionary<string, int>();

            // One variable is reused for every entry. Each result is checked and added straight
            // after its call, before the next call overwrites it.
            CyDcDevice device;
            // Holds only the entries that came back non-null. Its length can be smaller than the
            // number of rows listed here.
            List <CyDcElement> devices = new List<CyDcElement>();
            // Each row is a positional array of 42 strings, and CreatePrivoNo5PantherDevice reads it
            // by index. Inserting, dropping or swapping a field shifts every later value in every
            // row. Index 0 is the part number and index 1 the family prefix. Indexes 2 and 3 hold
            // the status and stage. Index 5 is the larger memory size and index 6 the smaller one;
            // for example, 65536 and 16384 give 64 KiB and 16 KiB. Indexes 33 and 34 are the
            // voltage range, for example 1.7 to 5.5. Indexes 36 and 37 are the temperature range,
            // -40 to 85. Index 38 is the package, index 39 the silicon ID and index 41 the
            // suggested alternative part. Every value is a string, including numbers and lists.
            // Lists such as "1;2;3" are joined with semicolons, and "NA" and "None" are literal
            // values.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5246AXI-002","CY8C52","Active","PRODUCTION","40","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E102069","None","CY8C5566AXI-061"});
            // A null result leaves that row out of the list without stopping the load. The rows
            // after it are still processed.
            if (device != null) { devices.Add(device); }
            // In this list, rows with "Yes" at index 8 use 1.7 as the lower voltage and rows with
            // "No" use 2.7. Keep that pairing when adding a row.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5246AXI-038","CY8C52","Active","PRODUCTION","40","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","0","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E126069","None","CY8C5246AXI-054"});
            // Only the null check separates one row from the next. No exception handling surrounds
            // the calls, so an exception thrown by any call is not caught here and leaves the
            // method without returning the list.
            if (device != null) { devices.Add(device); }
            // Rows with "None" as the alternative are the ones that other rows point to. Every
            // alternative named at index 41 in this list also appears here as a part number at
            // index 0. Renaming or removing a part means checking the rows that refer to it.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5246AXI-054","CY8C52","Active","PRODUCTION","40","65536","16384","2048","No","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E136069","None","None"});
            // Index 8 also goes with the count at index 29. In the PRODUCTION rows, "Yes" comes
            // with 62 on 100-TQFP and 38 on 68-QFN, and "No" comes with 60 and 36. This -054 row
            // shows the "No" case, with 60 at index 29 and 2.7 at index 33.
            if (device != null) { devices.Add(device); }
            // Rows in this group differ mostly in the fields after the memory sizes. Those are the
            // USB field ("FS" or "No"), the count after it, the pin counts (62, 60, 38, 36) and
            // the package. The family and peripheral columns stay the same throughout the group.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5246AXI-093","CY8C52","Active","PRODUCTION","40","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","1","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E15D069","None","CY8C5566AXI-061"});
            // Index 25 and index 31 move together in every row: "FS" goes with "2" and "No" goes
            // with "0". This row shows the "No" case, so switching a row between the two means
            // changing both fields.
            if (device != null) { devices.Add(device); }
            // The LTI part numbers carry "68-QFN" at index 38 and the AXI ones carry "100-TQFP".
            // Every alternative named at index 41 has the same package as the row that names it,
            // so an LTI row always names an LTI part.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5246LTI-029","CY8C52","Active","PRODUCTION","40","65536","16384","2048","No","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E11D069","None","None"});
            if (device != null) { devices.Add(device); }
            // The same alternative can be named by several rows. Here a 68-QFN part points to
            // another 68-QFN part in the same group.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5246LTI-087","CY8C52","Active","PRODUCTION","40","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","0","24","4","38","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E157069","None","CY8C5246LTI-029"});
            // Every row named at index 41 has "None" there itself. Following an alternative
            // therefore ends after one step, and a new row should name only a part whose own
            // alternative is "None" to keep that true.
            if (device != null) { devices.Add(device); }
            // The memory pair doubles at each step through this group. It goes from 65536/16384 to
            // 131072/32768 and then to 262144/65536, so the first field is always four times the
            // second.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5247AXI-013","CY8C52","Active","PRODUCTION","40","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","1","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E10D069","None","CY8C5567AXI-019"});
            // In the CY8C52, CY8C53 and CY8C54 groups, "1" at index 26 goes with an alternative
            // from the CY8C55 family, and "0" goes with an alternative from the row's own family
            // or with "None". CY8C5247AXI-013 above shows the "1" case.
            if (device != null) { devices.Add(device); }
            // The digit before the letters in each part number follows the memory size at index 5
            // throughout the list: 5 with 32768, 6 with 65536, 7 with 131072 and 8 with 262144.
            // This row ends its digits in 7 and so carries 131072 and 32768.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5247AXI-051","CY8C52","Active","PRODUCTION","40","131072","32768","2048","No","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E133069","None","None"});
            if (device != null) { devices.Add(device); }
            // CY8C5247AXI-086 names CY8C5247AXI-051 from two calls earlier, which is the CY8C52
            // 131072 100-TQFP row with "No" at index 8. Index 26 is "0" here, which matches an
            // alternative inside CY8C52.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5247AXI-086","CY8C52","Active","PRODUCTION","40","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","0","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E156069","None","CY8C5247AXI-051"});
            if (device != null) { devices.Add(device); }
            // The -013 and -110 rows name the same alternative and differ only in the part number,
            // the silicon ID and the "No"/"FS" pairing at indexes 25 and 31, with 0 and 2 at index
            // 31.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5247AXI-110","CY8C52","Active","PRODUCTION","40","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E16E069","None","CY8C5567AXI-019"});
            if (device != null) { devices.Add(device); }
            // Here an alternative points forward: CY8C5247LTI-089 is named before its own row,
            // which comes on the next call. Nothing in this method resolves index 41, so the order
            // of the calls is not constrained by these references.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5247LTI-033","CY8C52","Active","PRODUCTION","40","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","0","24","4","38","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E121069","None","CY8C5247LTI-089"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5247LTI-089","CY8C52","Active","PRODUCTION","40","131072","32768","2048","No","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E159069","None","None"});
            if (device != null) { devices.Add(device); }
            // Index 7 stays "2048" in every row whatever the sizes at indexes 5 and 6. Moving a
            // row to another memory size therefore changes only those two fields and the digit in
            // the part number.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5248AXI-047","CY8C52","Active","PRODUCTION","40","262144","65536","2048","No","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E12F069","None","None"});
            if (device != null) { devices.Add(device); }
            // Index 4 is "40" in every CY8C52 row. The later groups use "67" and "80" there
            // instead, so this column also tells the CY8C52 rows apart from the rest.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5248AXI-050","CY8C52","Active","PRODUCTION","40","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","0","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E132069","None","CY8C5248AXI-047"});
            if (device != null) { devices.Add(device); }
            // CY8C5248AXI-059 and -078 both name CY8C5568AXI-060, the 262144 CY8C55 100-TQFP part.
            // No alternative in this list has less memory at index 5 than the row that names it.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5248AXI-059","CY8C52","Active","PRODUCTION","40","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13B069","None","CY8C5568AXI-060"});
            if (device != null) { devices.Add(device); }
            // Indexes 2, 7, 9 to 12, 28, 30, 32, 34 to 37 and 40 hold the same value in every row
            // of this list. They do not tell any two rows apart, and a new row can copy them from
            // any neighbour.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5248AXI-078","CY8C52","Active","PRODUCTION","40","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","1","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E14E069","None","CY8C5568AXI-060"});
            if (device != null) { devices.Add(device); }
            // Each CY8C52 memory size has exactly one 68-QFN row with "None" at index 41 (-029,
            // -089 and -030), and the other 68-QFN row of that size names it.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5248LTI-030","CY8C52","Active","PRODUCTION","40","262144","65536","2048","No","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E11E069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5248LTI-041","CY8C52","Active","PRODUCTION","40","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","1","1;2;3","0","0;1;2;3","0","2","2;3","0","0;1;2;3","No","0","24","4","38","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E129069","None","CY8C5248LTI-030"});
            // CY8C52 ends here with 18 rows. Each of its three memory sizes has four 100-TQFP rows
            // and two 68-QFN rows.
            if (device != null) { devices.Add(device); }
            
            // From here on the family at index 1 changes to CY8C53. The peripheral columns after
            // index 12 also take a different pattern, which includes "NA" where the earlier group
            // had lists. These values are passed through unchanged, so "NA" must be written
            // exactly as shown.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5365AXI-043","CY8C53","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","20","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E12B069","None","None"});
            // In CY8C53, CY8C54 and CY8C55, the PRODUCTION rows with "67" at index 4 all have "No"
            // at index 8, 2.7 at index 33 and "None" at index 41. Those with "80" have "Yes", 1.7
            // and a named alternative.
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5365LTI-104","CY8C53","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","20","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E168069","None","None"});
            if (device != null) { devices.Add(device); }
            // The CY8C53 "67" rows come in pairs, one 100-TQFP and one 68-QFN row for each of four
            // memory sizes starting at 32768. CY8C52 has no 32768 rows at all.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5366AXI-001","CY8C53","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E101069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5366LTI-053","CY8C53","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E135069","None","None"});
            if (device != null) { devices.Add(device); }
            // The silicon ID of this row recurs in CY8C5387AXI-108 further down. Every repeated ID
            // in this list belongs to rows of the same memory size and package, a "67" row with an
            // "80" row or an ES1 row.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5367AXI-108","CY8C53","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E16C069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5367LTI-003","CY8C53","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E103069","None","None"});
            if (device != null) { devices.Add(device); }
            // Indexes 13 to 24 are identical in every CY8C53 row, so a new CY8C53 row can take
            // them from any neighbour in this group.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5368AXI-106","CY8C53","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E16A069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5368LTI-026","CY8C53","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E11A069","None","None"});
            if (device != null) { devices.Add(device); }
            // The CY8C53 "80" rows start here. When index 26 is "0", each of them names a "67" row
            // of its own family. CY8C5385AXI-015 names CY8C5365AXI-043, the CY8C53 32768 100-TQFP
            // part.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5385AXI-015","CY8C53","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","20","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E10F069","None","CY8C5365AXI-043"});
            if (device != null) { devices.Add(device); }
            // With "1" at index 26, this row names CY8C5566AXI-061 instead, which is a 65536 part.
            // An alternative can therefore have more memory than the row that names it, here 65536
            // against 32768.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5385AXI-025","CY8C53","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","1","20","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E119069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            // This row has the same silicon ID as CY8C5365AXI-043 above, and other pairs across
            // families share IDs as well. The silicon ID alone therefore does not pick out a
            // single row in this list.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5385AXI-043","CY8C53","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","20","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E12B069","None","CY8C5365AXI-043"});
            if (device != null) { devices.Add(device); }
            // CY8C5385AXI-096 differs from -025 only in the part number, the silicon ID and the
            // "FS"/"2" pairing at indexes 25 and 31 where -025 has "No"/"0". Both rows name the
            // same alternative.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5385AXI-096","CY8C53","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","1","20","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E160069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5385LTI-034","CY8C53","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","20","4","38","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E122069","None","CY8C5365LTI-104"});
            if (device != null) { devices.Add(device); }
            // Both 68-QFN rows of this size name CY8C5365LTI-104, one with "No" and one with "FS"
            // at index 25. The family of the alternative lines up with index 26, not with index
            // 25.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5385LTI-104","CY8C53","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","20","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E168069","None","CY8C5365LTI-104"});
            if (device != null) { devices.Add(device); }
            // Every row with 32768 at index 5, in any group, has "20" at index 27. All larger
            // sizes have "24", which is why index 27 changes from this row on.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5386AXI-001","CY8C53","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E101069","None","CY8C5366AXI-001"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5386AXI-076","CY8C53","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E14C069","None","CY8C5366AXI-001"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5386AXI-081","CY8C53","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","1","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E151069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5386AXI-105","CY8C53","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E169069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            // Every CY8C53 "80" 68-QFN row has "0" at index 26 and names the "67" 68-QFN row of
            // the same memory size. In this group the CY8C55 alternatives appear only on 100-TQFP
            // rows.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5386LTI-005","CY8C53","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","24","4","38","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E105069","None","CY8C5366LTI-053"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5386LTI-053","CY8C53","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E135069","None","CY8C5366LTI-053"});
            if (device != null) { devices.Add(device); }
            // The 131072 "80" 100-TQFP rows split two ways again. -023 and -083 have "1" at index
            // 26 and name CY8C5567AXI-019, while -099 and -108 have "0" and name CY8C5367AXI-108.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5387AXI-023","CY8C53","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","1","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E117069","None","CY8C5567AXI-019"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5387AXI-083","CY8C53","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E153069","None","CY8C5567AXI-019"});
            if (device != null) { devices.Add(device); }
            // CY8C5387AXI-099 and -108 both name CY8C5367AXI-108. Only -108 also shares that row's
            // silicon ID; -099 has an ID of its own.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5387AXI-099","CY8C53","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E163069","None","CY8C5367AXI-108"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5387AXI-108","CY8C53","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E16C069","None","CY8C5367AXI-108"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5387LTI-003","CY8C53","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E103069","None","CY8C5367LTI-003"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5387LTI-075","CY8C53","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","24","4","38","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E14B069","None","CY8C5367LTI-003"});
            if (device != null) { devices.Add(device); }
            // The last CY8C53 size, 262144, has the same layout as the sizes above it: four
            // 100-TQFP rows and two 68-QFN rows, all with "80" at index 4.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5388AXI-008","CY8C53","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E108069","None","CY8C5368AXI-106"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5388AXI-035","CY8C53","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E123069","None","CY8C5568AXI-060"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5388AXI-088","CY8C53","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","1","24","4","62","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E158069","None","CY8C5568AXI-060"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5388AXI-106","CY8C53","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E16A069","None","CY8C5368AXI-106"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5388LTI-026","CY8C53","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E11A069","None","CY8C5368LTI-026"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5388LTI-032","CY8C53","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","0","2","1;3","2","2;3","0","4","NA","2","1;3","No","0","24","4","38","8","0","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E120069","None","CY8C5368LTI-026"});
            // CY8C53 ends here with 32 rows, eight with "67" and 24 with "80" at index 4.
            if (device != null) { devices.Add(device); }

            // The CY8C54 group starts here. Its peripheral columns hold more "NA" entries than
            // CY8C53. Index 13 is "2" here instead of "1", and index 14 is "NA".
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5466AXI-064","CY8C54","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E140069","None","None"});
            // The CY8C54 "67" rows start at 65536. This group has no 32768 "67" row, although the
            // "80" rows below include 32768 parts.
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5466LTI-063","CY8C54","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E13F069","None","None"});
            if (device != null) { devices.Add(device); }
            // The CY8C54 "67" rows repeat the CY8C53 layout of one 100-TQFP and one 68-QFN row per
            // size, with 60 and 36 at index 29.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5467AXI-011","CY8C54","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E10B069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5467LTI-007","CY8C54","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E107069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5468AXI-018","CY8C54","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E112069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5468LTI-037","CY8C54","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E125069","None","None"});
            if (device != null) { devices.Add(device); }
            // Each CY8C54 memory size has two 100-TQFP "80" rows and one 68-QFN "80" row. Index 25
            // is "FS" in every CY8C54 row, so index 31 is "2" throughout the group.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5485AXI-044","CY8C54","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","20","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E12C069","None","CY8C5466AXI-064"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5485AXI-062","CY8C54","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","20","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13E069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            // With no 32768 "67" part in CY8C54, this 32768 row names CY8C5466LTI-063, the 65536
            // 68-QFN part of its own family.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5485LTI-021","CY8C54","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","20","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E115069","None","CY8C5466LTI-063"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5486AXI-039","CY8C54","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E127069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5486AXI-064","CY8C54","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E140069","None","CY8C5466AXI-064"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5486LTI-063","CY8C54","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E13F069","None","CY8C5466LTI-063"});
            if (device != null) { devices.Add(device); }
            // The two 100-TQFP "80" rows of each CY8C54 size split on index 26. The row with "0"
            // names a CY8C54 "67" part, and the row with "1" names a CY8C55 "67" part.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5487AXI-011","CY8C54","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E10B069","None","CY8C5467AXI-011"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5487AXI-100","CY8C54","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E164069","None","CY8C5567AXI-019"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5487LTI-007","CY8C54","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E107069","None","CY8C5467LTI-007"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5488AXI-018","CY8C54","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E112069","None","CY8C5468AXI-018"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5488AXI-097","CY8C54","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E161069","None","CY8C5568AXI-060"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5488LTI-037","CY8C54","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","2","NA","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E125069","None","CY8C5468LTI-037"});
            // CY8C54 ends here with 18 rows, six with "67" and twelve with "80" at index 4.
            if (device != null) { devices.Add(device); }
            
            // The CY8C55 group starts here. Index 15 is "1" in this group, where it is "0" in the
            // groups above.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5585AXI-004","CY8C55","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","20","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E104069","None","CY8C5566AXI-061"});
            // Every CY8C55 row with an alternative names a CY8C55 part, so here index 26 does not
            // line up with a change of family. -004 has "0" and -049 has "1", yet both name
            // CY8C5566AXI-061.
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5585AXI-049","CY8C55","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","20","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E131069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            // As in CY8C54, CY8C55 has no 32768 "67" part. This 32768 68-QFN row therefore names
            // the 65536 one, CY8C5566LTI-017.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5585LTI-111","CY8C55","Active","PRODUCTION","80","32768","8192","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","20","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E16F069","None","CY8C5566LTI-017"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5586AXI-058","CY8C55","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13A069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            // This row shares its silicon ID with its own alternative, CY8C5566AXI-061, which is
            // listed further down. Both entries stay in the returned list.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5586AXI-061","CY8C55","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13D069","None","CY8C5566AXI-061"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5586LTI-017","CY8C55","Active","PRODUCTION","80","65536","16384","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E111069","None","CY8C5566LTI-017"});
            if (device != null) { devices.Add(device); }
            // Both 131072 CY8C55 100-TQFP rows name CY8C5567AXI-019. They differ from each other
            // only in the part number, the silicon ID and index 26.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5587AXI-019","CY8C55","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E113069","None","CY8C5567AXI-019"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5587AXI-102","CY8C55","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E166069","None","CY8C5567AXI-019"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5587LTI-079","CY8C55","Active","PRODUCTION","80","131072","32768","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E14F069","None","CY8C5567LTI-079"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5588AXI-020","CY8C55","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E114069","None","CY8C5568AXI-060"});
            if (device != null) { devices.Add(device); }
            // CY8C5588 has more 100-TQFP rows than the other CY8C55 sizes: -020, -022 and -060
            // here, plus the ES1 row further down. Each of the other sizes has two.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5588AXI-022","CY8C55","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E116069","None","CY8C5568AXI-060"});
            if (device != null) { devices.Add(device); }
            // Unlike the other CY8C55 rows near it, this row and the 114 rows use "2" and "NA" at
            // indexes 13 and 14. Some alternatives point to parts listed further down, so a part
            // can be named before its own row appears.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5588AXI-060","CY8C55","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","2","NA","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13C069","None","CY8C5568AXI-060"}); 
            // CY8C5588AXI-060 names CY8C5568AXI-060, which also has "2" and "NA" at indexes 13 and
            // 14. -020 and -022 name the same part while carrying "1" and "1" there, so these
            // columns need not match an alternative.
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5588LTI-114","CY8C55","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","2","NA","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E172069","None","CY8C5568LTI-114"});
            // In CY8C55, "1" at index 26 appears on "80" rows and also on CY8C5568AXI-060 and
            // CY8C5568LTI-114, which have "None" at index 41. In this group the column does not
            // follow the alternative.
            if (device != null) { devices.Add(device); }
            // These 67-valued rows are the targets named at index 41 by many rows above. They all
            // carry "None" as their own alternative.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5566AXI-061","CY8C55","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13D069","None","None"});
            // CY8C5566AXI-061 is the alternative named most often in this list. Twelve rows from
            // all four families name it.
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5566LTI-017","CY8C55","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E111069","None","None"});
            if (device != null) { devices.Add(device); }
            // CY8C5567AXI-019 has the same silicon ID as CY8C5587AXI-019 above, and seven rows
            // across CY8C52 to CY8C55 name it at index 41.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5567AXI-019","CY8C55","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E113069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5567LTI-079","CY8C55","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E14F069","None","None"});
            if (device != null) { devices.Add(device); }
            // Apart from the 68-QFN row after it, this is the only "67" row with "1" at index 26.
            // Eight rows name it as their alternative.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5568AXI-060","CY8C55","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Y","2","NA","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","60","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13C069","None","None"});
            if (device != null) { devices.Add(device); }
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5568LTI-114","CY8C55","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Y","2","NA","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","36","8","2","0.5","2.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E172069","None","None"});
            // Every row up to here has "PRODUCTION" at index 3. The calls after this add the two
            // ES1 rows and one more PRODUCTION row.
            if (device != null) { devices.Add(device); }
            
            // The ES1 rows have "ES1" at index 3 instead of "PRODUCTION". The part numbers are
            // those of CY8C5588AXI-060 and CY8C5588LTI-114 with "ES1" added. Each shares its
            // silicon ID with the production row of the same base name, and both produced entries
            // stay in the list.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5588AXI-060ES1","CY8C55","Active","ES1","80","262144","65536","2048","No","24","1","x16","Y","2","NA","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x0E13C069","None","None"});
            // CY8C5588AXI-060ES1 has "No" at index 8 but 1.7 at index 33 and 62 at index 29, which
            // are the values the "Yes" rows carry elsewhere. It has "None" at index 41, while its
            // PRODUCTION twin names CY8C5568AXI-060.
            if (device != null) { devices.Add(device); }
            // This row sits between the two ES1 rows and is a PRODUCTION part. The grouping by
            // stage is therefore not strict. Nothing here depends on it, but the position in the
            // returned list follows this order.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5588LTI-052","CY8C55","Active","PRODUCTION","80","262144","65536","2048","Yes","24","1","x16","Y","1","1","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E134069","None","CY8C5568LTI-114"});
            // CY8C5588LTI-052 has "1" and "1" at indexes 13 and 14 and "0" at index 26. Its
            // alternative, CY8C5568LTI-114, has "2", "NA" and "1" there, which again shows that an
            // alternative need not match the row in these columns.
            if (device != null) { devices.Add(device); }
            // Like the other ES1 row, this one pairs "No" at index 8 with 1.7 at index 33 and with
            // 38 at index 29. Its silicon ID is also held by CY8C5588LTI-114 and CY8C5568LTI-114,
            // so three rows share one ID.
            device = CreatePrivoNo5PantherDevice(parent, PrivoNo5PantherDisplay, deviceFamilies, new[] {"CY8C5588LTI-114ES1","CY8C55","Active","ES1","80","262144","65536","2048","No","24","1","x16","Y","2","NA","1","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","38","8","2","0.5","1.7","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x0E172069","None","None"});
            // If this last call returns null, the list just ends one entry short. No entry is
            // added after it.
            if (device != null) { devices.Add(device); }

            // The list can be empty if every call returned null. Callers get it together with the
            // family table, which is filled in during the same pass.
            return devices;
        }
    }
}
