using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Derives from MarshalByRefObject directly, not CyAutoMarshalByRefObject, so it supplies its
    /// own lifetime override below.
    /// </summary>
    [Serializable]
    public class CyAutoGdeSymbolCatalogPlacementInfo : MarshalByRefObject
    {
        /// <summary>
        /// The placement of this catalog symbol within the Catalog tree
        /// </summary>
        public readonly string CatalogPlacement;

        /// <summary>
        /// The BDF script used to retrieve default values for an inserted
        /// symbol's CyGetValue expression parameters
        /// </summary>
        public readonly IEnumerable<KeyValuePair<string, string>> Parameters;

        /// <summary>
        /// This constructor is required to have a correct initialization
        /// of CatalogSymbol. If initialized with this constructor, then
        /// all of the Parameters will be initially set to an empty (non-null!)
        /// Dictionary&lt;string,string>, which will later be passed to
        /// an instance of the class which extends CyAutoSymbolPaletteSymbol.
        /// </summary>
        /// <param name="catalogPlacement"></param>
        public CyAutoGdeSymbolCatalogPlacementInfo(string catalogPlacement)
            : this(catalogPlacement, new Dictionary<string, string>())
        {

        }

        public CyAutoGdeSymbolCatalogPlacementInfo(string catalogPlacement,
            Dictionary<string, string> parameters)
        {
            this.CatalogPlacement = catalogPlacement;
            // Copies the dictionary so later edits by the caller do not change this placement;
            // null parameters throw.
            this.Parameters = new Dictionary<string, string>(parameters);
        }

        /// <summary>
        /// Returning null gives the remote object an infinite lease, so it is never collected while
        /// a proxy still points to it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// No lifetime override here, so the default remoting lease applies.
    /// </summary>
    public class CyAutoGdeCustomContextMenuInfo : MarshalByRefObject
    {
        //context menu item
        public readonly string Text;
        //file or URL
        public readonly string FileOrURL;
        //image path (10x10 .bmp)
        public readonly string ImagePath;
        //visibility condition
        public readonly string VisibiltyExpr;
        //enabled condition
        public readonly string EnabledExpr;
        //additional arguments
        public readonly string Arguments;

        /// <summary>
        /// arguments is optional and stays null when omitted.
        /// </summary>
        public CyAutoGdeCustomContextMenuInfo( string text, string fileOrURL, string imgPath, string visibilityExpr, string enabledExpr, string arguments = null )
        {
            Text = text;
            FileOrURL = fileOrURL;
            ImagePath = imgPath;
            VisibiltyExpr = visibilityExpr;
            EnabledExpr = enabledExpr;
            Arguments = arguments;
        }
    }

    [Serializable]
    public class CyAutoGdeGenerateVerilogInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// The target architecture for the Verilog.
        /// If 'null', then Generic Verilog will be generated.
        /// </summary>
        public readonly string Architecture;

        /// <summary>
        /// As is, this is effectively the file extension which contains
        /// encrypted verilog exported by CortexM0 and CortexM3 verilog
        /// exporters. *.v.cyvp would match the 'Family' as 'cyvp'.
        /// </summary>
        public readonly string Family;

        /// <summary>
        /// In many cases, can be ignored with the method GenerateVerilog by
        /// leaving it at 'null' or specifying 'Architecture' of 'null'.
        /// </summary>
        public readonly string PartNumber;

        /// <summary>
        /// As of 5.1, should be 'true' if we are generating UDB Verilog
        /// and 'false' if we are generating HARVARD Verilog.  This is intended
        /// to remain 'true' if the architecture is 'null.'
        /// </summary>
        public readonly bool IsGeneric = true;

        public CyAutoGdeGenerateVerilogInfo(string arch, string family, string partNumber)
        {
            // An empty string counts the same as null, so both produce generic Verilog.
            this.IsGeneric = string.IsNullOrEmpty(arch);
            this.Architecture = arch;
            this.Family = family;
            this.PartNumber = partNumber;
        }

        public CyAutoGdeGenerateVerilogInfo(string arch, string family)
            : this(arch, family, null)
        {
        }

        public CyAutoGdeGenerateVerilogInfo(string arch)
            : this(arch, null, null)
        {
            // Repeats what the chained constructor already set; the result is the same.
            this.IsGeneric = string.IsNullOrEmpty(arch);
            this.Architecture = arch;
        }

        public CyAutoGdeGenerateVerilogInfo()
            : this(null /*arch*/, null /*family*/, null /*partnumber*/)
        {
        }
    } // CyAutoGdeGenerateVerilogInfo

    [Serializable]
    public class CyAutoGdeParamDefInfo : CyAutoMarshalByRefObject
    {
        private string m_paramDefName;
        private CyAutoGdeParamType m_type;
        private ICyAutoGdeEnumType m_enumType;
        /// <summary>
        /// Use this constructor for every type except Enum and Error; the Enum constructor below
        /// must supply the enum type.
        /// </summary>
        public CyAutoGdeParamDefInfo(bool isFormal, string name, CyAutoGdeParamType type, string defaultExpr)
            : this(isFormal, name, type, null, defaultExpr)
        {
            // The checks run after the chained constructor, so a rejected call has already built a
            // full object before throwing.
            if (type == CyAutoGdeParamType.Error)
                throw new ArgumentException("'type' cannot be set to Error.");

            if (type == CyAutoGdeParamType.Enum)
                throw new ArgumentException("'type' cannot be set to Enum with this constructor.");
        }

        public CyAutoGdeParamDefInfo(bool isFormal, string name, ICyAutoGdeEnumType type, string defaultExpr)
            : this(isFormal, name, CyAutoGdeParamType.Enum, type, defaultExpr)
        {
            // The null check also runs after chaining, so the Enum type is set before the argument
            // is rejected.
            if (type == null)
                throw new ArgumentNullException("type");
        }

        private readonly List<CyAutoGdeParamValidator> m_validators = new List<CyAutoGdeParamValidator>();

        private CyAutoGdeParamDefInfo(bool isFormal, string name, CyAutoGdeParamType type, ICyAutoGdeEnumType enumType, string defaultExpr)
        {
            this.IsFormal = isFormal;
            this.ParamDefName = name;
            this.m_type = type;
            this.m_enumType = enumType;
            this.DefaultExpression = defaultExpr;	// SYSBLD-247

            this.Category = "Misc";
            this.CheckRange = true;
            this.Description = "";
            this.DisplayOnHoverExpr = "false";
            this.Hardware = false;
            // Non-formal param defs are read-only by default; formal ones are editable.
            this.ReadOnlyExpr = this.IsFormal ? "false" : "true";
            this.Tab = "Basic";
        }

        /// <summary>
        /// Copies every setting and validator from an existing definition; paramDef must not be
        /// null.
        /// </summary>
        public CyAutoGdeParamDefInfo(ICyAutoGdeParamDef paramDef)
        {
            this.IsFormal = paramDef.IsFormal;
            this.ParamDefName = paramDef.ParamDefName;
            this.m_type = paramDef.Type;
            this.m_enumType = paramDef.EnumType;
            this.DefaultExpression = paramDef.DefaultExpression;
            this.Category = paramDef.Category;
            this.CheckRange = paramDef.CheckRange;
            this.Description = paramDef.Description;
            this.DisplayOnHoverExpr = paramDef.DisplayOnHoverExpr;
            this.Hardware = paramDef.Hardware;
            this.ReadOnlyExpr = paramDef.ReadOnlyExpr;
            this.Tab = paramDef.Tab;
            // VisibleExpr and ParamDefDisplayName are set only here; the other constructors leave
            // them null.
            this.VisibleExpr = paramDef.VisibleExpr;
            foreach (CyAutoGdeParamValidator validator in paramDef.Validators)
            {
                // Validators are rebuilt as new objects, so removing one from the source does not
                // affect this copy.
                AddValidator(validator.Expression, validator.ErrorMessage, validator.ErrorType);
            }
            this.ParamDefDisplayName = paramDef.DisplayName;
        }

        /// <summary>
        /// Returns whether or not the param def is formal. If it is, then users
        /// have the ability to modify the param def. If not, users of the script
        /// editor cannot modify it.
        /// </summary>
        public bool IsFormal { get; set; }

        /// <summary>
        /// The name of the param definition cannot be null.
        /// </summary>
        public string ParamDefName
        {
            get { return this.m_paramDefName; }
            set { this.m_paramDefName = value; }
        }

        /// <summary>
        /// The display name of the paramDef may be null.
        /// </summary>
        public string ParamDefDisplayName { get; set; }

        /// <summary>
        /// The param type. Setting it to non-Enum will set EnumType == null;
        /// </summary>
        public CyAutoGdeParamType Type
        {
            get { return m_type; }
            // Setting any type, including Enum, clears EnumType; set EnumType after Type when
            // defining an enum.
            set
            {
                this.m_type = value;
                this.m_enumType = null;
            }
        }

        /// <summary>
        /// if null, Type != CyAutoGdeParamType.Enum
        /// if non-null, Type == CyAutoGdeParamType.Enum
        /// </summary>
        public ICyAutoGdeEnumType EnumType
        {
            get { return m_enumType; }
            // Null clears the enum definition: an Enum Type becomes String, any other Type stays.
            set
            {
                if (value != null)
                    this.m_type = CyAutoGdeParamType.Enum;
                else if (this.m_type == CyAutoGdeParamType.Enum)
                    this.m_type = CyAutoGdeParamType.String;
                this.m_enumType = value;
            }
        }

        /// <summary>
        /// The default expression can be null for most types. For more specifics,
        /// see CyAutoGdeParamDef.SCHEME_NAME
        /// </summary>
        public string DefaultExpression { get; set; }

        /// <summary>
        /// The category to show in the component configure dialog box param tree.
        /// May be null.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Whether or not to check the range of the param being set. May be null.
        /// </summary>
        public bool CheckRange { get; set; }

        /// <summary>
        /// The description for this parameter which will be displayed when in the
        /// component configure dialog box. May be null.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The tooltip which will be displayed when in the component configure dialog box.
        /// May be null.
        /// </summary>
        public string DisplayOnHoverExpr { get; set; }

        /// <summary>
        /// Whether or not this paramDef is a real HW register.
        /// </summary>
        public bool Hardware { get; set; }

        /// <summary>
        /// Whether or not this paramDef is read only. May be null.
        /// </summary>
        public string ReadOnlyExpr { get; set; }

        /// <summary>
        /// The tab this paramDef will be displayed on when using the component parameter
        /// configuration dialog. May be null.
        /// </summary>
        public string Tab { get; set; }

        /// <summary>
        /// This expression returns a 1 or a 0 (i.e. '1' or '0') when evaluated. If the
        /// number returned is > 0, this paramDef will appear when using the component
        /// configuration dialog. The expression may be null.
        /// </summary>
        public string VisibleExpr { get; set; }

        /// <summary>
        /// Returns the read only enumerable list of validators associated with this
        /// param def.
        /// </summary>
        public IEnumerable<CyAutoGdeParamValidator> Validators
        {
            // The live list is returned, so callers who cast it can change it without going
            // through AddValidator.
            get { return m_validators; }
        }

        /// <summary>
        /// Adds a validator to this param def.
        /// </summary>
        /// <param name="expression">The validator's expression.</param>
        /// <param name="errorMsg">The error message.</param>
        /// <param name="errorType">The error type.</param>
        public CyAutoErr AddValidator(string expression, string errorMsg,
            CyAutoParamValidatorType errorType = CyAutoParamValidatorType.ERROR)
        {
            // Duplicates are allowed; adding the same expression twice gives two validators.
            m_validators.Add(new CyAutoGdeParamValidator(expression, errorMsg, errorType));
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// The caller must make sure that 'validator' was obtained from Validators.
        /// </summary>
        public CyAutoErr RemoveValidator(CyAutoGdeParamValidator validator)
        {
            CyAutoErr ret = CyAutoErr.Ok;
            try
            {
                // List.Remove matches by reference here, so a validator that is not in the list is
                // ignored and the method still reports Ok.
                m_validators.Remove(validator);
            }
            catch (Exception ex)
            {
                ret = new CyAutoErr(ex);
            }
            return ret;
        }
    }//CyAutoGdeParamDefInfo

    [Serializable]
    public class CyAutoGdeParamValidator : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// An expression which is set to null if valid or returns the validator's error message
        /// if invalid. The anchor for the expression is the parameter which the validator is
        /// validating.
        /// </summary>
        public readonly string Expression;

        /// <summary>
        /// An error message which may be null.
        /// </summary>
        public readonly string ErrorMessage;

        /// <summary>
        /// The type of the error if this validates to false.
        /// </summary>
        public readonly CyAutoParamValidatorType ErrorType;

        public CyAutoGdeParamValidator(string expression, string errorMsg,
            CyAutoParamValidatorType errorType = CyAutoParamValidatorType.ERROR)
        {
            this.Expression = expression;
            this.ErrorMessage = errorMsg;
            this.ErrorType = errorType;
        }
    } // CyAutoGdeParamValidator
} // namespace NorleNo.JalneMex
