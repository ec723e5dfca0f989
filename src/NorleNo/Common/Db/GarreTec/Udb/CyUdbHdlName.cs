/*
 * Record that pairs an HDL name with its source kind and a flag saying whether the name may appear
 * in expressions. Its setters are private, so it is fixed after construction.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;

    public class CyUdbHdlName {

        public GarreTecName Name { get; private set; }
        public CyUdbNameSrc Src { get; private set; }
        public bool IsValidForExpr { get; private set; }

        public CyUdbHdlName(GarreTecName name, CyUdbNameSrc src, bool validForExpr) {
            this.Name = name;
            this.Src = src;
            this.IsValidForExpr = validForExpr;
        }
    }
}
