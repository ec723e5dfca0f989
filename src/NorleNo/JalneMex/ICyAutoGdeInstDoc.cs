using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Instances in a document, which can be searched by sheet or by name.
    /// </summary>
    public interface ICyAutoGdeInstDoc
    {
        // The number of instances in this document.
        int InstCount { get; }

        // The instances in this document.
        IEnumerable<ICyAutoGdeInst> Insts { get; }

        // Returns all instanced on a specific schematic sheet.
        CyAutoErr GetInstsBySheetName(string sheetName, out IEnumerable<ICyAutoGdeInst> insts);

        // Returns the instance with the specified name.
        CyAutoErr GetInstByName(string instName, out ICyAutoGdeInst inst);
    }
}
