/*
 * Holds an ordered, read-only list of pads tied to one pin package and turns it into compact text,
 * either as port/pin ranges or as physical pin numbers; the strings are built lazily once and then
 * cached. Static helpers go the other way, parsing typed port-pin strings into a collection or
 * picking an assignment from a starting pin using segment guidance. Equality and hashing both use
 * each pad's Number in list order. Ordering compares pads position by position and then by count,
 * which is what sorts the candidates shown in the selection dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    public class CyPadCollection : IEquatable<CyPadCollection>, IComparable<CyPadCollection>
    {
        /// <summary>
        /// Package used to map pads to pins and to reach the device for feature text; the pin-based
        /// strings and GetFirstPinNumber depend on it.
        /// </summary>
        private readonly CyPinPackage m_pkg;
        /// <summary>
        /// ReadOnlyCollection wraps the passed list without copying it, so the caller must not
        /// change that list afterwards, or the cached strings below will no longer match the pads.
        /// </summary>
        private readonly ReadOnlyCollection<CyPad> m_pads;
        /// <summary>
        /// The three Lazy fields compute their string on first read and keep it, so each formatting
        /// routine runs at most once per instance.
        /// </summary>
        private readonly Lazy<string> m_verboseInfo;
        private readonly Lazy<string> m_toStringPort;
        private readonly Lazy<string> m_toStringPin;

        public IList<CyPad> Pads
        {
            get { return m_pads; }
        }

        public CyPad this[int index]
        {
            get { return m_pads[index]; }
        }

        public int Count
        {
            get { return m_pads.Count; }
        }

        public string Description { get; set; }

        /// <summary>
        /// Null entries are skipped, so a collection that holds only nulls reports no port.
        /// </summary>
        public bool ContainsPort(int portNumber)
        {
            foreach (CyPad pad in Pads)
            {
                if (pad != null && pad.Port == portNumber)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Contains(CyPad p)
        {
            return m_pads.Contains(p);
        }

        /// <summary>
        /// Looks up pins through the package passed in rather than the stored one, and succeeds as
        /// soon as any pin of any pad carries the number.
        /// </summary>
        public bool Contains(int pinNumber, CyPinPackage package)
        {
            return Pads.Any(pad =>
                            {
                                ICollection<CyPin> pins = package.GetPins(pad);
                                return pins.Any(pin => pin.Number == pinNumber);
                            });
        }

        public CyPadCollection(CyPinPackage pkg)
            : this(new CyPad[0], pkg)
        {
        }

        public CyPadCollection(IList<CyPad> pads, CyPinPackage pkg)
        {

            // The constructor only stores and wraps its inputs; nothing is formatted until a
            // string property is first read.
            m_pads = new ReadOnlyCollection<CyPad>(pads);
            m_pkg = pkg;
            m_verboseInfo = new Lazy<string>(GetVerboseInfo);
            m_toStringPort = new Lazy<string>(GetStringPort);
            m_toStringPin = new Lazy<string>(GetStringPin);
        }

        public CyPadCollection(CyPad pad, CyPinPackage pkg)
            : this(new CyPad[] { pad }, pkg)
        {
        }

        public string VerboseToStringPort
        {
            // Trim removes the trailing space left by the format when the feature text is empty.
            get { return String.Format("{0} {1}", ToStringPort, m_verboseInfo.Value).Trim(); }
        }

        public string VerboseToStringPortWithGpioType
        {
            // Same text as VerboseToStringPort, but with a tab between the range text and the
            // features.
            get { return String.Format("{0}\t{1}", ToStringPort, m_verboseInfo.Value).Trim(); }
        }

        public string VerboseToStringPin
        {
            get { return String.Format("{0} {1}", ToStringPin, m_verboseInfo.Value).Trim(); }
        }

        /// <summary>
        /// Gathers each pad's display features for the package's device into a set, so a feature
        /// shared by several pads appears once; the output follows the set's enumeration order, not
        /// the pad order.
        /// </summary>
        private string GetVerboseInfo()
        {
            var list = new HashSet<string>();
            foreach (CyPad cyPad in Pads)
            {
                if (cyPad == null)
                {
                    continue;
                }

                string[] strings = cyPad.GetDisplayFeatures(true, m_pkg.Device);
                foreach (string str in strings)
                {
                    list.Add(str);
                }
            }

            return String.Join(", ", list);
        }

        public override string ToString()
        {
            return ToStringPort;
        }

        public string ToStringPort
        {
            get { return m_toStringPort.Value; }
        }

        public string ToStringPin
        {
            get { return m_toStringPin.Value; }
        }

        private string GetStringPort()
        {
            return ToString(CreateStringForConsecutivePort);
        }

        private string GetStringPin()
        {
            return ToString(CreateStringForConsecutivePins);
        }

        /// <summary>
        /// Walks the pads in order and cuts them into runs that ShouldBeCombined accepts,
        /// formatting each run with the given delegate. The runs are then joined with ", ". Null
        /// pads are skipped without ending the current run. The final run is flushed after the loop
        /// because the loop only emits a run when a later pad breaks it.
        /// </summary>
        private string ToString(Func<List<CyPad>, string> action)
        {
            var list = new List<string>();
            var padsToTest = new List<CyPad>();
            foreach (CyPad pad in Pads)
            {
                if (pad == null)
                {
                    continue;
                }

                if (ShouldBeCombined(padsToTest, pad))
                {
                    padsToTest.Add(pad);
                }
                else
                {
                    // On the very first pad this branch is never taken, because an empty run
                    // always accepts the pad, so the delegate never receives an empty list.
                    list.Add(action(padsToTest));
                    padsToTest.Clear();
                    padsToTest.Add(pad);
                }
            }

            if (padsToTest.Count > 0)
            {
                list.Add(action(padsToTest));
                padsToTest.Clear();
            }

            return String.Join(", ", list.ToArray());
        }

        /// <summary>
        /// A pad joins the run only if it is on the same port and continues the run's step. For a
        /// two-pad start the step must be +1 or -1. After that it must repeat the step set by the
        /// last two pads. Example: P0[3], P0[2], P0[1] form one run with step -1, but P0[2], P0[3],
        /// P0[2] split after P0[3], and P0[2], P0[4] never combine.
        /// </summary>
        private static bool ShouldBeCombined(List<CyPad> addedPads, CyPad newPad)
        {
            if (addedPads.Count == 0)
            {
                return true;
            }

            CyPad lastPad = addedPads[addedPads.Count - 1];
            if (lastPad.Port != newPad.Port)
            {
                return false;
            }

            if (addedPads.Count == 1)
            {
                return Math.Abs(lastPad.PortPin - newPad.PortPin) == 1;
            }

            // Step taken from the last two pads, so a run fixed as ascending cannot turn
            // descending.
            int stepSize = lastPad.PortPin - addedPads[addedPads.Count - 2].PortPin;

            return newPad.PortPin - lastPad.PortPin == stepSize;
        }

        /// <summary>
        /// A single pad keeps its own name. A longer run becomes "P0[2:4]" when the first pad still
        /// has its default IO name, otherwise "FirstName:LastName". A descending run yields a
        /// reversed range such as "P0[4:2]".
        /// </summary>
        private static string CreateStringForConsecutivePort(List<CyPad> list)
        {
            if (list.Count == 1)
            {
                return list[0].Name;
            }

            // Only the first pad's name is checked against the default; the others are assumed to
            // follow it.
            bool isDefault = list[0].Name == CyPad.MakeIOName(list[0].Port, list[0].PortPin);

            return isDefault
                       ? String.Format("P{0}[{1}:{2}]", list[0].Port, list[0].PortPin, list[list.Count - 1].PortPin)
                       : String.Format("{0}:{1}", list[0].Name, list[list.Count - 1].Name);
        }

        /// <summary>
        /// Returns the number of the first pin of the first pad; on an empty collection the
        /// indexers throw instead of returning a value.
        /// </summary>
        public int GetFirstPinNumber()
        {
            CyPin pin = m_pkg.GetPins(m_pads[0])[0];
            return pin.Number;
        }

        private string CreateStringForConsecutivePins(List<CyPad> list)
        {
            return CreateStringForConsecutivePins(list, m_pkg);
        }

        /// <summary>
        /// Expands every pad of a run into its pins in pad order and then formats the combined pin
        /// list.
        /// </summary>
        private static string CreateStringForConsecutivePins(List<CyPad> list, CyPinPackage pkg)
        {
            var pins = new List<CyPin>();
            foreach (var pad in list)
            {
                pins.AddRange(pkg.GetPins(pad));
            }

            return CreateStringForConsecutivePins(pins);
        }

        #region Helpers

        /// <summary>
        /// Groups pins into runs whose numbers differ by exactly 1 from the previous pin, in either
        /// direction. Runs of one or two pins list their IDs; longer runs collapse to "first…last".
        /// Example: numbers 5, 6, 7, 9 give "5…7,9", and 5, 6, 9 give "5,6,9". Entries are joined
        /// with "," and no space.
        /// </summary>
        internal static string CreateStringForConsecutivePins(IEnumerable<CyPin> list)
        {
            bool equals = true;
            var conseuctivePins = new List<List<CyPin>>();
            foreach (var pin in list)
            {
                // If even one pin's ID differs from its number's text, ranges would be misleading,
                // so every pin ID is later listed one by one.
                equals &= pin.Number.ToString() == pin.ID;
                if (conseuctivePins.Count == 0)
                {
                    conseuctivePins.Add(new List<CyPin>() {pin});
                    continue;
                }

                var lastList = conseuctivePins[conseuctivePins.Count - 1];
                if (Math.Abs(lastList[lastList.Count - 1].Number - pin.Number) == 1)
                {
                    lastList.Add(pin);
                }
                else
                {
                    conseuctivePins.Add(new List<CyPin>() {pin});
                }
            }

            var values = new List<string>();
            foreach (var conseuctivePin in conseuctivePins)
            {
                if (!equals)
                {
                    foreach (var pin in conseuctivePin)
                    {
                        values.Add(pin.ID);
                    }
                    continue;
                }
                // Groups are always created with one pin, so this guard does not skip anything in
                // practice.
                if (conseuctivePin.Count == 0)
                {
                    continue;
                }

                if (conseuctivePin.Count == 1)
                {
                    values.Add(conseuctivePin[0].ID);
                }
                else if (conseuctivePin.Count == 2)
                {
                    values.Add(conseuctivePin[0].ID);
                    values.Add(conseuctivePin[1].ID);
                }
                else
                {
                    values.Add(String.Format("{0}{1}{2}", conseuctivePin[0].ID, '…', conseuctivePin[conseuctivePin.Count - 1].ID));
                }
            }

            return String.Join(",", values.ToArray());
        }

        #endregion

        #region Comparrisons

        public override bool Equals(object obj)
        {
            return Equals(obj as CyPadCollection);
        }

        /// <summary>
        /// Two collections are equal when they hold the same number of pads and each position has
        /// the same pad Number; the package and Description are ignored, and order matters.
        /// </summary>
        public bool Equals(CyPadCollection other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.Count != Count)
            {
                return false;
            }

            for (int i = 0; i < Count; i++)
            {
                if (other[i].Number != this[i].Number)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds "n1,n2,...," from pad Numbers in order, so collections that Equals treats as
        /// equal get the same key and hash. A null pad contributes an empty field, and a null
        /// collection gives an empty key.
        /// </summary>
        private static string GenerateHashKey(CyPadCollection padCollection)
        {
            if (padCollection == null)
            {
                return String.Empty;
            }

            var sb = new StringBuilder();
            foreach (CyPad pad in padCollection.Pads)
            {
                string str = pad == null
                                 ? String.Empty
                                 : pad.Number.ToString();

                sb.Append(str).Append(",");
            }

            return sb.ToString();
        }

        public override int GetHashCode()
        {
            string hashKey = GenerateHashKey(this);
            return hashKey.GetHashCode();
        }

        #endregion

        #region CyPin Extensions

        /// <summary>
        /// Builds one candidate of info.Width pads for each pad of the starting pin, and keeps as
        /// valid those whose guidance is Recommended or NotRecommended. One valid candidate is
        /// returned directly. Several open a selection dialog listing all candidates, not only the
        /// valid ones, sorted by CompareTo. Returns null for a null starting pin or a cancelled
        /// dialog.
        /// </summary>
        internal static CyPadCollection CreateAssignmentFromStartingPin(CyContiguousLogicalSegment info, CyPinModel pinModel, CyPin startingPin)
        {
            var pins = new List<CyPadCollection>();
            var valid = new List<CyPadCollection>();
            if (startingPin != null)
            {
                foreach (CyPad pad in startingPin.Pads)
                {
                    CyPadCollection collection = CyGuidedPinData.GetCollection(info.Width, pad, pinModel.PinPackage);
                    pins.Add(collection);

                    var ret = info.GetGuidanceFor(collection);
                    if (ret != null && (ret.State == CyGuidedPinState.Recommended ||
                        ret.State == CyGuidedPinState.NotRecommended))
                    {
                        valid.Add(collection);
                    }
                }

                // If there is a single recommended assignment, choose it
                if (valid.Count == 1)
                {
                    return valid[0];
                }

                // If there are multiple recommended assignment present to the user for the final selection 
                if (valid.Count > 1)
                {
                    using (var dlg = new CyPadSelector())
                    {
                        pins.Sort();
                        dlg.Options = pins;
                        if (dlg.ShowDialog(Framework.WellaTo.MainFramework.Form) == System.Windows.Forms.DialogResult.OK)
                        {
                            return dlg.SelectedItem;
                        }
                    }
                }
                // If no recommended pins were found, return anything else that was found
                else if (pins.Count > 0)
                {
                    // No candidate had usable guidance, so the first one built is returned,
                    // following the order of the starting pin's pads.
                    return pins[0];
                }
            }
            
            return null;
        }

        /// <summary>
        /// Parses comma-separated entries. The letters P/p, the brackets and the colon act only as
        /// separators. On other devices "P2[3]" gives tokens 2 and 3 and yields one pad, "P2[3:5]"
        /// yields pads 3 to 5, and successive entries are concatenated. Numbers are plain decimal
        /// with no sign or spaces. Empty input returns null with err left Ok.
        /// </summary>
        internal static CyPadCollection CreateFromPortPinString(CyPinModel pinModel, string str, out CyErr err)
        {
            err = CyErr.Ok;
            if (String.IsNullOrEmpty(str))
            {
                return null;
            }

            IList<CyPad> buffer = null;
            string[] split = str.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pad in split)
            {
                string trimmed = pad.Trim();
                string[] tokens = trimmed.Split(new[] {'P', 'p', '[', ']', ':'}, StringSplitOptions.RemoveEmptyEntries);
                // On FM devices the whole input must match "Pxy" or "Pxy:Pxy" with hex digits, the
                // first digit being the port and the second the pin. Example: "P1A:P1F" gives
                // tokens "1A" and "1F", so port 1, pins 10 to 15. Only the second token's pin
                // digit is used.
                if (CyDcUtils.IsFM(pinModel.PinPackage.Device))
                {
                    if(!System.Text.RegularExpressions.Regex.IsMatch(str,"^[Pp][0-9a-fA-F][0-9a-fA-F](:[Pp][0-9a-fA-F][0-9a-fA-F])?$"))
                    {
                        err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, str));
                        return null;
                    }

                    switch (tokens.Length)
                    {
                        case 1:
                            var m1 = GetCollection(pinModel, tokens[0][0].ToString(), tokens[0][1].ToString(),NumberStyles.HexNumber);
                            err = m1.Error;
                            if (!err.IsOk)
                            {
                                break;
                            }
                            buffer = m1.Value;
                            break;
                        case 2:
                            var m2 = GetCollection(pinModel, tokens[0][0].ToString(), tokens[0][1].ToString(), tokens[1][1].ToString(), NumberStyles.HexNumber);
                            err = m2.Error;
                            if (!err.IsOk)
                            {
                                break;
                            }
                            buffer = m2.Value;
                            break;
                        default:
                            err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, str));
                            return null;
                    }
                }
                else
                {
                switch (tokens.Length)
                {
                    case 2:
                        var m1 = GetCollection(pinModel, tokens[0], tokens[1], NumberStyles.None);
                        err = m1.Error;
                        if (err.IsNotOk)
                        {
                            return null;
                        }
                        buffer = buffer == null ? m1.Value : buffer.Concat(m1.Value).ToList();
                        break;
                    case 3:
                        var m2 = GetCollection(pinModel, tokens[0], tokens[1], tokens[2], NumberStyles.None);
                        err = m2.Error;
                        if (err.IsNotOk)
                        {
                            return null;
                        }
                        buffer = buffer == null ? m2.Value : buffer.Concat(m2.Value).ToList();
                        break;
                    default:
                        err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, str));
                        return null;
                }
            }
            }

            // Catches an error left by an FM branch that broke out of the switch rather than
            // returning.
            if (err.IsNotOk)
            {
                return null;
            }

            // No entry produced a pad, such as input made only of commas, which is reported as a
            // format error.
            if (buffer == null || buffer.Count == 0)
            {
                err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, str));
                return null;
            }

            err = CyErr.Ok;

            return new CyPadCollection(buffer, pinModel.PinPackage);
        }

        /// <summary>
        /// Parses the port and pin in the given number style and looks the pad up. Each failure
        /// overwrites err, so the last failure is the one reported. A pad missing from the package
        /// yields a NotOnDevice error rather than a null entry.
        /// </summary>
        private static CyRsltOrErr<IList<CyPad>> GetCollection(CyPinModel pinModel, string port, string pin, NumberStyles style)
        {
            CyErr err = CyErr.Ok;

            int portNo;
            if (!Int32.TryParse(port, style, null, out portNo))
            {
                err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, port));
            }
            int pinNo;
            if (!Int32.TryParse(pin, style, null, out pinNo))
            {
                err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, pin));
            }

            CyPad pad = pinModel.PinPackage.GetPad(portNo, pinNo);
            if (pad == null)
            {
                err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_NotOnDevice, port, pin));
            }

            if (!err.IsOk)
            {
                return new CyRsltOrErr<IList<CyPad>>(err);
            }

            return new CyRsltOrErr<IList<CyPad>>(new CyPad[] {pad});
        }

        /// <summary>
        /// Parses a port and two pin bounds, then collects every pad between them inclusive. Bounds
        /// are swapped when reversed, so "P2[5:3]" yields pins 3, 4, 5 in ascending order. Any
        /// missing pad turns the whole result into a NotOnDevice error.
        /// </summary>
        private static CyRsltOrErr<IList<CyPad>> GetCollection(CyPinModel pinModel, string port, string pinStart, string pinEnd, NumberStyles style)
        {
            CyErr err = CyErr.Ok;

            int portNo;
            if (!Int32.TryParse(port, style, null, out portNo))
            {
                err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, port));
            }
            int pinStarStart;
            if (!Int32.TryParse(pinStart, style, null, out pinStarStart))
            {
                err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, pinStart));
            }
            int pinStarEnd;
            if (!Int32.TryParse(pinEnd, style, null, out pinStarEnd))
            {
                err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_InvalidFormat, pinEnd));
            }
            if (pinStarStart > pinStarEnd)
            {
                int temp = pinStarStart;
                pinStarStart = pinStarEnd;
                pinStarEnd = temp;
            }

            var ret = new List<CyPad>();
            for (int pinNo = pinStarStart; pinNo <= pinStarEnd; pinNo++)
            {
                CyPad pad = pinModel.PinPackage.GetPad(portNo, pinNo);
                if (pad == null)
                {
                    err = new CyErr(String.Format(ralrilor.InvalidPinAssignment_NotOnDevice, portNo, pinNo));
                }
                // The null pad is still added, but because err is set the list is discarded and
                // only the error is returned.
                ret.Add(pad);
            }       
            

            if (!err.IsOk)
            {
                return new CyRsltOrErr<IList<CyPad>>(err);
            }

            return new CyRsltOrErr<IList<CyPad>>(ret);
        }

        #endregion


        /// <summary>
        /// A null comparand sorts before this one. Otherwise pads are compared position by
        /// position, and the first difference decides. When one list is a prefix of the other, the
        /// shorter sorts first.
        /// </summary>
        public int CompareTo(CyPadCollection other)
        {
            if (other == null)
            {
                return 1;
            }

            for (int i = 0; i < m_pads.Count && i < other.m_pads.Count; i++)
            {
                int comp = m_pads[i].CompareTo(other.m_pads[i]);
                if (comp != 0)
                {
                    return comp;
                }
            }

            return m_pads.Count.CompareTo(other.m_pads.Count);
        }
    }
}
