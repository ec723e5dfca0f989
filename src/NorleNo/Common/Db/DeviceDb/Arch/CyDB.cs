/*
 * CyDB holds the state shared by one run: a name manager, master and entity property sets,
 * optional chip and package property sets, an optional RTL design and mapped design, a control
 * file with its log, and the options. The public constructor creates the name manager first and
 * then looks up the entity name and the chip and package selections through it. Initialize stores
 * the options and may stop early on a module argument. AssertValid, Print and ItemCount each visit
 * the name manager and then only the designs that are present. DralaLixRtl.Init attaches an RTL
 * design through the RtlDesign setter.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

#pragma warning disable 1591

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    //
    // CyDB states types.
    //
    [CyTypeMapper, CySerializable(Version = 1), Guid("D7617D73-FFB2-4ffc-9C35-73BE8DA1BD37")]
    public class CyDB : CyLogObject
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ar"></param>
        protected CyDB(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CyDB()
        {
            // The name manager must be created before the name lookups below, because they go
            // through the NameMgr property and would fail on a null manager.
            m_nameMgr = new CyNameMgr();

            // The master and entity property sets are created here because AssertValid and the
            // VERBOSE print call into them without a null check.
            m_masterPropSet = new CyPropSet();
            m_entityPropSet = new CyPropSet();

            // The control file and its log stay null until a subclass sets them through the
            // protected ControlFile and ControlFileLog setters.
            m_controlFile = null;

            // Both designs start unset, and every reader in this class checks for null before
            // using them. Building a DralaLixRtl assigns RtlDesign.
            m_rtlDesign = null;
            m_mappedDesign = null;

            // Options stays null until Initialize runs, so the Options property returns null
            // before that call.
            m_options = null;

            // initialize the DB with devices specific information.
            m_chipPropSet = null;
            // The chip and package property sets stay null here, and Print lists them only when
            // they are non-null.
            m_pkgPropSet = null;

            // The entity name starts as the name manager's entry for an empty string. The
            // EntityName setter can replace it.
            m_entityName = NameMgr.FindName("");

            // Both selections start as the name "none". Print casts them to string for output.
            m_chipSelected = NameMgr.FindName("none");
            m_pkgSelected = NameMgr.FindName("none");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Initialize the database from options
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public bool Initialize(CyOptions options)
        {
            // The options are stored before the check, so Options is set even when Initialize
            // returns false.
            m_options = options;


            // If the "db" module has a non-null "throwup" argument, DBThrowUp is called with the
            // current app's message manager and executable name, and the method returns false.
            // Otherwise it returns true.
            if (options.GetModuleArg("db", "throwup") != null)
            {
                CyApp app = CyApp.GetCurrentApp();
                ddb.DBThrowUp(app.MessageManager, app.ExecutableName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate class internal consistency.
        /// </summary>
        public override void AssertValid()
        {
            // The name manager is always checked. The designs are checked only when present, and
            // the two property sets are checked last.
            NameMgr.AssertValid();

            if (RtlDesign != null)
            {
                RtlDesign.AssertValid();
            }

            if (MappedDesign != null)
            {
                MappedDesign.AssertValid();
            }


            m_masterPropSet.AssertValid();
            m_entityPropSet.AssertValid();
        }

        /// <summary>
        /// Print the contents of the class.
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="style"></param>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            // This leading indent is written once at every level, even for a level the switch does
            // not handle. VERBOSE and TERSEST then write their own indent before their first line.
            CyPrintStyle.PrintIndent(dst, style);
            // VERBOSE prints the names, property sets, designs, name manager and total. TERSE and
            // TERSE_MEM print the name manager, designs and total. TERSEST prints only the total.
            switch (style.Level)
            {
                case CyPrintStyleLevel.VERBOSE:
                    {
                        CyPrintStyle.PrintIndent(dst, style);
                        // Each CyName is cast to string for printing.
                        dst.WriteLine("Entity Name:      " + ((string)m_entityName));
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("Chip Selected:    " + ((string)m_chipSelected));
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("Packaged Selected: " + ((string)m_pkgSelected));

                        CyPrintStyle.PrintIndent(dst, style);
                        dst.Write("Database Property Set =");
                        m_masterPropSet.Print(dst, style);

                        CyPrintStyle.PrintIndent(dst, style);
                        dst.Write("Entity Property Set =");
                        m_entityPropSet.Print(dst, style);

                        // The chip and package property sets are optional, so each is printed only
                        // when it is set.
                        if (m_chipPropSet != null)
                        {
                            CyPrintStyle.PrintIndent(dst, style);
                            dst.Write("Chip Property Set =");
                            m_chipPropSet.Print(dst, style);
                        }
                        if (m_pkgPropSet != null)
                        {
                            CyPrintStyle.PrintIndent(dst, style);
                            dst.Write("Package Property Set =");
                            m_pkgPropSet.Print(dst, style);
                        }

                        // Each design is printed under its own header with the indent raised by
                        // one. The indent is lowered again afterwards, so the lines that follow
                        // return to the outer indent.
                        if (RtlDesign != null)
                        {
                            CyPrintStyle.PrintHeader(dst, style, "RTL Design");
                            style.IncrIndent();
                            RtlDesign.Print(dst, style);
                            style.DecrIndent();
                        }
                        if (MappedDesign != null)
                        {
                            CyPrintStyle.PrintHeader(dst, style, "Mapped Design");
                            style.IncrIndent();
                            MappedDesign.Print(dst, style);
                            style.DecrIndent();
                        }
                        dst.WriteLine();

                        NameMgr.Print(dst, style);

                        CyPrintStyle.PrintIndent(dst, style);
                        // The total comes from ItemCount: the name manager's count plus the count
                        // of each design that is present.
                        dst.WriteLine("TotalItemCount(Database) = " + ItemCount);
                        break;
                    }

                case CyPrintStyleLevel.TERSE:
                case CyPrintStyleLevel.TERSE_MEM:
                    {
                        // In the terse levels the name manager is printed before the designs,
                        // while VERBOSE prints it after them.
                        NameMgr.Print(dst, style);
                        if (RtlDesign != null)
                        {
                            CyPrintStyle.PrintHeader(dst, style, "RTL Design");
                            style.IncrIndent();
                            RtlDesign.Print(dst, style);
                            style.DecrIndent();
                        }
                        if (MappedDesign != null)
                        {
                            CyPrintStyle.PrintHeader(dst, style, "Mapped Design");
                            style.IncrIndent();
                            MappedDesign.Print(dst, style);
                            style.DecrIndent();
                        }
                        dst.WriteLine();

                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(Database) = " + ItemCount);
                        break;
                    }
                case CyPrintStyleLevel.TERSEST:
                    {
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(Database) = " + ItemCount);
                        break;
                    }
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Options returns whatever Initialize stored, or null before Initialize has run.
        /// </summary>
        public CyOptions Options
        {
            get { return m_options; }
        }

        /// <summary>
        /// Get the total Item count for this design.
        /// </summary>
        private int ItemCount
        {
            get
            {
                // The fields are null-checked but read through their properties, which return the
                // same fields. For example, a name count of 10, an RTL design of 40 and no mapped
                // design give 50.
                int sum = 0;
                sum += NameMgr.ItemCount;
                if (m_rtlDesign != null)
                {
                    sum += RtlDesign.ItemCount;
                }
                if (m_mappedDesign != null)
                {
                    sum += MappedDesign.ItemCount;
                }

                return sum;
            }
        }

        #endregion Properties

        #region Fields and Members

        private CyNameMgr m_nameMgr;
        private CyPropSet m_masterPropSet;
        private CyName m_entityName;
        private CyPropSet m_entityPropSet;
        /// <summary>
        /// The control file and its log carry CyNonSerializable, unlike the other fields of this
        /// class.
        /// </summary>
        [CyNonSerializable]
        private CyControlFile m_controlFile;
        [CyNonSerializable]
        private ICyControlFileLog m_controlFileLog;
        private DralaLixRtl m_rtlDesign;
        private DralaLixMapped m_mappedDesign;


        private CyName m_chipSelected;
        private CyName m_pkgSelected;

        private CyPropSet m_chipPropSet;
        private CyPropSet m_pkgPropSet;

        private CyOptions m_options;

        /// <summary>
        /// PARSE is 0 and each later member counts up by one, ending at REPORT = 10.
        /// </summary>
        public enum PhaseType
        {
            PARSE = 0,
            MAP,
            ANALOGPLACE,
            ANALOGROUTE,
            ANALOGGENERATE,
            PLACE,
            ROUTE,
            GENERATE,
            VERIFY,
            TIMING,
            REPORT
        };
        #endregion Fields and Members
        #region Properties

        /// <summary>
        /// Get name manager
        /// </summary>
        public CyNameMgr NameMgr
        {
            get { return m_nameMgr; }
        }

        /// <summary>
        /// The entity name for hierarchical designs.
        /// </summary>
        public CyName EntityName
        {
            get { return m_entityName; }
            // The setter lets callers replace the entity name that was looked up in the
            // constructor.
            set { m_entityName = value; }
        }

        /// <summary>
        /// Entity specific data that needs to be passed back to the host app.
        /// </summary>
        public CyPropSet EntityPropSet
        {
            // The property has no setter, so callers change the entity data in place on the
            // returned set.
            get { return m_entityPropSet; }
        }

        /// <summary>
        /// Rtl Design
        /// </summary>
        public DralaLixRtl RtlDesign
        {
            get { return m_rtlDesign; }
            // DralaLixRtl.Init assigns this during construction, replacing any RTL design set
            // before.
            set { m_rtlDesign = value; }
        }

        public DralaLixMapped MappedDesign
        {
            get { return m_mappedDesign; }
            set { m_mappedDesign = value; }
        }

        /// <summary>
        /// control file currently associated with the DB
        /// </summary>
        public CyControlFile ControlFile
        {
            get { return m_controlFile; }
            // Only subclasses can attach a control file or log. The public surface can only read
            // them.
            protected set { m_controlFile = value; }
        }

        /// <summary>
        /// control file log currently associated with the DB
        /// </summary>
        public ICyControlFileLog ControlFileLog
        {
            get { return m_controlFileLog; }
            protected set { m_controlFileLog = value; }
        }

        #endregion Properties
    };
};
