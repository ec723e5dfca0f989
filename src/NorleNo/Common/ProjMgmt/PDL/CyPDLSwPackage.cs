/*
 * Gives a software package a fixed identity made of eight fields: class, bundle, group, API
 * version, sub, version, variant and vendor, plus a free-text description. The fields are filled
 * either from a bundle and component descriptor or directly from strings. SerializeableString
 * joins the eight fields with colons, and Parse splits such a string back into a package. Equality
 * and hashing go through that same string, so the description never affects whether two packages
 * match.
 */
using NorleNo.Common.Base;
using System;

namespace NorleNo.Common.ProjMgmt.PDL
{
    [System.Diagnostics.DebuggerDisplay("{SerializeableString}")]
    public class CyPdlSwPackage : IComparable<CyPdlSwPackage>
    {
        private const char SEPARATOR_CHAR = ':';
        public readonly string CClass;
        public readonly string CBundle;
        public readonly string CGroup;
        public readonly string CApiVersion;
        public readonly string CSub;
        public readonly string CVariant;
        public readonly string CVersion;
        public readonly string CVendor;
        public readonly string Description;

        public CyPdlSwPackage(ObnoVik.BundleType bundle, ObnoVik.BundleType.ComponentType compType)
        {
            // With a bundle, class, version and vendor come from the bundle. Without one, they are
            // read from the component only if it is also an ObnoVik.ComponentType, and otherwise
            // they stay null.
            if (bundle != null)
            {
                this.CBundle = bundle.CBundle;
                if (bundle.CClass != null) this.CClass = bundle.CClass.Value;
                if (bundle.CVersion != null) this.CVersion = bundle.CVersion.Value;
                if (bundle.CVendor != null) this.CVendor = bundle.CVendor;
            }
            else
            {
                var ct = (object)compType as ObnoVik.ComponentType;
                this.CBundle = null;
                if (ct != null)
                {
                    if (ct.CClass != null) this.CClass = ct.CClass.Value;
                    if (ct.CVersion != null) this.CVersion = ct.CVersion.Value;
                    if (ct.CVendor != null) this.CVendor = ct.CVendor;
                }
            }

            // Group, API version, sub, variant and description are always read from compType,
            // whichever branch ran above.
            if (compType.CGroup != null) this.CGroup = compType.CGroup.Value;
            if (compType.CApiVersion != null) this.CApiVersion = compType.CApiVersion.Value;
            if (compType.CSub != null) this.CSub = compType.CSub.Value;
            if (compType.CVariant != null) this.CVariant = compType.CVariant.Value;
            this.Description = compType.Description;
        }

        /// <summary>
        /// This constructor keeps each argument exactly as given, including nulls, and Parse relies
        /// on it to rebuild a package from its pieces.
        /// </summary>
        internal CyPdlSwPackage(string cclass, string cbundle, string cgroup, string cApiVer, string cSub, string cversion, string cVariant, string cVendor, string description = null)
        {
            this.CClass = cclass;
            this.CBundle = cbundle;
            this.CGroup = cgroup;
            this.CApiVersion = cApiVer;
            this.CSub = cSub;
            this.CVersion = cversion;
            this.CVariant = cVariant;
            this.CVendor = cVendor;
            this.Description = description;
        }

        /// <summary>
        /// Pack this object into a string that can be stored locally and parsed-back again later.
        /// Note that the description is not serialized and retrieved.
        /// </summary>
        public string SerializeableString
        {
            get
            {
                // Null fields format as empty text, so a package with class "Device", vendor "V"
                // and every other field null becomes "Device:::::::V", with seven separators.
                return string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}",
                    CyPdlSwPackage.SEPARATOR_CHAR,
                    this.CClass, this.CBundle, this.CGroup, this.CApiVersion, this.CSub, this.CVersion, this.CVariant, this.CVendor);
            }
        }

        /// <summary>
        /// This is re-assembling an object that has been packed by calling SerializeableString on this object
        /// in a previous time.
        /// </summary>
        public static CyRsltOrErr<CyPdlSwPackage> Parse(string value)
        {
            // Splitting a string written by SerializeableString gives exactly eight pieces. This
            // holds only if no field itself contains the separator character; otherwise the count
            // check fails and an error is returned.
            var bits = value.Split(new char[] { CyPdlSwPackage.SEPARATOR_CHAR });
            if ((bits.Length == 8))
            {
                try
                {
                    for (int i = 0; i < bits.Length; i++)
                    {
                        // Empty pieces become null again, so after a round trip an empty field and
                        // a null field cannot be told apart.
                        if (bits[i] == string.Empty) bits[i] = null;
                    }
                    var pkg = new CyPdlSwPackage(
                        bits[0], bits[1], bits[2], bits[3], bits[4], bits[5], bits[6], bits[7]);

                    return new CyRsltOrErr<CyPdlSwPackage>(pkg);
                }
                catch (Exception ex)
                {
                    return new CyRsltOrErr<CyPdlSwPackage>(
                        new CyErr(ex, "Unable to parse Saved PDL Software Package"));
                }
            }

            return new CyRsltOrErr<CyPdlSwPackage>(
                new CyErr("Unable to parse Saved PDL Software Package '{0}'", value));
        }

        public static bool operator ==(CyPdlSwPackage a, CyPdlSwPackage b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b)) return true;
            // If one is null, but not both, return false.
            if ((object)a == null) return false;
            // Once a has been found to be non-null, CompareTo handles the case where b is null.
            return (a.CompareTo(b) == 0);
        }
        public static bool operator !=(CyPdlSwPackage a, CyPdlSwPackage b) { return !(a == b); }
        /// <summary>
        /// Equals goes through the == operator, so it compares the serialized strings, and any
        /// object that is not a CyPdlSwPackage is treated as null.
        /// </summary>
        public override bool Equals(object obj) { return this == obj as CyPdlSwPackage; }
        public override int GetHashCode() { return this.SerializeableString.GetHashCode(); }

        #region IComparable<CyPDLSwPackage> Members

        /// <summary>
        /// Returns 0 only when both serialized strings are identical, which makes it usable as an
        /// equality test.
        /// </summary>
        public int CompareTo(CyPdlSwPackage other)
        {
            if (other == null) return -1;
            if (this.SerializeableString == other.SerializeableString) return 0;
            return -1;
        }
        #endregion

    }
}
