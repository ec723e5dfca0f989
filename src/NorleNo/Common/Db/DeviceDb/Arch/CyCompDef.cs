using System;
using System.Diagnostics;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// CyCompDef defines an internal component type. This is like defining
    /// a "refdes" in a schematic, where "compDef" refers to an entity that
    /// contains a collection of port definitions.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name={Name}")]
    [System.Runtime.InteropServices.Guid("60635CA3-11D9-4567-B85D-6FF6EF17987E")]
    [CyTypeMapper]
    [CySerializable(Version = 1u)]
    public class CyCompDef : IComparable<CyCompDef>, IComparable<string>
    {
        #region Constructor(s)

        /// <summary>
        /// Primary construction.
        /// </summary>
        /// <param name="design"></param>
        /// <param name="name"></param>
        /// <param name="isGenerated">True if this comp needs to be as generated artifact.</param>
        /// <remarks>
        /// There is no problem with referring to the design for registration.
        /// We just need to be careful when deserializing...
        /// </remarks>
        public CyCompDef(DralaLix design, string name, bool isGenerated)
        {
            // Fields are set before registration so the manager sees a complete name when it
            // inserts this definition.
            m_isGenerated = isGenerated;
            m_name = name;
            m_portDefs = new CyVector<CyPortDef>();
            // Every definition registers itself with the design's manager on construction;
            // creating two with the same name inserts both.
            design.CompDefMgr.pvt_Insert(this);
        }

        /// <summary>
        /// A very common use case in where we call the primary case with isGenerated = false.
        /// </summary>
        protected CyCompDef(DralaLix design, string name)
            : this(design, name, false)
        {
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archiver used for all fields.</param>
        protected CyCompDef(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        #endregion

        #region Public Members (non-virtual)

        /// <summary>
        /// Returns name.
        /// </summary>
        public string Name { get { return m_name; } }

        /// <summary>
        /// Adds one port definition. Returns it in case we were lazy and want to
        /// chain commands.
        /// </summary>
        /// <param name="name">Name of port. For ports that kvetch about declared
        /// width, the name should be related to what ever the 'fortran/verilog' is.</param>
        /// <param name="dir">Direction of port.</param>
        /// <param name="sigType">The type of signal that this port can accept.</param>
        public CyPortDef AddPortDef(string name, CyDirection dir, CySignalType sigType)
        {
            return AddPortDef(name, dir, null, 0, sigType);
        }

        /// <summary>
        /// Overload of AddPortDef for when the width is wide.
        /// </summary>
        /// <param name="name">Name of port. For ports that kvetch about declared
        /// width, the name should be related to what ever the 'fortran/verilog' is.</param>
        /// <param name="dir">Direction of port.</param>
        /// <param name="widthName">If width is variable (eg, multiplied
        ///     according to the 'width' param), then this param specifies
        ///     the name of the variable/generic. We strongly encourage the
        ///     use of variable/symbolic width.</param>
        /// <param name="sigType">The type of signal that this port can accept.</param>
        public CyPortDef AddPortDef(string name, CyDirection dir, string widthName, CySignalType sigType)
        {
            return AddPortDef(name, dir, widthName, 0, sigType);
        }

        /// <summary>
        /// Actual implementation of AddPortDef. See overloads for semantics.
        /// </summary>
        /// <param name="name">Name of port. For ports that kvetch about declared
        /// width, the name should be related to what ever the 'fortran/verilog' is.</param>
        /// <param name="dir">Direction of port.</param>
        /// <param name="widthName">If width is variable (eg, multiplied
        ///     according to the 'width' param), then this param specifies
        ///     the name of the variable/generic. We strongly encourage the
        ///     use of variable/symbolic width.</param>
        /// <param name="fixedWidth">Width parameter (from class CyWidth)
        ///     that defines the port's width if it is fixed (i.e. not
        ///     variable).</param>
        /// <param name="sigType">The type of signal that this port can accept.</param>
        public CyPortDef AddPortDef(string name, CyDirection dir, string widthName, int fixedWidth, CySignalType sigType)
        {
            // The port inherits this definition's generated flag so generated components get
            // generated ports.
            CyPortDef portDef = new CyPortDef(name, dir, widthName, fixedWidth, IsGenerated, sigType);
            // Order of addition is preserved and is the order printed and returned by PortDefs.
            m_portDefs.Add(portDef);
            return portDef;
        }

        /// <summary>
        /// Returns a previously added port definition. Returns null if not found.
        /// </summary>
        /// <param name="widePort">Name of port to find.</param>
        /// <returns>Returns previously added port definition or null if no match found.</returns>
        public CyPortDef GetPortDef (string widePort)
        {
            // 1) Map-based lookup, 2) Linear/Binary-based lookup, or, 3) this
            // style of 'brute' force search.

            foreach (CyPortDef portDef in PortDefs)
            {
                // Linear, case-sensitive match; with duplicate names the first declared port wins.
                if (portDef.Name == widePort)
                    return portDef;
            }
            return null;
        }

        /// <summary>
        /// Overloaded helper to GetPortDef.
        /// </summary>
        /// <param name="widePort">Name of port to find.</param>
        /// <returns>Returns previously added port definition or null if no match found.</returns>
        public CyPortDef GetPortDef (CyName widePort)
        {
            return GetPortDef((string)widePort);
        }
        
        /// <summary>
        /// Returns ports definitions in order of declaration.
        /// </summary>
        public CyVector<CyPortDef> PortDefs
        {
            get { return m_portDefs; }
        }

        /// <summary>
        /// Prints.
        /// </summary>
        /// <param name="tw">Destionation of print.</param>
        /// <param name="style">Style parameters.</param>
        public void Print(TextWriter tw, CyPrintStyle style)
        {
            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine("ENTITY " + Name);

            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine("PORT (");
            // Separator is empty before the first port, so ports are joined by ";\n" with none
            // trailing.
            string sep = "";

            style.IncrIndent();
            foreach (CyPortDef portdef in PortDefs)
            {
                tw.Write(sep);
                portdef.Print(tw, style);
                sep = ";\n";
            }
            style.DecrIndent();

            // Ends the last port line, which the loop left unterminated.
            tw.Write("\n");

            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine(");");

            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine("END " + Name + ";");
        }

        /// <summary>
        /// Returns true if this comp is generated.
        /// </summary>
        public bool IsGenerated
        {
            get { return m_isGenerated; }
        }

        public override String ToString()
        {
            return Name;
        }

        #endregion

        #region IComparable Implementation

        public int CompareTo(CyCompDef other)
        {
            // A null other sorts before this definition.
            if (Object.ReferenceEquals(other, null))
                return 1;

            // Ordinal-insensitive default string comparison; the manager's tree relies on this
            // ordering by name.
            return Name.CompareTo(other.Name);
        }

        public int CompareTo(string other)
        {
            return Name.CompareTo(other);
        }
        #endregion

        #region Private Members
        private string                      m_name;
        private CyVector<CyPortDef>         m_portDefs;
        private readonly bool               m_isGenerated;

        #endregion
   }    
}
