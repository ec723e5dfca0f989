/*
 * Builds catalog elements from 46 hard-coded rows of text, one call to CreatePrivoNo5LPDevice per
 * row. A single display collection is built first and passed to every one of those calls, together
 * with the parent die and one dictionary created here. Anything that helper records in the
 * dictionary therefore piles up across all rows and reaches the caller through the out parameter.
 * A row's result is appended only when it is non-null, and nothing here compares rows with one
 * another, so the output order and any repeats are exactly as written below.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public partial class CyDcDeviceData
    {


        /// <summary>
        /// Builds one catalog element per fixed row below and collects the sub-families seen along
        /// the way. The rows are parsed by CreatePrivoNo5LPDevice, so its reading of each position is
        /// the only schema these literals have. The returned list keeps row order and can be
        /// shorter than the row count, or even empty, because rows that yield null are dropped.
        /// </summary>
        internal static List<CyDcElement> LoadPrivoNo5LPDevices(CyDcBaseDie parent, out NorleNo.Common.Base.CyDictionary<string, int> deviceFamilies)
        {
            // CreatePrivoNo5LPDisplay is called once, before any row, and the same variable is
            // handed to every row. Editing a row therefore never changes what the other rows
            // receive, and adding a row needs no second call.
            NorleNo.Common.Base.CyLinkedList<CyDevCatRscs> l = CreatePrivoNo5LPDisplay();

            // An out parameter must be assigned before it can be passed as an argument, so this
            // line has to stay ahead of the first row. It also means the caller always gets a
            // dictionary, even when every row yields null.
            deviceFamilies = new CyDictionary<string, int>();

            // Starts empty and only grows through the null-checked adds below. If no row produces
            // an element, the caller gets an empty list rather than null.
            List<CyDcElement> list = new List<CyDcElement>();

            // Every row is a plain string array, including the entries that look like numbers, hex
            // values or semicolon-separated lists. Any conversion or splitting is left to
            // CreatePrivoNo5LPDevice, so a mistyped value in a row is not caught here. This first
            // row holds 43 entries. The 2nd entry is shared by the twelve rows from here down to
            // the one above the 13th call, and the 3rd, 4th, 42nd and 43rd entries are the same
            // text in every row of this method.
            CyDcDevice d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5265AXI-LP056","CY8C52LP","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","0","0;1;2;3","0","0;1;2;3","FS","0","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E138069","PRIVONO_5LP_SUPPORT","None"});
// The variable d is reused for every row, so the null check has to follow each call directly.
// Otherwise a null result would be added, or an earlier row's element would be added twice.
if (d != null)
	list.Add(d);
// The entries from the 18th to the 26th come in pairs of a single value followed by a list. In
// this row, the 23rd entry 2 is followed by 1;3, while the rows that have 0 there carry 0;1;2;3.
// Every row keeps the same pairing, so a changed value should come with the matching list.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5265AXI-LP082","CY8C52LP","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E152069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// The 31st and 40th entries move together in every row here: 62 always goes with the first package
// text, as in the two rows above, and 38 with the other one, as here. A new row that pairs them
// differently would not match any existing row.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5265LTI-LP050","CY8C52LP","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","0","0;1;2;3","0","0;1;2;3","FS","0","20","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E132069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5265LTI-LP058","CY8C52LP","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","20","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E13A069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// The 6th and 7th entries grow in steps across the rows, and the 7th is always a quarter of the
// 6th. For example, 65536 / 4 = 16384 here, and 262144 / 4 = 65536 in the last rows. The 29th
// entry is 20 wherever the 6th is 65536 or less, and 24 wherever it is 131072 or more.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5266AXI-LP033","CY8C52LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E121069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// Compared with the row above, only the 1st and 41st entries change, plus the 27th (FS becomes No)
// and the 33rd (2 becomes 0). In every row of this method, a 27th entry of No comes with a 33rd
// entry of 0, and FS comes with 2.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5266AXI-LP132","CY8C52LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","No","0","20","4","62","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E184069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5266LTI-LP029","CY8C52LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","20","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E11D069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5266LTI-LP150","CY8C52LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","No","0","20","4","38","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E196069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5267AXI-LP051","CY8C52LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E133069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5267LTI-LP089","CY8C52LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E159069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// The 6th entry reaches 262144 here, the largest value in the method. These last two rows of the
// first group differ only in the entries already seen to move together with the package text.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5268AXI-LP047","CY8C52LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E12F069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5268LTI-LP030","CY8C52LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","1","1","0","0","1","1;2;3","0","0;1;2;3","0","2","1;3","0","0;1;2;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E11E069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// The 2nd entry changes here and stays the same for ten rows. In this group the 18th-to-26th pairs
// read 2 with 2;3, 2 with 1;3, 4 with NA, and 2 with 1;3. NA takes the place of a list wherever
// the value before it is 4.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5465AXI-LP043","CY8C54LP","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E12B069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5465LTI-LP104","CY8C54LP","Active","PRODUCTION","67","32768","8192","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","20","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E168069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5466AXI-LP002","CY8C54LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E102069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// One of the rows in this group where the 27th entry is No and the 33rd is 0. The next row repeats
// that pairing with the other package text, which shows that this pairing does not depend on the
// package.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5466AXI-LP107","CY8C54LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","No","0","20","4","62","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E16B069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5466LTI-LP072","CY8C54LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","No","0","20","4","38","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E148069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5466LTI-LP085","CY8C54LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","20","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E155069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5467AXI-LP108","CY8C54LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E16C069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5467LTI-LP003","CY8C54LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E103069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5468AXI-LP106","CY8C54LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E16A069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5468LTI-LP026","CY8C54LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","1","1","0","0","2","2;3","2","1;3","0","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E11A069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// The third group starts here with nine rows. The 17th entry becomes 1 in the first three rows,
// and the 22nd entry is 1 in every row of the group. Most of the paired values are 4 with NA, and
// only the 68-pin rows use 2 with 1;3 in the last pair.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5666AXI-LP001","CY8C56LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","1","4","NA","4","NA","1","4","NA","4","NA","No","0","20","4","62","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E101069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5666AXI-LP004","CY8C56LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","1","4","NA","4","NA","1","4","NA","4","NA","FS","0","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E104069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5666LTI-LP005","CY8C56LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","0","1","4","NA","4","NA","1","4","NA","2","1;3","FS","0","20","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E105069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// From here to the end of this group, the 14th and 15th entries become 2 and NA instead of 1 and
// 1. So NA also appears outside the 18th-to-26th pairs, and any parsing of these positions has to
// accept it.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5667AXI-LP006","CY8C56LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","2","NA","0","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E106069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5667LTI-LP008","CY8C56LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","2","NA","0","0","4","NA","4","NA","1","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E108069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// Identical to the row above except for the 1st and 41st entries and the 28th entry, which is 1
// here instead of 0. The 28th entry is 1 in only seven rows of the method, including the last two.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5667LTI-LP009","CY8C56LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","2","NA","0","0","4","NA","4","NA","1","4","NA","2","1;3","FS","1","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E109069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5668AXI-LP010","CY8C56LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","0","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E10A069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5668AXI-LP013","CY8C56LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","0","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E10D069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5668LTI-LP014","CY8C56LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","0","0","4","NA","4","NA","1","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E10E069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// The last group starts here and runs to the end, fifteen rows in all. The 16th entry is 1 in
// every one of its rows, while the 17th entry is back to 0.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5866AXI-LP020","CY8C58LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","1","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E114069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5866AXI-LP021","CY8C58LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","1","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","20","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E115069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5866LTI-LP022","CY8C58LP","Active","PRODUCTION","67","65536","16384","2048","No","24","1","x16","Yes","1","1","1","0","4","NA","4","NA","1","4","NA","2","1;3","FS","0","20","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E116069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5867AXI-LP023","CY8C58LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","1","0","4","NA","4","NA","1","4","NA","4","NA","No","0","24","4","62","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E117069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5867AXI-LP024","CY8C58LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","1","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E118069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5867LTI-LP025","CY8C58LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","1","0","4","NA","4","NA","1","4","NA","2","1;3","No","0","24","4","38","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E119069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5867LTI-LP028","CY8C58LP","Active","PRODUCTION","67","131072","32768","2048","No","24","1","x16","Yes","1","1","1","0","4","NA","4","NA","1","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E11C069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// The 14th and 15th entries switch to 2 and NA in this group once the 6th entry reaches 262144.
// The third group made the same switch earlier, at 131072.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5868AXI-LP031","CY8C58LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","4","NA","No","0","24","4","62","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E11F069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5868AXI-LP032","CY8C58LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","4","NA","FS","0","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E120069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5868AXI-LP035","CY8C58LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E123069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5868LTI-LP036","CY8C58LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","2","1;3","No","0","24","4","38","8","0","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E124069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5868LTI-LP038","CY8C58LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","2","1;3","FS","0","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E126069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5868LTI-LP039","CY8C58LP","Active","PRODUCTION","67","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","2","1;3","FS","1","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E127069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
// Only this row and the last one have 80 as the 5th entry. Every other row has 67. No two rows in
// the method share a 41st entry.
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5888AXI-LP061","CY8C58LP","Active","PRODUCTION","80","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","4","NA","FS","1","24","4","62","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","100-TQFP","0x2E13D069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);
d = CreatePrivoNo5LPDevice(parent, l, deviceFamilies, new string[]{"CY8C5888LTI-LP115","CY8C58LP","Active","PRODUCTION","80","262144","65536","2048","No","24","1","x16","Yes","2","NA","1","0","4","NA","4","NA","1","4","NA","2","1;3","FS","1","24","4","38","8","2","0.5","1.71","5.5","No (Industrial Grade Only)","-40","85","68-QFN","0x2E173069","PRIVONO_5LP_SUPPORT","None"});
if (d != null)
	list.Add(d);

            // The list holds at most 46 elements, one per row that yielded a non-null element, in
            // row order. The dictionary set above is already assigned, so returning here needs no
            // further step.
            return list;
        }
    }
}
