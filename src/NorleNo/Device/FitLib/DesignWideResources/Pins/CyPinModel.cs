/*
 * Keeps the pin assignment of each logical pin segment in a device design by merging user choices
 * saved in a nested resource dictionary with placements read from a fitter results file. The
 * nested helper classes read and write that dictionary; the model writes the v2 layout, and
 * PerformDataFixup converts data found under the Pin2 key into it. FitterDataChanged and
 * ReloadDWRInfo pass every segment through GetLogicalPinAssignment, which chooses stored or fitter
 * data by lock state and timestamps. Assign, lock and unassign calls edit segments, write them
 * back through the cached helper and push its dictionary to the resource manager. OnModelChanged
 * rebuilds the segments, and each phase change reruns the DRCs and publishes errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.JalneMex;
using NorleNo.Device.FitLib;
using NorleNo.Device.FitLib.Models;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    public abstract class CyPinModel : CyResourceModel, ICyPinModel, IGarreTecPinQuery
    {
        #region Helpers

        #region CyDWRPinDataHelper_v1

        /// <summary>
        /// Reads the v1 layout. Data maps an instance GUID path to a dictionary from index to pin
        /// number for locked pins, and two reserved keys hold the unassigned and unlocked entries
        /// for each GUID and index. Locked values are package pin numbers as strings and unassigned
        /// values are file-time strings. Unlocked values are dictionaries from a file-time string
        /// to a pin-number string. The class also holds the write and remove logic that the v2
        /// subclass builds on.
        /// </summary>
        public class CyDWRPinDataHelper_v1
        {
            #region Protected Members

            /// <summary>
            /// Package used to turn stored pin numbers into port and port-pin values; the v2 read
            /// overrides do not consult it.
            /// </summary>
            private CyPinPackage m_pinPkg;

            #endregion

            #region Data

            /// <summary>
            /// The store this helper reads and writes; after edits the model hands it to
            /// SetDataInDWRMgr.
            /// </summary>
            public CyDictionary<string, CyResourceEntry> Data { get; private set; }

            protected CyDictionary<string, CyResourceEntry> GetOrCreateUnlockedData()
            {
                return GetOrCreateKey(UnlockedPinsKey);
            }

            protected CyDictionary<string, CyResourceEntry> GetOrCreateUnassignedData()
            {
                return GetOrCreateKey(UnassignedPinsKey);
            }

            /// <summary>
            /// Adds an empty nested dictionary under key when it is absent, so later writes through
            /// the result land inside Data. An existing entry under key is assumed to hold a
            /// dictionary already.
            /// </summary>
            protected CyDictionary<string, CyResourceEntry> GetOrCreateKey(string key)
            {
                if (Data.ContainsKey(key) == false)
                {
                    Data[key] = new CyResourceEntry(new CyDictionary<string, CyResourceEntry>());
                }

                return Data[key].GetValueAs<CyDictionary<string, CyResourceEntry>>();
            }

            #endregion

            #region Constructor(s)

            public CyDWRPinDataHelper_v1(CyPinPackage pinPkg, CyDictionary<string, CyResourceEntry> data)
            {
                Data = data;
                m_pinPkg = pinPkg;
            }

            #endregion

            #region Write

            /// <summary>
            /// Stores value at data[guid][pinNumberAsString] and creates the GUID-level dictionary
            /// on first use; an existing value for that index is overwritten.
            /// </summary>
            protected void _set(CyDictionary<string, CyResourceEntry> data, string guid, string pinNumberAsString, CyResourceEntry value)
            {
                if (data.ContainsKey(guid) == false)
                {
                    data[guid] = new CyResourceEntry(new CyDictionary<string, CyResourceEntry>());
                }

                data[guid].GetValueAs<CyDictionary<string, CyResourceEntry>>()[pinNumberAsString] = value;
            }

            /// <summary>
            /// Removes the stored state of each index in the segment, one index at a time, from
            /// every area.
            /// </summary>
            protected void RemoveStoredData(CyContiguousLogicalSegment segment)
            {
                foreach (int index in segment.Indexes)
                {
                    RemoveStoredData(segment.ID.InstGuidPath, index.ToString());
                }
            }

            /// <summary>
            /// Clears the index from the locked area at the top of Data and from both reserved
            /// areas, so a later write leaves only one record for the logical pin.
            /// </summary>
            protected void RemoveStoredData(string guid, string pinNumber)
            {
                _remove(Data, guid, pinNumber);

                // check for old-style unlocked/unassigned 
                if (Data.ContainsKey(UnassignedPinsKey))
                {
                    CyDictionary<string, CyResourceEntry> obj = Data[UnassignedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                    _remove(obj, guid, pinNumber);
                }

                if (Data.ContainsKey(UnlockedPinsKey))
                {
                    CyDictionary<string, CyResourceEntry> obj = Data[UnlockedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                    _remove(obj, guid, pinNumber);
                }
            }

            /// <summary>
            /// Drops the index under guid and, once that GUID has no indexes left, drops the GUID
            /// key too, so empty GUID entries do not show up later in ContainedLogicalPins. Nothing
            /// happens when guid is absent.
            /// </summary>
            private void _remove(CyDictionary<string, CyResourceEntry> data, string guid, string pinNumber)
            {
                if (data.ContainsKey(guid))
                {
                    CyDictionary<string, CyResourceEntry> value = data[guid].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                    value.Remove(pinNumber);
                    if (value.Count == 0)
                    {
                        data.Remove(guid);
                    }
                }
            }

            #endregion

            #region Read

            /// <summary>
            /// Returns one entry per segment index, in the order of segment.Indexes, with null for
            /// indexes that have nothing stored. For a segment of width 3 with only index 1 stored,
            /// the list is [null, data, null]. When nothing is stored at all, the method returns
            /// null rather than a list of nulls.
            /// </summary>
            public List<CyDWRPinAssignmentData> GetStoredData(CyContiguousLogicalSegment segment)
            {
                List<CyDWRPinAssignmentData> ret = new List<CyDWRPinAssignmentData>();

                foreach (int index in segment.Indexes)
                {
                    ret.Add(GetStoredData(segment.ID.InstGuidPath, index.ToString()));
                }

                // if the ret is all nulls, then return null to denote there was no info for it
                bool isAllNull = true;
                foreach (CyDWRPinAssignmentData obj in ret)
                {
                    if (obj != null)
                    {
                        isAllNull = false;
                        break;
                    }
                }

                return isAllNull ? null : ret;
            }

            /// <summary>
            /// Looks for a record in priority order: locked, then unassigned, then unlocked. A
            /// locked record stores no time, so it is stamped with the current UTC time and
            /// compares as newer than any fitter file written before the read. Returns null when no
            /// area holds a readable record.
            /// </summary>
            public CyDWRPinAssignmentData GetStoredData(string signalGUID, string index)
            {
                // check for locked first
                int port;
                int portPin;
                if (ContainsLockedDataFor(signalGUID, index, out port, out portPin))
                {
                    return new CyDWRPinAssignmentData(CyDWRPinAssignmentType.Locked, port, portPin, DateTime.UtcNow, false);
                }

                DateTime date;

                // then try unassigned
                if (ContainsUnassignedDataFor(signalGUID, index, out date))
                {
                    // Unassigned records name no pad, so port and port pin are -1.
                    return new CyDWRPinAssignmentData(CyDWRPinAssignmentType.Unassigned, -1, -1, date, false);
                }

                // lastly look for old-style unlock placements
                if (ContainsUnlockedDataFor(signalGUID, index, out port, out portPin, out date))
                {
                    return new CyDWRPinAssignmentData(CyDWRPinAssignmentType.Unlocked, port, portPin, date, false);
                }

                return null;
            }

            /// <summary>
            /// Overload keyed by the pin's segment GUID path and its index as a string.
            /// </summary>
            protected bool ContainsLockedDataFor(CyLogicalPin logicalPin, out int port, out int portPin)
            {
                return ContainsLockedDataFor(logicalPin.Segment.ID.InstGuidPath, logicalPin.Index.ToString(), out port, out portPin);
            }

            /// <summary>
            /// v1 locked read: Data[signalGUID][index] must be a string holding a package pin
            /// number, and the port and port pin come from that pin's first pad. A missing key, a
            /// wrong entry type, an unparsable number, an unknown pin or a pin with no pads all
            /// yield false with both outputs at -1.
            /// </summary>
            protected virtual bool ContainsLockedDataFor(string signalGUID, string index, out int port, out int portPin)
            {
                port = -1;
                portPin = -1;

                if (Data.ContainsKey(signalGUID) == false)
                {
                    return false;
                }

                if (Data[signalGUID].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> ndx2Device = Data[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (ndx2Device.ContainsKey(index) == false)
                {
                    return false;
                }

                if (ndx2Device[index].IsType<string>() == false)
                {
                    return false;
                }

                string pinNumberStr = ndx2Device[index].GetValueAs<string>();

                int ndx;
                bool success = int.TryParse(pinNumberStr, out ndx);
                if (success)
                {
                    // The pin number is resolved through the package only, not through pins added
                    // from the fitter.
                    CyPin pin = m_pinPkg.GetPin(ndx);
                    if (pin != null && pin.Pads.Count > 0)
                    {
                        port = pin.Pads[0].Port;
                        portPin = pin.Pads[0].PortPin;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Reads Data[UnassignedPinsKey][signalGUID][index] as a Windows file-time string and
            /// converts it to UTC. A missing level, a wrong type or an unparsable number returns
            /// false and leaves the time at DateTime.MinValue.
            /// </summary>
            private bool ContainsUnassignedDataFor(string signalGUID, string index, out DateTime fileWriteTimeUTC)
            {
                fileWriteTimeUTC = DateTime.MinValue;

                if (Data.ContainsKey(UnassignedPinsKey) == false)
                {
                    return false;
                }

                if (Data[UnassignedPinsKey].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> unassignedPins = Data[UnassignedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (unassignedPins.ContainsKey(signalGUID) == false)
                {
                    return false;
                }

                if (unassignedPins[signalGUID].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> ndx2FileTime = unassignedPins[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (ndx2FileTime.ContainsKey(index) == false)
                {
                    return false;
                }

                if (ndx2FileTime[index].IsType<string>() == false)
                {
                    return false;
                }

                string fileTimeStr = ndx2FileTime[index].GetValueAs<string>();

                // now try to convert it into a DateTime
                long fileTime;
                bool success = long.TryParse(fileTimeStr, out fileTime);

                if (success == false)
                {
                    return false;
                }

                // FromFileTimeUtc is the inverse of the ToFileTimeUtc that the v2 writer uses for
                // these strings.
                fileWriteTimeUTC = DateTime.FromFileTimeUtc(fileTime);
                return true;
            }

            protected bool ContainsUnlockedDataFor(CyLogicalPin logicalPin, out int port, out int portPin, out DateTime fileTimeUTC)
            {
                return ContainsUnlockedDataFor(logicalPin.Segment.ID.InstGuidPath, logicalPin.Index.ToString(), out port, out portPin, out fileTimeUTC);
            }

            /// <summary>
            /// v1 unlocked read: Data[UnlockedPinsKey][signalGUID][index] is a dictionary from
            /// file-time string to pin-number string. Entries are tried in enumeration order, and
            /// the first whose pin resolves to a pad wins. An entry whose pin does not resolve is
            /// skipped, but a non-string value or an unparsable time ends the search with false.
            /// </summary>
            protected virtual bool ContainsUnlockedDataFor(string signalGUID, string index, out int port, out int portPin, out DateTime fileTimeUTC)
            {
                port = -1;
                portPin = -1;
                fileTimeUTC = DateTime.MinValue;

                if (Data.ContainsKey(UnlockedPinsKey) == false)
                {
                    return false;
                }

                if (Data[UnlockedPinsKey].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> signalGuidsToIndex = Data[UnlockedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (signalGuidsToIndex.ContainsKey(signalGUID) == false)
                {
                    return false;
                }

                if (signalGuidsToIndex[signalGUID].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> ndx2KeyToDevice = signalGuidsToIndex[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (ndx2KeyToDevice.ContainsKey(index) == false)
                {
                    return false;
                }

                if (ndx2KeyToDevice[index].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> KeyToDevice = ndx2KeyToDevice[index].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                foreach (KeyValuePair<string, CyResourceEntry> kvp in KeyToDevice)
                {
                    if (kvp.Value.IsType<string>() == false)
                    {
                        return false;
                    }

                    string fileTimeStr = kvp.Key;
                    string pinNumberStr = kvp.Value.GetValueAs<string>();

                    // now try to convert it into a DateTime
                    long fileTime;
                    bool success = long.TryParse(fileTimeStr, out fileTime);
                    if (!success)
                    {
                        return false;
                    }

                    // The time is set before the pin check, so a false return can leave a skipped
                    // entry's time here; callers read the outputs only when the method returns
                    // true.
                    fileTimeUTC = DateTime.FromFileTimeUtc(fileTime);

                    int ndx;
                    success = int.TryParse(pinNumberStr, out ndx);
                    if (success)
                    {
                        CyPin pin = m_pinPkg.GetPin(ndx);
                        if (pin != null && pin.Pads.Count > 0)
                        {
                            port = pin.Pads[0].Port;
                            portPin = pin.Pads[0].PortPin;
                            return true;
                        }
                    }
                }

                return false;
            }
            #endregion

            #region Public API

            /// <summary>
            /// Lists every (GUID path, index) pair present in any of the three areas, produced
            /// lazily as Data is walked. A logical pin recorded in more than one area is yielded
            /// once per area, so callers that need distinct GUIDs remove duplicates themselves.
            /// Every value reached here is assumed to be a dictionary.
            /// </summary>
            public IEnumerable<KeyValuePair<string, string>> ContainedLogicalPins
            {
                get
                {
                    foreach (string key in Data.Keys)
                    {
                        if (key == UnassignedPinsKey)
                        {
                            CyDictionary<string, CyResourceEntry> unassignedData = Data[UnassignedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                            foreach (string signalGUID in unassignedData.Keys)
                            {
                                foreach (string index in unassignedData[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>().Keys)
                                {
                                    yield return new KeyValuePair<string, string>(signalGUID, index);
                                }
                            }
                        }
                        else if (key == UnlockedPinsKey)
                        {
                            CyDictionary<string, CyResourceEntry> unlockedData = Data[UnlockedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                            foreach (string signalGUID in unlockedData.Keys)
                            {
                                foreach (string index in unlockedData[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>().Keys)
                                {
                                    yield return new KeyValuePair<string, string>(signalGUID, index);
                                }
                            }
                        }
                        else
                        {
                            // Any other top-level key is an instance GUID path holding locked
                            // entries.
                            string signalGUID = key;
                            foreach (string index in Data[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>().Keys)
                            {
                                yield return new KeyValuePair<string, string>(signalGUID, index);
                            }
                        }
                    }
                }
            }

            #endregion
        }

        #endregion

        #region CyDWRPinDataHelper_v2

        /// <summary>
        /// The layout the model writes. A locked entry sits at Data[guid][index] as a dictionary
        /// holding "Port Format" = "port,portPin". An unlocked entry sits at
        /// Data[UnlockedPinsKey][guid][index] as a dictionary from a file-time string to such a
        /// port dictionary. Unassigned entries keep the v1 form. Because port and port pin are
        /// stored directly, the v2 reads need no package lookup.
        /// </summary>
        public class CyDWRPinDataHelper_v2 : CyDWRPinDataHelper_v1
        {
            /// <summary>
            /// Key inside each assignment dictionary; its value is "port,portPin", for example
            /// "2,5" for port 2, pin 5.
            /// </summary>
            private const string PortFmtKey = "Port Format";

            #region Constructor(s)

            /// <summary>
            /// Takes the data first and the package second, the reverse of the base constructor's
            /// order.
            /// </summary>
            public CyDWRPinDataHelper_v2(CyDictionary<string, CyResourceEntry> data, CyPinPackage package) :
                base(package, data)
            {
            }

            #endregion

            #region Utility

            /// <summary>
            /// Builds a v2 store in a fresh dictionary from a helper reading v1 data, without
            /// writing to the source. Each pair from ContainedLogicalPins is read with the v1
            /// priority rules. Locked and unlocked records are rewritten with the pad's own port
            /// and port pin and keep the time they were read with. Records whose port pair matches
            /// no pad in pkg are dropped. A pair listed more than once only rewrites the same
            /// record.
            /// </summary>
            public static CyDWRPinDataHelper_v2 CreateDataFrom(CyDWRPinDataHelper_v1 helper, CyPinPackage pkg)
            {
                CyDWRPinDataHelper_v2 ret = new CyDWRPinDataHelper_v2(new CyDictionary<string, CyResourceEntry>(), pkg);

                foreach (KeyValuePair<string, string> kvp in helper.ContainedLogicalPins)
                {
                    string guid = kvp.Key;
                    string index = kvp.Value;

                    CyDWRPinAssignmentData data = helper.GetStoredData(guid, index);
                    if (data == null)
                    {
                        continue;
                    }

                    switch (data.Type)
                    {
                        case CyDWRPinAssignmentType.Locked:
                        case CyDWRPinAssignmentType.Unlocked:
                            CyPad pad = pkg.GetPad(data.DevicePortNumber, data.DevicePortPinNumber);
                            if (pad == null)
                            {
                                continue;
                            }                            
                            ret._setStoredData(guid, index, data.Type, pad.Port, pad.PortPin, data.FileWriteTimeUTC);
                            break;

                        case CyDWRPinAssignmentType.Unassigned:
                            ret._setStoredData(guid, index, data.Type, -1, -1, data.FileWriteTimeUTC);
                            break;
                    }
                }

                return ret;
            }

            /// <summary>
            /// Wraps "port,portOffset" under PortFmtKey; port 3, offset 0 gives { "Port Format":
            /// "3,0" }.
            /// </summary>
            private CyResourceEntry CreateAssignmentEntry(int portNumber, int portOffset)
            {
                return new CyResourceEntry(
                    new CyDictionary<string, CyResourceEntry>
                    {
                        { PortFmtKey, new CyResourceEntry(string.Format("{0},{1}", portNumber, portOffset)) }
                    }
                );
            }

            #endregion

            #region API

            /// <summary>
            /// Clears every stored form for the index, then records an unlocked assignment stamped
            /// with the current UTC time.
            /// </summary>
            public void Unlock(string signalGuid, int index, int port, int portIndex)
            {
                RemoveStoredData(signalGuid, index.ToString());
                _setStoredData(signalGuid, index.ToString(), CyDWRPinAssignmentType.Unlocked, port, portIndex);
            }

            /// <summary>
            /// Clears every stored form for the index, then records a locked assignment, which
            /// stores no time.
            /// </summary>
            public void Lock(string signalGuid, int index, int port, int portIndex)
            {
                RemoveStoredData(signalGuid, index.ToString());
                _setStoredData(signalGuid, index.ToString(), CyDWRPinAssignmentType.Locked, port, portIndex);
            }

            /// <summary>
            /// Rewrites the whole segment. All its indexes are removed first, then every index gets
            /// a record of the one type chosen for the segment: no assignment gives Unassigned, a
            /// locked assignment gives Locked, and anything else gives Unlocked. An index without a
            /// pad is written with port -1 and port pin -1.
            /// </summary>
            public void SetStoredData(CyContiguousLogicalSegment segment)
            {
                // remove all data for this segment
                RemoveStoredData(segment);

                int port = -1;
                int portIndex = -1;
                CyDWRPinAssignmentType type = (segment.Assignment == null ? CyDWRPinAssignmentType.Unassigned 
                                                                          : (segment.AssignmentIsLocked == true ? CyDWRPinAssignmentType.Locked 
                                                                                                                : CyDWRPinAssignmentType.Unlocked));
                foreach (int index in segment.Indexes)
                {
                    CyPad pad = segment.GetAssignment(index);

                    port = (pad == null ? -1 : pad.Port);
                    portIndex = (pad == null ? -1 : pad.PortPin);

                    _setStoredData(segment.ID.InstGuidPath, index.ToString(), type, port, portIndex);
                }
            }

            /// <summary>
            /// Stamps the record with the current UTC time.
            /// </summary>
            private void _setStoredData(string logicalPinGUID, string logicalPinNumber, CyDWRPinAssignmentType type, int portNumber, int portOffset)
            {
                _setStoredData(logicalPinGUID, logicalPinNumber, type, portNumber, portOffset, DateTime.UtcNow);
            }

            /// <summary>
            /// Writes one record in the v2 layout for the given type. fileTimeUtc is stored only
            /// for unlocked and unassigned records, because the locked form has no time field. An
            /// existing record in the same area is replaced, while records in other areas stay,
            /// which is why the public writers remove first.
            /// </summary>
            private void _setStoredData(string logicalPinGUID, string logicalPinNumber, CyDWRPinAssignmentType type, int portNumber, int portOffset, DateTime fileTimeUtc)
            {
                switch (type)
                {
                    case CyDWRPinAssignmentType.Locked:
                        {
                            CyResourceEntry assignmentEntry = CreateAssignmentEntry(portNumber, portOffset);
                            _set(Data, logicalPinGUID, logicalPinNumber, assignmentEntry);
                        }                        
                        break;

                    case CyDWRPinAssignmentType.Unlocked:
                        {
                            CyDictionary<string, CyResourceEntry> unlocked = GetOrCreateUnlockedData();
                            // Each unlocked index gets a fresh single-entry dictionary, so an
                            // earlier timestamp for the same index is replaced and not kept beside
                            // the new one.
                            CyDictionary<string, CyResourceEntry> fileTimeToAssignment = new CyDictionary<string, CyResourceEntry>();
                            
                            CyResourceEntry assignmentEntry = CreateAssignmentEntry(portNumber, portOffset);
                            // Each unlocked entry is keyed by the given UTC file time, so on
                            // read it counts as newer than any fitter output written before that
                            // moment.
                            fileTimeToAssignment.Add(fileTimeUtc.ToFileTimeUtc().ToString(), assignmentEntry);
                            
                            CyResourceEntry unlockedEntry = new CyResourceEntry(fileTimeToAssignment);
                            _set(unlocked, logicalPinGUID, logicalPinNumber, unlockedEntry);
                        }  
                        break;

                    case CyDWRPinAssignmentType.Unassigned:
                        {
                            CyDictionary<string, CyResourceEntry> unassigned = GetOrCreateUnassignedData();
                            // Unassigned stores only the time, as the decimal string of the file
                            // time.
                            CyResourceEntry unassignedEntry = new CyResourceEntry(fileTimeUtc.ToFileTimeUtc().ToString());
                            _set(unassigned, logicalPinGUID, logicalPinNumber, unassignedEntry);
                        } 
                        break;
                }
            }

            #endregion

            #region Reading Protected Helpers

            /// <summary>
            /// v2 locked read: Data[signalGUID][index] must be a dictionary with a "Port Format"
            /// string of exactly two comma-separated integers. "2,5" gives port 2 and port pin 5,
            /// while "2,5,1", "2" or "a,5" give false with both outputs left at -1. No package
            /// lookup happens here, so the pair may name a pad the package lacks.
            /// </summary>
            protected override bool ContainsLockedDataFor(string signalGUID, string index, out int port, out int portPin)
            {
                port = -1;
                portPin = -1;

                if (Data.ContainsKey(signalGUID) == false)
                {
                    return false;
                }

                if (Data[signalGUID].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> ndx2Data = Data[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (ndx2Data.ContainsKey(index) == false)
                {
                    return false;
                }

                if (ndx2Data[index].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> data = ndx2Data[index].GetValueAs<CyDictionary<string, CyResourceEntry>>();

                if (data.ContainsKey(PortFmtKey) == false)
                {
                    return false;
                }

                if (data[PortFmtKey].IsType<string>() == false)
                {
                    return false;
                }

                string portFormat = data[PortFmtKey].GetValueAs<string>();

                string[] parts = portFormat.Split(',');
                if (parts.Length != 2)
                {
                    return false;
                }

                string portStr = parts[0];
                string portPinStr = parts[1];

                int port_;
                int portPin_;
                bool success = int.TryParse(portStr, out port_);
                if (!success)
                {
                    return false;
                }

                success = int.TryParse(portPinStr, out portPin_);

                if (!success)
                {
                    return false;
                }

                port = port_;
                portPin = portPin_;
                return true;
            }

            /// <summary>
            /// v2 unlocked read: the index holds a dictionary from file-time string to port
            /// dictionary. Every path through the loop body returns, so only the first entry the
            /// enumeration yields is examined, and a malformed first entry gives false even if
            /// later entries are well formed. The v2 writer keeps one entry per index.
            /// </summary>
            protected override bool ContainsUnlockedDataFor(string signalGUID, string index, out int port, out int portPin, out DateTime fileTimeUTC)
            {
                port = -1;
                portPin = -1;
                fileTimeUTC = DateTime.MinValue;

                if (Data.ContainsKey(UnlockedPinsKey) == false)
                {
                    return false;
                }

                if (Data[UnlockedPinsKey].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> signalGuidsToIndex = Data[UnlockedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (signalGuidsToIndex.ContainsKey(signalGUID) == false)
                {
                    return false;
                }

                if (signalGuidsToIndex[signalGUID].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> ndx2FileTimeToDevice = signalGuidsToIndex[signalGUID].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                if (ndx2FileTimeToDevice.ContainsKey(index) == false)
                {
                    return false;
                }

                if (ndx2FileTimeToDevice[index].IsType<CyDictionary<string, CyResourceEntry>>() == false)
                {
                    return false;
                }

                CyDictionary<string, CyResourceEntry> fileTimeToDevice = ndx2FileTimeToDevice[index].GetValueAs<CyDictionary<string, CyResourceEntry>>();

                foreach (KeyValuePair<string, CyResourceEntry> kvp in fileTimeToDevice)
                {
                    if (kvp.Value.IsType<CyDictionary<string, CyResourceEntry>>() == false)
                    {
                        return false;
                    }

                    string fileTimeStr = kvp.Key;

                    // now try to convert it into a DateTime
                    long fileTime;
                    bool success = long.TryParse(fileTimeStr, out fileTime);
                    if (!success)
                    {
                        return false;
                    }

                    CyDictionary<string, CyResourceEntry> entry = kvp.Value.GetValueAs<CyDictionary<string, CyResourceEntry>>();
                    if (entry.ContainsKey(PortFmtKey) == false)
                    {
                        return false;
                    }

                    if (entry[PortFmtKey].IsType<string>() == false)
                    {
                        return false;
                    }

                    string portFormat = entry[PortFmtKey].GetValueAs<string>();

                    string[] parts = portFormat.Split(',');
                    if (parts.Length != 2)
                    {
                        return false;
                    }

                    string portStr = parts[0];
                    string portPinStr = parts[1];

                    int port_;
                    int portPin_;

                    success = int.TryParse(portStr, out port_);
                    if (!success)
                    {
                        return false;
                    }

                    success = int.TryParse(portPinStr, out portPin_);
                    if (!success)
                    {
                        return false;
                    }

                    // The outputs are set only after every part has parsed, so a false return
                    // leaves them at -1 and DateTime.MinValue.
                    fileTimeUTC = DateTime.FromFileTimeUtc(fileTime);
                    port = port_;
                    portPin = portPin_;
                    return true;
                }

                return false;
            }

            #endregion

            #region Updating

            /// <summary>
            /// Applies the updater to the locked area at the top of Data and to each reserved area
            /// that holds a dictionary, and reports whether any call changed something. The |= form
            /// still runs all three calls after one of them has reported a change.
            /// </summary>
            internal bool UpdateKey(string oldGuid, string newGuid, CyKeyUpdater updater)
            {
                bool wasUpdate = false;

                wasUpdate |= updater(Data, oldGuid, newGuid);

                if (Data.ContainsKey(UnlockedPinsKey) && Data[UnlockedPinsKey].IsType<CyDictionary<string, CyResourceEntry>>())
                {
                    CyDictionary<string, CyResourceEntry> data = Data[UnlockedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                    wasUpdate |= updater(data, oldGuid, newGuid);
                }

                if (Data.ContainsKey(UnassignedPinsKey) && Data[UnassignedPinsKey].IsType<CyDictionary<string, CyResourceEntry>>())
                {
                    CyDictionary<string, CyResourceEntry> data = Data[UnassignedPinsKey].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                    wasUpdate |= updater(data, oldGuid, newGuid);
                }

                return wasUpdate;
            }

            #endregion
        }

        #endregion

        #region CyDWRPinAssignmentData

        /// <summary>
        /// Immutable record of one logical pin's assignment: its type, the device port and port pin
        /// (-1 for unassigned), the time it was written, and whether it came from fitter output
        /// rather than from stored data.
        /// </summary>
        public class CyDWRPinAssignmentData
        {
            public CyDWRPinAssignmentType Type { get; private set; }
            public int DevicePortNumber { get; private set; }
            public int DevicePortPinNumber { get; private set; }
            public DateTime FileWriteTimeUTC { get; private set; }
            public bool IsFromFitter { get; private set; }

            public CyDWRPinAssignmentData(CyDWRPinAssignmentType type, int devicePortNumber, int devicePortPinNumber, DateTime fileWriteTimeUTC, bool isFromFitter)
            {
                Type = type;
                DevicePortNumber = devicePortNumber;
                DevicePortPinNumber = devicePortPinNumber;
                FileWriteTimeUTC = fileWriteTimeUTC;
                IsFromFitter = isFromFitter;
            }
        }

        #endregion

        public enum CyDWRPinAssignmentType
        {
            Locked,
            Unlocked,
            Unassigned
        }

        /// <summary>
        /// Rekeys dict from oldKey to newKey and reports whether it changed anything; the v2
        /// helper's UpdateKey passes each area of the stored dictionary to it in turn.
        /// </summary>
        public delegate bool CyKeyUpdater(CyDictionary<string, CyResourceEntry> dict, string oldKey, string newKey);

        #endregion

        #region Constants

        /// <summary>
        /// Reserved top-level keys that share Data with instance GUID paths; reads, removals and
        /// ContainedLogicalPins treat them as areas and not as GUIDs.
        /// </summary>
        private const string UnlockedPinsKey = "Unlocked Pins";
        private const string UnassignedPinsKey = "UnAssigned Pins";

        #endregion

        #region Members

        /// <summary>
        /// Fitter placements from the last successful read: instance GUID path, then index string,
        /// then (port, port pin). Emptied at the start of every FitterDataChanged.
        /// </summary>
        private CyDictionary<string, CyDictionary<string, CyPair<int, int>>> m_fitterResults;
        /// <summary>
        /// Write time of the fitter file whose results were loaded, compared against stored record
        /// times. It starts at DateTime.MinValue, so before any fitter read every stored record
        /// counts as newer.
        /// </summary>
        private DateTime m_fitterResultsLastWriteTimeUtc = DateTime.MinValue;

        /// <summary>
        /// Cached helper over the stored pin dictionary, built on first use by DWRDataHelper_v2 and
        /// dropped by ReloadDWRInfo.
        /// </summary>
        private CyDWRPinDataHelper_v2 m_helper_v2;

        /// <summary>
        /// Pads created by AddPinFromFitter, keyed by (port, port pin) and looked up before the
        /// package.
        /// </summary>
        private Dictionary<KeyValuePair<int, int>, CyPad> m_extraPadsFromFitter;
        /// <summary>
        /// Pins created by AddPinFromFitter; PhysicalPins appends them after the package pins.
        /// </summary>
        private List<CyPin> m_extraPinsFromFitter;

        /// <summary>
        /// Segments rebuilt by OnModelChanged; every assignment, lock, query and DRC pass works on
        /// this list.
        /// </summary>
        private List<CyContiguousLogicalSegment> m_segments = new List<CyContiguousLogicalSegment>();

        protected CyFullDesign m_fullDesign;
        protected bool m_drcDuringLastElab = false;

        /// <summary>
        /// Last phase passed to OnCurrentPhaseChanged, exposed as CurrentPhase.
        /// </summary>
        private CyGuidedPinPhase m_currentPhase = CyGuidedPinPhase.UPDATED;

        #endregion

        protected CyPinModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
            m_fitterResults = new CyDictionary<string, CyDictionary<string, CyPair<int, int>>>();
            m_extraPadsFromFitter = new Dictionary<KeyValuePair<int, int>, CyPad>();
            m_extraPinsFromFitter = new List<CyPin>();
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        protected override ICyAutoDwrCategory CreateAutoModel()
        {
            return new CyAutoPinModel(WellaTo.MainFramework, this);
        }

        /// <summary>
        /// When no data exists under the Pin key but data exists under Pin2, reads it with the v1
        /// helper, converts it and stores it under Pin. It then rekeys every instance GUID path
        /// that CyInst.GetCopyPasteFixedUpInstPath maps to a different path and stores the result
        /// if anything changed. Finally it removes the Pin2 data and lets the base class run its
        /// own step.
        /// </summary>
        public override void PerformDataFixup(ICyDWRDataFixup dataFixup)
        {
            CyDictionary<string, CyResourceEntry> oldData;
            if (!DWRMgr.TryGetAssociatedData(CyResourceDWRKey.Pin, out oldData) && 
                DWRMgr.TryGetAssociatedData(CyResourceDWRKey.Pin2, out oldData))
            {
                // create a new helper to read in the old data with
                CyDWRPinDataHelper_v1 readHelper = new CyDWRPinDataHelper_v1(PinPackage, oldData);

                // now create a new data format from the old data
                CyDWRPinDataHelper_v2 newData = CyDWRPinDataHelper_v2.CreateDataFrom(readHelper, PinPackage);

                // store the new data and fixup the master node
                dataFixup.FixupAssociatedData(ResourceType, CyResourceDWRKey.Pin, newData.Data);
            }

            CyDictionary<string, CyResourceEntry> instGuidToRTL = GetStoredData(CyResourceDWRKey.Pin);
            CyDWRPinDataHelper_v2 helper = new CyDWRPinDataHelper_v2(instGuidToRTL, PinPackage);

            // fixup copy/paste
            List<string> containedInstGuids = new List<string>();
            // Distinct GUID paths are gathered before any rekeying, because ContainedLogicalPins
            // may yield a GUID once per index and area, and UpdateKey changes the dictionary that
            // enumeration walks.
            foreach (KeyValuePair<string, string> kvp in helper.ContainedLogicalPins)
            {
                if (!containedInstGuids.Contains(kvp.Key))
                {
                    containedInstGuids.Add(kvp.Key);
                }
            }

            bool wasFixup = false;
            foreach (string instGuid in containedInstGuids)
            {
                // A path the call returns unchanged is left alone; any other path is rekeyed in
                // all three areas.
                string correctGuid = CyInst.GetCopyPasteFixedUpInstPath(instGuid);
                if (correctGuid != instGuid)
                {
                    wasFixup = true;
                    helper.UpdateKey(instGuid, correctGuid, UpdateKey);
                }
            }

            if (wasFixup)
            {
                dataFixup.FixupAssociatedData(ResourceType, CyResourceDWRKey.Pin, helper.Data);
            }

            // remove the old data
            if (DWRMgr.TryGetAssociatedData(CyResourceDWRKey.Pin2, out oldData))
            {
                dataFixup.RemoveAssociatedData(ResourceType, CyResourceDWRKey.Pin2);
            }

            base.PerformDataFixup(dataFixup);
        }

        #region Data Helper

        /// <summary>
        /// Wraps the stored Pin data on first access and keeps that helper until ReloadDWRInfo
        /// clears it, so every edit between reloads goes into the same dictionary that is later
        /// passed to SetDataInDWRMgr.
        /// </summary>
        protected CyDWRPinDataHelper_v2 DWRDataHelper_v2
        {
            get
            {
                if (m_helper_v2 == null)
                {
                    m_helper_v2 = new CyDWRPinDataHelper_v2(GetStoredData(CyResourceDWRKey.Pin), PinPackage);
                }

                return m_helper_v2;
            }
        }

        #endregion

        #region Storage / Fitter Data

        protected CyDictionary<string, CyDictionary<string, CyPair<int, int>>> FitterResults
        {
            get { return m_fitterResults; }
        }

        protected DateTime FitterResultsLastWriteTimeUtc
        {
            get { return m_fitterResultsLastWriteTimeUtc; }
        }

        /// <summary>
        /// Reloads fitter placements from the given file. Results are replaced only when the file
        /// exists, parses and its write time can be read; otherwise the map stays empty and
        /// segments fall back to stored data. Every segment is then reassigned, the model-changed
        /// event is raised and errors are published before the base class is called.
        /// </summary>
        public override void FitterDataChanged(string fitterDBPath)
        {
            m_fitterResults.Clear();            
            CyErr err;
            if (CyFile.Exists(fitterDBPath, out err))
            {
                CyRsltOrErr<CyDictionary<string, CyDictionary<string, CyPair<int, int>>>> rslt = CyFitFile.ReadPins(fitterDBPath);
                if (rslt.IsOk)
                {
                    err = CyFile.GetLastWriteTimeUtc(fitterDBPath, out m_fitterResultsLastWriteTimeUtc);
                    if (err.IsOk)
                    {
                        m_fitterResults = rslt.Value;
                    }
                }
            }

            UpdateAssignmentInfo(ContiguousLogicalSegments);

            // force update of UI when fitter data changes
            OnModelChanged(EventArgs.Empty);

            PublishErrors();
            base.FitterDataChanged(fitterDBPath);
        }

        /// <summary>
        /// Drops the cached helper so the next access wraps the current stored data, then reassigns
        /// every segment from it and raises model-changed.
        /// </summary>
        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            m_helper_v2 = null;

            UpdateAssignmentInfo(ContiguousLogicalSegments);

            // force display update when locks change
            OnModelChanged(EventArgs.Empty);
        }

        // updates from stored and fitter data
        protected void UpdateAssignmentInfo(IEnumerable<CyContiguousLogicalSegment> segments)
        {
            bool isLocked;
            foreach (CyContiguousLogicalSegment segment in segments)
            {
                CyPadCollection assignment = GetLogicalPinAssignment(segment, out isLocked);
                segment.SetAssignment(assignment, isLocked);
            }
        }

        /// <summary>
        /// Chooses between stored records and fitter output. Stored records win when any locked
        /// record names a package pad, or when the first usable record is at least as new as the
        /// fitter file. Otherwise fitter output wins if it places every index of the segment, and
        /// the stored records serve as a last resort. isLocked ends up true only when stored
        /// records win through a locked record that names a package pad.
        /// </summary>
        public CyPadCollection GetLogicalPinAssignment(CyContiguousLogicalSegment segment, out bool isLocked)
        {
            // if the user did that last, then it requires a different UI update,
            // so we'll need to actually look at the creation time and compare
            // that with the last write time for the fitter

            List<CyDWRPinAssignmentData> assignmentData = DWRDataHelper_v2.GetStoredData(segment);

            // A locked record whose port pair names no pad in the package does not lock the
            // segment.
            bool guidelinesProvided = assignmentData != null && assignmentData.Exists(data => (data != null) && (data.Type == CyDWRPinAssignmentType.Locked) && (PinPackage.GetPad(data.DevicePortNumber, data.DevicePortPinNumber) != null));
            isLocked = guidelinesProvided;

            // the stored data may be out of date.
            bool guidelinesAreNewer = false;
            // Only the first record that is unassigned or names a package pad decides the
            // comparison. If the fitter file was written at time T, a record written at T or later
            // keeps the stored assignment, and an earlier one lets fitter output replace it.
            // Locked records carry the read time, so they count as newer than any fitter file
            // written before the read.
            if (assignmentData != null)
            {
                foreach (CyDWRPinAssignmentData data in assignmentData)
                {
                    if (data != null && (data.Type == CyDWRPinAssignmentType.Unassigned || (PinPackage.GetPad(data.DevicePortNumber, data.DevicePortPinNumber) != null)))
                    {
                        guidelinesAreNewer = (FitterResultsLastWriteTimeUtc <= data.FileWriteTimeUTC);
                        break;
                    }
                }
            }
            
            // if guidelines were provided, we use them
            if (assignmentData != null && assignmentData.Count > 0)
            {
                // Stored records are used even when they yield no pads. A null collection then
                // leaves the segment unassigned and unlocked, for example when every record is
                // Unassigned and newer than the fitter file.
                if (isLocked || guidelinesAreNewer)
                {
                    CyPadCollection retCollection = ConstructPadCollection(PinPackage, assignmentData);
                    if (retCollection == null)
                    {
                        isLocked = false;
                    }
                    
                    return retCollection;
                }
            }

            isLocked = false;
            // now check to see what the fitter did
            List<CyDWRPinAssignmentData> assignedData;
            {
                CyPadCollection fitterCollection = GetFitterPlacement(segment);
                // Fitter output is taken only when it places every index. For a segment of width 3
                // whose fitter results list only indexes 0 and 1, the collection is built from two
                // pads and the stored records are used instead.
                if (fitterCollection != null && fitterCollection.Count == segment.Width)
                {
                    // if we have data for it, convert it and return it
                    assignedData = new List<CyDWRPinAssignmentData>();
                    foreach (CyPad pad in fitterCollection.Pads)
                    {
                        if (pad != null)
                        {
                            // Fitter-derived records are marked Unlocked, carry the fitter file's
                            // time and have IsFromFitter set; null pads are skipped here.
                            assignedData.Add(new CyDWRPinAssignmentData(CyDWRPinAssignmentType.Unlocked, pad.Port, pad.PortPin, m_fitterResultsLastWriteTimeUtc, true));
                        }
                    }
                }
                else
                {
                    // if the fitter didn't do it, then try the stored or nothing exists for it
                    assignedData = assignmentData;
                }

                // In this branch the stored records are those that lost the time comparison, or
                // null when none exist; ConstructPadCollection turns either into pads or into
                // null.
                CyPadCollection ret = ConstructPadCollection(PinPackage, assignedData);
                return ret;
            }
        }

        /// <summary>
        /// Returns null when there are no records or when every record is null or Unassigned.
        /// Otherwise it looks up each record's port and port pin in the package and drops those
        /// without a pad, so the collection can hold fewer pads than the segment has indexes. If no
        /// record yields a pad the result is null. Pads registered by AddPinFromFitter are not
        /// consulted here.
        /// </summary>
        private static CyPadCollection ConstructPadCollection(CyPinPackage pinPackage, List<CyDWRPinAssignmentData> assignmentData)
        {
            if (assignmentData == null || assignmentData.TrueForAll(data => (data == null || data.Type == CyDWRPinAssignmentType.Unassigned)))
            {
                return null;
            }

            List<CyPad> pads = new List<CyPad>();
            foreach (CyDWRPinAssignmentData data in assignmentData)
            {
                if (data == null)
                {
                    continue;
                }

                CyPad pad = pinPackage.GetPad(data.DevicePortNumber, data.DevicePortPinNumber);
                if (pad != null)
                {
                    pads.Add(pad);
                }
            }

            if (pads.Count <= 0)
            {
                return null;
            }
            
            return new CyPadCollection(pads, pinPackage);
        }

        /// <summary>
        /// Returns false as soon as a pad currently assigned to any segment has the same port and
        /// port pin as one of pinDatas, and true otherwise, including when no segment has an
        /// assignment.
        /// </summary>
        private static bool OnlyOneAssignmentPerPin(List<CyDWRPinAssignmentData> pinDatas, IEnumerable<CyContiguousLogicalSegment> segments)
        {
            foreach (CyContiguousLogicalSegment segment in segments)
            {
                if (segment.Assignment != null)
                {
                    foreach (CyPad pad in segment.Assignment.Pads)
                    {
                        foreach (CyDWRPinAssignmentData pinData in pinDatas)
                        {
                            if (pad != null && pad.Port == pinData.DevicePortNumber && pad.PortPin == pinData.DevicePortPinNumber)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Records whether the last elaboration found DRC errors and which design it produced, and
        /// registers as known only the instances whose component is a port or pins block.
        /// </summary>
        protected override void ReloadElabInfo(CyElabInfo eInfo)
        {
            m_drcDuringLastElab = eInfo.DRCErrorsFound;
            m_fullDesign = eInfo.Design;
            UpdateKnownInstances(eInfo.Design, IsPortOrPinsInst);

            base.ReloadElabInfo(eInfo);
        }

        protected override void ReloadDesignInfo(CyFullDesign design)
        {
        }

        /// <summary>
        /// Rebuilds m_segments from the instance of each InstID, the elaborated design and the
        /// previous list, then announces the UPDATING phase so the DRCs run on the new segments
        /// before guidance data is set.
        /// </summary>
        protected override void OnModelChanged(EventArgs e)
        {
            List<CyInst> instanceIds = new List<CyInst>();
            foreach (string id in InstIDs)
            {
                instanceIds.Add(GetInstance(id));
            }

            // m_fullDesign comes from the last ReloadElabInfo and is null until the first one
            // runs.
            m_segments = FallbackGuidance.GenerateSegments(instanceIds, m_fullDesign, m_segments);

            // fire this out so it does the valid state by default
            OnCurrentPhaseChanged(new CyGuidedPinPhaseEventArgs(CyGuidedPinPhase.UPDATING, false));

            // will call OnCurrentPhaseChanged with UPDATED when its done
            SetGuidanceData();
            base.OnModelChanged(e);
        }        

        #region CyResourceModel Overrides

        public override CyResourceType ResourceType
        {
            get { return CyResourceType.Pin; }
        }

        public override string ResourceLocalizedName
        {
            get
            {
                return ralrilor.PinEditor;
            }
        }                

        /// <summary>
        /// Judges the whole port by its pad at port pin 0, looked up among fitter-added pads before
        /// the package; port 4 gives 4 when that pad is GPIO and -1 otherwise.
        /// </summary>
        public virtual int GetGPIOPortIndex(int portNum)
        {
            return (GetPadFromPackageOrFitter(portNum, 0).IsGPIO ? portNum : - 1);
        }

        /// <summary>
        /// Same test as GetGPIOPortIndex, but checks the pad at port pin 0 for SIO.
        /// </summary>
        public virtual int GetSIOPortIndex(int portNum)
        {
            return (GetPadFromPackageOrFitter(portNum, 0).IsSIO ? portNum : - 1);
        }

        #endregion

        #region DralaLixWideResourceModel Overrides

        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
            DevicePartNumber = device.PartNumber;
        }

        /// <summary>
        /// Only changes to the system or clock resources, the two models that
        /// CheckPinsDoublyReserved consults, trigger a reload.
        /// </summary>
        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return resources.Contains(CyResourceType.System) || resources.Contains(CyResourceType.Clock);
        }

        /// <summary>
        /// Rekeys all three areas of the cached stored data and stores it back, with an empty
        /// instance-name map, only when something changed.
        /// </summary>
        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            bool wasUpdated = DWRDataHelper_v2.UpdateKey(oldInstGuidPath, newInstGuidPath, UpdateKey);
            if (wasUpdated)
            {
                SetDataInDWRMgr(CyResourceDWRKey.Pin, DWRDataHelper_v2.Data, new Dictionary<string, string>());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty message whatever the id; this model reports its errors through
        /// NoticeSet.
        /// </summary>
        public override string GetErrorMsg(string id)
        {
            return string.Empty;
        }

        #endregion

        #region Errors

        /// <summary>
        /// Purges the notice set, adds one pin error for each segment whose error is set, and then
        /// adds the reservation conflicts. The segment errors themselves are set by CheckDRCs
        /// during phase changes.
        /// </summary>
        protected override void UpdateErrors()
        {
            NoticeSet.Purge(null);

            foreach (CyContiguousLogicalSegment segment in ContiguousLogicalSegments)
            {
                if (segment.Err.IsNotOk)
                {
                    fit.PinError(NoticeSet, GetProjectId(DWRMgr), this, CreateEditorDocLoc(segment.DisplayName, segment.DisplayName), segment.Err.Message);
                }
            }

            // plus check for things that might be drc or errors depending on ordering IntoSet
            CheckPinsDoublyReserved();
        }

        /// <summary>
        /// Reports each pad, across package and fitter-added pins, that the system model reserves
        /// and the clock model also reserves, giving both reasons. Nothing is checked when either
        /// model is missing.
        /// </summary>
        private void CheckPinsDoublyReserved()
        {
            // check if something is reserved for system use AND clock use
            ICySystemModel system = DWRMgr.GetResourceModel<ICySystemModel>(CyResourceType.System);
            ICyClockModel clockModel = DWRMgr.GetResourceModel<ICyClockModel>(CyResourceType.Clock);

            if (system == null || clockModel == null)
            {
                return;
            }

            foreach (CyPin pin in PhysicalPins)
            {
                foreach (CyPad pad in pin.Pads)
                {
                    string rsvReason;
                    string clkReason;
                    if (system.IsReservedForSystem(pad, out rsvReason) && clockModel.ReservedForClockUse(pad, out clkReason))
                    {
                        // One notice is added per conflicting pad, so a pin with two such pads
                        // gets two notices.
                        fit.PinReservedForMultipleItems(NoticeSet, GetProjectId(DWRMgr), this, new CyDocLoc[] {DWRMgr.CreateDocLoc(ResourceLocalizedName, string.Empty, string.Empty)}, pin.Name, rsvReason, clkReason);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the editor location for a segment and display name. Without a resource manager or
        /// an owning project of the required type, the location is built directly with an empty
        /// first field; otherwise the manager creates it. A null location gives an empty sequence.
        /// </summary>
        protected IEnumerable<CyDocLoc> CreateEditorDocLoc(string segmentDisplayName, string displayName)
        {
            CyDocLoc docLoc;
            
            if (DWRMgr == null || DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>() == null)
            {
                docLoc = new CyDocLoc(string.Empty, ResourceLocalizedName, segmentDisplayName, displayName);
            }
            else
            {
                docLoc = DWRMgr.CreateDocLoc(ResourceLocalizedName, segmentDisplayName, displayName);
            }

            return docLoc == null ? new CyDocLoc[0] : new CyDocLoc[] {docLoc};
        }

        #region DRCs

        /// <summary>
        /// Resets the error, then checks only segments that are both assigned and locked. Design-
        /// or silicon-constrained guidance for the assignment sets the error from its details.
        /// Valid, not-recommended or missing guidance passes on to the duplicate-assignment check,
        /// which runs only while no error is set.
        /// </summary>
        private void CheckDRCs(CyContiguousLogicalSegment segment)
        {
            segment.Err = CyErr.Ok;

            if (segment.Assignment != null && segment.AssignmentIsLocked)
            {
                CyGuidedPinData guidance = segment.GetGuidanceFor(segment.Assignment);
                if (guidance != null)
                {
                    switch (guidance.State)
                    {
                        case CyGuidedPinState.Valid:
                        case CyGuidedPinState.NotRecommended:
                            break;

                        case CyGuidedPinState.DesignContrained:
                        case CyGuidedPinState.SiliconContrained:
                            segment.Err = new CyErr(guidance.Details);
                            break;
                    }
                }

                if (segment.Err.IsOk)
                {
                    // the following checks are the highest priority and are perform here
                    segment.Err = CheckDRC_OnlyOneAssignmentPerPin(segment);
                }
            }
        }

        /// <summary>
        /// For each pin behind each assigned pad, counts the locked segments assigned to that pin
        /// number, seg included when it is locked. One locked segment gives a count of 1 and
        /// passes; a second locked segment on the same pin gives 2, and the first such pin is named
        /// in the error. Unlocked segments that share the pin are not counted.
        /// </summary>
        private CyErr CheckDRC_OnlyOneAssignmentPerPin(CyContiguousLogicalSegment seg)
        {
            if (seg.Assignment != null)
            {                
                // for every pad in seg's assignment check to see if there are other assigned pins
                foreach (CyPad pad in seg.Assignment.Pads)
                {
                    foreach (CyPin pin in PinPackage.GetPins(pad))
                    {
                        if (pin != null)
                        {
                            int assignedCount = 0;

                            foreach (CyContiguousLogicalSegment other in GetSegmentsAssignedTo(pin.Number))
                            {
                                if (other.AssignmentIsLocked)
                                {
                                    ++assignedCount;
                                }
                            }

                            if (assignedCount > 1)
                            {
                                return new CyErr("Multiple assignments have been made to pin {0}.", pin.Name);
                            }
                        }
                    }
                }                
            }
            
            return CyErr.Ok;
        }

        #endregion

        #endregion

        #region Query Methods For Extension

        public bool IsPins(CyInst inst)
        {
            return IsPins(inst.ComponentName);
        }

        internal bool IsPortOrPinsInst(CyInst inst)
        {
            return IsPortOrPinsInst(inst.ComponentName);
        }

        /// <summary>
        /// True when the block name is in any of the six system port sets or the subclass's IsPins
        /// accepts it.
        /// </summary>
        internal bool IsPortOrPinsInst(string blockName)
        {
            return IsAnalogPort(blockName) || 
                   IsDigitalPort(blockName) ||
                   IsLCDPort(blockName) || 
                   IsEMIFPort(blockName) || 
                   IsCapSensePort(blockName) || 
                   IsSIOPort(blockName) ||
                   IsPins(blockName);
        }

        /// <summary>
        /// Each port check here asks whether the block name belongs to the matching system
        /// component set.
        /// </summary>
        public static bool IsAnalogPort(CyInst inst)
        {
            return IsAnalogPort(inst.ComponentName);
        }

        public static bool IsAnalogPort(string blockName)
        {
            return CySystemComponents.IsValidSystemComponent(blockName, CySystemComponents.Set.PORT_ANALOG);
        }

        public static bool IsDigitalPort(CyInst inst)
        {
            return IsDigitalPort(inst.ComponentName);
        }

        public static bool IsDigitalPort(string blockName)
        {
            return CySystemComponents.IsValidSystemComponent(blockName, CySystemComponents.Set.PORT_DIGITAL);
        }

        public static bool IsSIOPort(CyInst inst)
        {
            return IsSIOPort(inst.ComponentName);
        }

        public static bool IsSIOPort(string blockName)
        {
            return CySystemComponents.IsValidSystemComponent(blockName, CySystemComponents.Set.PORT_SIO);
        }

        public static bool IsCapSensePort(CyInst inst)
        {
            return IsCapSensePort(inst.ComponentName);
        }

        public static bool IsCapSensePort(string blockName)
        {
            return CySystemComponents.IsValidSystemComponent(blockName, CySystemComponents.Set.PORT_CAPSENSE);
        }

        public static bool IsEMIFPort(CyInst inst)
        {
            return IsEMIFPort(inst.ComponentName);
        }

        public static bool IsEMIFPort(string blockName)
        {
            return CySystemComponents.IsValidSystemComponent(blockName, CySystemComponents.Set.PORT_EMIF);
        }

        public static bool IsLCDPort(CyInst inst)
        {
            return IsLCDPort(inst.ComponentName);
        }

        public static bool IsLCDPort(string blockName)
        {
            return CySystemComponents.IsValidSystemComponent(blockName, CySystemComponents.Set.PORT_LCD);
        }

        public abstract bool IsPins(string blockName);

        #endregion

        // set at elab time
        public string DevicePartNumber { get; private set; }
        
        // the package that GUI guidance "requires" the user use.
        public CyPinPackage PinPackage
        {
            // Read from the selected device on every access, with no cached copy.
            get { return DWRMgr.SelectedDevice.PinPackage; }
        }

        public IEnumerable<CyPin> PhysicalPins
        {
            // Package pins first, then fitter-added pins in the order they were added.
            get { return PinPackage.Pins.Concat(m_extraPinsFromFitter); }        
        }

        /// <summary>
        /// Searches the package only; pins added from the fitter are not found here.
        /// </summary>
        public CyPin GetPhysicalPin(int pinNum)
        {
            return PinPackage.GetPin(pinNum);
        }

        // all the logical pins we know about
        public IEnumerable<CyContiguousLogicalSegment> ContiguousLogicalSegments
        {
            get { return m_segments; }
        }

        #region Pin Checks

        /// <summary>
        /// Yields, lazily, the segments whose current assignment contains the pin number. Each
        /// segment is tested only when the enumeration reaches it, so assignments changed during
        /// iteration affect the segments still to come.
        /// </summary>
        public IEnumerable<CyContiguousLogicalSegment> GetSegmentsAssignedTo(int pinNumber)
        {
            foreach (CyContiguousLogicalSegment segment in ContiguousLogicalSegments)
            {
                CyPadCollection segAssignment = segment.Assignment;
                if (segAssignment != null && segAssignment.Contains(pinNumber, PinPackage))
                {
                    yield return segment;
                }
            }
        }

        /// <summary>
        /// Yields each logical pin, across all assigned segments, whose assigned pad has the same
        /// pad number as pad.
        /// </summary>
        public IEnumerable<CyLogicalPin> GetLogicalPinsAssignedTo(CyPad pad)
        {
            foreach (CyContiguousLogicalSegment segment in ContiguousLogicalSegments)
            {
                if (segment.Assignment != null)
                {
                    foreach (CyLogicalPin logicalPin in segment.LogicalPins)
                    {
                        CyPad assignedPad = segment.GetAssignment(logicalPin.Index);
                        if (assignedPad != null && assignedPad.Number == pad.Number)
                        {
                            yield return logicalPin;
                        }
                    }
                }
            }
        }

        #endregion

        #region Custom Public API

        /// <summary>
        /// Collects only locked assignments as instance GUID path, then index string, then (port,
        /// port pin). A locked segment whose indexes all lack pads still gets an empty GUID entry,
        /// because the entry is created before the indexes are checked.
        /// </summary>
        public CyDictionary<string, CyDictionary<string, CyPair<int, int>>> GetUserPinOptions()
        {
            CyDictionary<string, CyDictionary<string, CyPair<int, int>>> options = new CyDictionary<string, CyDictionary<string, CyPair<int, int>>>();

            foreach (CyContiguousLogicalSegment segment in m_segments)
            {
                if (segment.Assignment != null && segment.AssignmentIsLocked)
                {
                    CyDictionary<string, CyPair<int, int>> ndx2device = options.GetOrCreateEntry(segment.ID.InstGuidPath, () => new CyDictionary<string, CyPair<int, int>>());

                    foreach (int ndx in segment.Indexes)
                    {
                        CyPad pad = segment.GetAssignment(ndx);
                        if (pad != null)
                        {
                            ndx2device[ndx.ToString()] = new CyPair<int, int>(pad.Port, pad.PortPin);
                        }
                    }
                }
            }
            
            return options;
        }

        #endregion

        #region Parse Existing Data

        /// <summary>
        /// Does nothing; Assign, lock and unassign calls push the data to the resource manager as
        /// they run.
        /// </summary>
        public override void SaveAllDataInDWRMgr()
        {
        }

        /// <summary>
        /// Creates a pin and pad for a port pin that the package lacks. The new pin number is one
        /// past the largest pin number in the package and in earlier fitter pins, and the pad
        /// number is one past the largest pad number. With package pins up to 48, pads up to 64 and
        /// no earlier extras, the new pin is 49 and its pad is 65. A repeated (port, pin) replaces
        /// the pad in the lookup but adds another pin to PhysicalPins.
        /// </summary>
        public void AddPinFromFitter(int portNum, int pinNum, CyIOCapabilitys capabilities, string ioSupply)
        {            
            int padNum = 0;
            int pinNumber = 0;
            foreach (CyPin pin in PinPackage.Pins)
            {
                padNum = Math.Max(pin.Number, padNum);

                foreach (CyPad pad in pin.Pads)
                {
                    pinNumber = Math.Max(pad.Number, pinNumber);
                }
            }

            foreach (CyPin pin in m_extraPinsFromFitter)
            {
                padNum = Math.Max(pin.Number, padNum);
            }
                
            foreach (CyPad pad in m_extraPadsFromFitter.Values)
            {
                pinNumber = Math.Max(pad.Number, pinNumber);
            }

            string name = CyPad.MakeIOName(portNum, pinNum);
            CyPin cyPin = new CyPin("fake", padNum + 1, name, PinPackage.GetPinSide(pinNum));
            // The pad is created as analog I/O with the given supply, and the capabilities are
            // enabled before Freeze is called on the pin.
            CyPad cyPad = new CyPad(pinNumber + 1, portNum, pinNum, name, CyPadType.AnalogIO, ioSupply);
            cyPin.Pads.Add(cyPad);

            cyPad.EnableIOCapability(capabilities);
            cyPin.Freeze();

            m_extraPadsFromFitter[new KeyValuePair<int, int>(portNum, pinNum)] = cyPad;
            m_extraPinsFromFitter.Add(cyPin);
        }

        /// <summary>
        /// A pad added from the fitter takes precedence over the package's pad for the same port
        /// and port pin.
        /// </summary>
        public CyPad GetPadFromPackageOrFitter(int portNumber, int pinNumber)
        {
            CyPad pad;
            
            if (!m_extraPadsFromFitter.TryGetValue(new KeyValuePair<int, int>(portNumber, pinNumber), out pad))
            {
                pad = PinPackage.GetPad(portNumber, pinNumber);
            }

            return pad;
        }

        /// <summary>
        /// Collects pads, in index order, for the segment indexes that appear in the fitter
        /// results. Indexes missing from the results are skipped, so the collection can be shorter
        /// than the segment. Whatever GetPadFromPackageOrFitter returns is added without a null
        /// check. Returns null when no index was found.
        /// </summary>
        private CyPadCollection GetFitterPlacement(CyContiguousLogicalSegment logicalPin)
        {
            List<CyPad> pads = new List<CyPad>();
            CyDictionary<string, CyPair<int, int>> ndxToDevice;

            if (m_fitterResults.TryGetValue(logicalPin.ID.InstGuidPath, out ndxToDevice))
            {                
                CyPair<int, int> portPin;

                foreach (int index in logicalPin.Indexes)
                {
                    if (m_fitterResults[logicalPin.ID.InstGuidPath].TryGetValue(index.ToString(), out portPin))
                    {
                        int port = portPin.First;
                        int pinNumber = portPin.Second;
                        CyPad pad = GetPadFromPackageOrFitter(port, pinNumber);
                        pads.Add(pad);
                    }
                }
            }

            if (pads.Count != 0)
            {
                return new CyPadCollection(pads, PinPackage);    
            }

            // if we didn't find it, NULL.
            return null;
        }

        #endregion

        #region Old Public API

        public void UnLockAll()
        {
            _updateIsLocked(ContiguousLogicalSegments, false);
        }

        public void UnLock(CyContiguousLogicalSegment segment)
        {
            _updateIsLocked(new[] {segment}, false);
        }

        public void LockAll()
        {
            _updateIsLocked(ContiguousLogicalSegments, true);
        }

        public void Lock(CyContiguousLogicalSegment segment)
        {
            _updateIsLocked(new[] {segment}, true);
        }

        public void UnAssignAll()
        {
            _unassign(m_segments.ToArray());
        }

        public void UnAssign(CyContiguousLogicalSegment segment)
        {
            _unassign(new[] { segment });
        }

        /// <summary>
        /// Every segment already assigned to a pin behind any of the new pads loses its assignment
        /// and has its stored record rewritten from the cleared state. The target is then locked to
        /// the new pads and stored, and the whole pin data is pushed to the resource manager. A
        /// target already on one of those pins is cleared first and then reassigned.
        /// </summary>
        public void Assign(CyContiguousLogicalSegment segment, CyPadCollection assigment)
        {
            // for each pad to assign, clear any segment already assigned to its pins
            foreach (CyPad pad in assigment.Pads)
            {
                ICollection<CyPin> pins = PinPackage.GetPins(pad);
                foreach (CyPin pin in pins)                
                {
                    foreach (CyContiguousLogicalSegment other in GetSegmentsAssignedTo(pin.Number))
                    {
                        other.ClearAssignment();
                        DWRDataHelper_v2.SetStoredData(other);
                    }
                }
            }

            segment.SetAssignment(assigment, true);
            DWRDataHelper_v2.SetStoredData(segment);

            Dictionary<string, string> instGuids = GetAllInstGuidsToHierNames();
            SetDataInDWRMgr(CyResourceDWRKey.Pin, DWRDataHelper_v2.Data, instGuids);
        }

        /// <summary>
        /// Changes only the lock flag of segments that already have an assignment and rewrites
        /// their records. The data is pushed to the resource manager even when no segment changed.
        /// </summary>
        private void _updateIsLocked(IEnumerable<CyContiguousLogicalSegment> segments, bool locked)
        {
            foreach (CyContiguousLogicalSegment segment in segments)
            {
                if (segment.Assignment != null)
                {
                    segment.SetAssignment(segment.Assignment, locked);
                    DWRDataHelper_v2.SetStoredData(segment);
                }
            }

            Dictionary<string, string> instGuids = GetAllInstGuidsToHierNames();
            SetDataInDWRMgr(CyResourceDWRKey.Pin, DWRDataHelper_v2.Data, instGuids);
        }

        /// <summary>
        /// Clears and rewrites only segments that have an assignment, and pushes the data only when
        /// at least one of them changed.
        /// </summary>
        private void _unassign(params CyContiguousLogicalSegment[] segments)
        {
            bool wasChange = false;
            foreach (CyContiguousLogicalSegment segment in segments)
            {
                if (segment.Assignment != null)
                {
                    segment.ClearAssignment();                    
                    DWRDataHelper_v2.SetStoredData(segment);
                    wasChange = true;
                }
            }

            if (wasChange)
            {
                Dictionary<string, string> instGuids = GetAllInstGuidsToHierNames();
                SetDataInDWRMgr(CyResourceDWRKey.Pin, DWRDataHelper_v2.Data, instGuids);
            }
        }

        #endregion

        #region IS3DbPinQuery

        /// <summary>
        /// Finds the first segment with the given GUID path and reports its pad for index together
        /// with the segment's lock flag. When the GUID is unknown or that index has no pad, a
        /// default-constructed info is returned rather than null.
        /// </summary>
        NorleNo.Extensions.Gde.CyPinAssignmentInfo_v1 IGarreTecPinQuery.GetPinAssignmentInfo_v1(string pinID, int index)
        {
            NorleNo.Extensions.Gde.CyPinAssignmentInfo_v1 ret = null;
            foreach (CyContiguousLogicalSegment segment in ContiguousLogicalSegments)
            {
                if (segment.ID.InstGuidPath == pinID)
                {
                    CyPad pad = segment.GetAssignment(index);
                    if (pad == null)
                    {
                        break;
                    }

                    ret = new NorleNo.Extensions.Gde.CyPinAssignmentInfo_v1(pad.Port, pad.PortPin, segment.AssignmentIsLocked);
                    break;
                }
            }

            // build a dummy value
            if (ret == null)
            {
                ret = new NorleNo.Extensions.Gde.CyPinAssignmentInfo_v1();
            }

            return ret;
        }

        #endregion

        #region Datadoc Locs

        /// <summary>
        /// Returns the editor location of the pin with this RTL name, or an empty list when no pin
        /// matches.
        /// </summary>
        public List<CyDocLoc> CreateDocLocFor(string rtlName)
        {
            CyLogicalPin pin = GetPin(rtlName);
            if (pin != null)
            {
                return new List<CyDocLoc>(CreateEditorDocLoc(pin.Segment.DisplayName, pin.DisplayName));
            }

            return new List<CyDocLoc>();
        }

        #endregion

        #region Glue

        /// <summary>
        /// Resolves the RTL name and the package pad, then locks the pin's whole segment through
        /// Assign to a collection holding only that pad. An unknown name or port pin returns an
        /// error and changes nothing.
        /// </summary>
        internal CyErr LockPinTo(string rtlName, int port, int index)
        {
            CyLogicalPin cyPin = GetPin(rtlName);
            if (cyPin == null)
            {
                return new CyErr("{0} is not a valid pin.", rtlName);
            }

            CyPad pad = PinPackage.GetPad(port, index);
            if (pad == null)
            {
                return new CyErr("{0} does not exist on the device.", CyPad.MakeIOName(port, index));
            }
            
            Assign(cyPin.Segment, new CyPadCollection(new[] {pad}, PinPackage));
            return CyErr.Ok;
        }
        
        /// <summary>
        /// Searches every logical pin of every segment in order, building each RTL name with
        /// CreateRtlName; returns the first match, or null.
        /// </summary>
        protected internal CyLogicalPin GetPin(string rtlName)
        {
            foreach (CyContiguousLogicalSegment segment in ContiguousLogicalSegments)
            {
                foreach (CyLogicalPin pin in segment.LogicalPins)
                {
                    string currRtlName = CreateRtlName(pin);

                    if (currRtlName == rtlName)
                    {
                        return pin;
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Feeds "PartialFitterName(index)" to CyRTLUtils.CreateRTLName; for partial name P and
        /// index 2 the input is "P(2)".
        /// </summary>
        internal static string CreateRtlName(CyLogicalPin pin)
        {
            string nameBase = string.Format("{0}({1})", pin.Segment.PartialFitterName, pin.Index);
            string rtlName = CyRTLUtils.CreateRTLName(new[] { nameBase });
            return rtlName;
        }

        #endregion

        #region Pin Phase

        /// <summary>
        /// Records the phase, reruns CheckDRCs on every segment and publishes errors. On a callback
        /// it raises the base model-changed event directly, because this class's OnModelChanged
        /// would rebuild the segments and start another phase change.
        /// </summary>
        protected virtual void OnCurrentPhaseChanged(CyGuidedPinPhaseEventArgs e)
        {
            m_currentPhase = e.Phase;

            // do the DRCs
            foreach (CyContiguousLogicalSegment model in m_segments)
            {
                CheckDRCs(model);
            }
            
            if (e.IsCallback)
            {
                base.OnModelChanged(EventArgs.Empty);
            }

            PublishErrors();
        }

        // called from the extension directly
        internal CyGuidedPinPhase CurrentPhase
        {
            get { return m_currentPhase; }
        }

        #endregion

        #region Abstract Members

        /// <summary>
        /// Supplied by subclasses; OnModelChanged uses it to build the segment list.
        /// </summary>
        protected abstract ICyFallbackPinGuidance FallbackGuidance { get; }
        /// <summary>
        /// Called by OnModelChanged after the UPDATING phase has been announced.
        /// </summary>
        protected abstract void SetGuidanceData();

        #endregion
    }
}
