using System;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Component manager. Tracks all component instances in the design.
    /// </summary>
    [System.Runtime.InteropServices.Guid("B0AA0F7B-056F-4116-B1F8-3428C22DCE62")]
    [CyTypeMapper]
    [CySerializable(Version = 1u)]
    public class CyCompMgr : IEnumerable<CyComp>
    {
        #region Constructors

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCompMgr(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }

        /// <summary>
        /// Normal constructor.
        /// </summary>
        public CyCompMgr(DralaLix design)
        {
            m_design = design;
            m_compsByName = new CyDictionary<string, CyComp>();
            m_compsByCompDefName = new CyDictionary<string, CyVector<CyComp>>();
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Locates a component by name and returns it; if the component does not exist, null is returned.
        /// </summary>
        /// <param name="name">Name of component.</param>
        /// <returns>Component with given name.</returns>
        public CyComp Locate(CyName name)
        {
            return Locate(name.Value);
        }

        /// <summary>
        /// Locates a component by name and returns it; if the component does not exist, null is returned.
        /// </summary>
        /// <param name="name">Name of component.</param>
        /// <returns>Component with given name.</returns>
        public CyComp Locate(string name)
        {
            CyComp comp;
            // A missing name leaves comp null, so the method returns null instead of throwing.
            m_compsByName.TryGetValue(name, out comp);
            if (comp != null)
                return comp;
            return null;
        }

        /// <summary>
        /// Replaces the signal 'from' with signal 'to' on every component
        /// in the design where the optional parameter insOnly==true. Normally,
        /// the replacement is made only in *ins structures. However, there
        /// there are situations where all references to a signal need
        /// to be updated.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="insOnly"></param>
        public void ReplaceSignal(CySignal from, CySignal to, bool insOnly)
        {
            foreach (CyComp comp in m_compsByName.Values)
            {
                comp.ReplaceSignal(from, to, insOnly);
            }
        }

        /// <summary>
        /// Replaces all usages of signal 'from' with 'to' except in all
        /// *Ins structures.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void ReplaceSignal(CySignal from, CySignal to)
        {
            // This overload passes insOnly true, which restricts replacement to the ins structures
            // despite its summary.
            ReplaceSignal(from, to, true);
        }

        /// <summary>
        /// Asserts that object is valid.
        /// </summary>
        public void AssertValid()
        {
        }

        /// <summary>
        /// Prints.
        /// </summary>
        /// <param name="dst">Output writer.</param>
        /// <param name="style">Print style.</param>
        public void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintHeader(dst, style, "Components");
            CyCompDefMgr compDefMgr = m_design.CompDefMgr;

            CyPrintStyleLevel level = style.Level;
            switch (level)
            {
                case CyPrintStyleLevel.SHORT:
                case CyPrintStyleLevel.VERBOSE:
                    {
                        foreach (CyComp comp in m_compsByName.Values)
                        {
                            comp.Print(dst, style);
                            dst.WriteLine();
                        }

                        dst.WriteLine();
                        // Tallies iterate definitions in name order, printing zero for definitions
                        // with no instances.
                        foreach (CyCompDef compDef in compDefMgr)
                        {
                            CyPrintStyle.PrintIndent(dst, style);
                            dst.WriteLine("Count(" + compDef.Name + ") = " + GetCompTallyFor(compDef));
                        }
                        dst.WriteLine();
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(Components) = " + this.ItemCount);
                    }
                    break;
                case CyPrintStyleLevel.MEDIUM:
                    {
                        foreach (CyCompDef compDef in compDefMgr)
                        {
                            CyPrintStyle.PrintIndent(dst, style);
                            dst.WriteLine("Count(" + compDef.Name + ") = " + GetCompTallyFor(compDef));
                        }

                        dst.WriteLine();
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(Components) = " + this.ItemCount);
                    }
                    break;
                case CyPrintStyleLevel.TERSE:
                    {

                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(Components) = " + this.ItemCount);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Cleans up Eqns with an 'x' port that has been enhanced to have an explicit width.
        /// </summary>
        public void CleanUpEqnsPorts()
        {
            foreach (CyComp comp in m_compsByName.Values)
            {
                comp.CleanUpEqnsPorts();
            }
        }

        /// <summary>
        /// Returns number of items.
        /// </summary>
        public int ItemCount
        {
            get { return m_compsByName.Count; }
        }

        /// <summary>
        /// Returns number of components of the given comp def.
        /// </summary>
        public int GetCompTallyFor(CyCompDef compDef)
        {
            return GetCompTallyFor(compDef.Name);
        }

        /// <summary>
        /// Returns number of components of the named comp def.
        /// </summary>
        public int GetCompTallyFor(string compDefName)
        {
            CyVector<CyComp> count;
            // Definitions with no live instances have no entry, so the tally is zero rather than
            // an error.
            if (!m_compsByCompDefName.TryGetValue(compDefName, out count))
                return 0;
            return count.Count;
        }
        #endregion Public Methods

        #region IEnumerable

        /// <summary>
        /// Returns an enumerator to iterate through every component in the design.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<CyComp> GetEnumerator()
        {
            return m_compsByName.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable

        #region Internal Methods

        internal void pvt_AttachControlFileAttributes(CyComp comp)
        {
            CyControlFile.SearchRslt result = new CyControlFile.SearchRslt();
            CyControlFile cf = m_design.DB.ControlFile;
            CyNameMgr nm = m_design.DB.NameMgr;

            // Looks up control-file attribute lines matching this component's name under the
            // "label" kind.
            cf.Match(result, comp.Name.Value, "label", false);

            for (int i = 0; i < result.Count; ++i)
            {
                bool debugIsDifferent = false;
                CyControlFileAttributeLine debugAttrLine = result[i];
                CyName valueName = nm.FindName(debugAttrLine.Name);
                CyName stringValue;
                CyPropSet propSet = comp.PropSet;
                CyProp prop;
                int intValue;

                switch (debugAttrLine.Attr)
                {
                    case CyControlFileAttributeLine.AttrType.Enum:
                        intValue = debugAttrLine.GetIntEnumValue(cf);
                        prop = propSet.Locate(valueName);
                        // A change is any missing property, a property of another type, or a
                        // different int value; it only drives the verbose report.
                        if (prop == null || (!prop.IsType<int>() || prop.GetAs<int>() != intValue))
                        {
                            debugIsDifferent = true;
                        }
                        // An existing string property of the same name is removed so the enum
                        // value replaces it as an int.
                        if (prop != null && prop.IsType<String>())
                        {
                            // Destroy the existing string attribute
                            propSet.Destroy(prop);
                        }
                        propSet.Insert(valueName, intValue);
                        // Marks the rule as used, presumably so unused rules can be reported
                        // elsewhere.
                        cf.FlagAppliedAttribute(debugAttrLine.Pattern);
                        break;
                    case CyControlFileAttributeLine.AttrType.String:
                        stringValue = nm.FindName(debugAttrLine.StringValue);
                        prop = propSet.Locate(valueName);

                        if (prop == null || (!prop.IsType<string>() || prop.GetAsString() != (string)stringValue))
                        {
                            debugIsDifferent = true;
                        }
                        // Inserted even when unchanged; the value is stored as an interned name.
                        propSet.Insert(valueName, stringValue);
                        cf.FlagAppliedAttribute(debugAttrLine.Pattern);
                        break;
                    case CyControlFileAttributeLine.AttrType.Integer:
                        intValue = debugAttrLine.IntValue;

                        prop = propSet.Locate(valueName);
                        if (prop == null || (!prop.IsType<int>() || prop.GetAs<int>() != intValue))
                        {
                            debugIsDifferent = true;
                        }
                        propSet.Insert(valueName, intValue);
                        cf.FlagAppliedAttribute(debugAttrLine.Pattern);
                        break;
                }

                // Lastly, a last minute atomic addition to tracking wether or not it's a true change when initializing properties with .attribute file.

                if (debugIsDifferent &&
                    m_design != null &&
                    m_design.DB != null &&
                    m_design.DB.Options != null &&
                    m_design.DB.Options.VerboseLevel >= 3)
                {
                    string type = null;
                    string pattern = debugAttrLine.Pattern;
                    string attributeName = debugAttrLine.Name;
                    string instanceName = comp.Name.Value;

                    // Any other match kind leaves type null in the report.
                    switch (debugAttrLine.Match)
                    {
                        case (CyControlFileAttributeLine.MatchType.Exact):
                            type = "FIXEDATTRIBUTE";
                            break;
                        case (CyControlFileAttributeLine.MatchType.Case):
                            type = "CSATTRIBUTE";
                            break;
                        case (CyControlFileAttributeLine.MatchType.NoCase):
                            type = "ATTRIBUTE";
                            break;
                        default:
                            break;
                    }

                    CyApp tmp = CyApp.GetCurrentApp();
                    ddb.SetAttributeFromRule(tmp.MessageManager, tmp.ExecutableName, type, pattern, attributeName, instanceName);
                }
            }
        }

        internal void pvt_Insert(CyComp comp)
        {
            // Throws on a duplicate component name, before any other index is touched.
            m_compsByName.Add((string)comp.Name, comp);

            CyVector<CyComp> cVec;
            // Creates the per-definition list on first use so GetCompTallyFor can count instances.
            if (!m_compsByCompDefName.TryGetValue(comp.CompDef.Name, out cVec))
                m_compsByCompDefName[comp.CompDef.Name] = cVec = new CyVector<CyComp>();

            cVec.Add(comp);

            // Attributes are attached after indexing, only when a control file is loaded.
            if (m_design.DB.ControlFile != null)
            {
                pvt_AttachControlFileAttributes(comp);
            }
        }

        internal void pvt_Remove(CyComp comp)
        {
            m_compsByName.Remove((string)comp.Name);

            CyVector<CyComp> vec;
            if (m_compsByCompDefName.TryGetValue(comp.CompDef.Name, out vec))
            {
                // The list is dropped rather than left empty, keeping the tally rule that absent
                // means zero.
                if (vec.Count > 1)
                    vec.Remove(comp);
                else
                    m_compsByCompDefName.Remove(comp.CompDef.Name);
            }

            // Cleanup runs after the component is out of both indexes.
            comp.CleanUpAfterRemove();
        }

        #endregion

        #region Private Members

        private readonly DralaLix m_design;
        private CyDictionary<string, CyComp> m_compsByName;
        private CyDictionary<string, CyVector<CyComp>> m_compsByCompDefName;

        #endregion
    }
}
