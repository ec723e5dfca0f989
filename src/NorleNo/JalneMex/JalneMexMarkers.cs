namespace NorleNo.JalneMex
{
    // Interfaces of the automation API that group objects of one kind. Their members come from
    // the interfaces they are combined with (see the derived interfaces and the implementing
    // classes); a client tests for them or casts to them.

    /// <summary>A category of the design-wide resources document (pins, clocks, interrupts, ...).</summary>
    public interface ICyAutoDwrCategory
    {
    }

    /// <summary>A resource model of the design-wide resources manager.</summary>
    public interface ICyAutoDWRModel
    {
    }

    /// <summary>The external clock of an MxS40 clock category.</summary>
    public interface ICyAutoDwrClockMxS40ExtClk
    {
    }

    /// <summary>The bus clock of a P35 clock category.</summary>
    public interface ICyAutoDwrClockP35Bus
    {
    }

    /// <summary>A schematic document.</summary>
    public interface ICyAutoGdeSchematicDoc
    {
    }

    /// <summary>A schematic macro document.</summary>
    public interface ICyAutoGdeSchematicMacroDoc
    {
    }

    /// <summary>A folder of the component catalog.</summary>
    public interface ICyAutoGdeCatalogFolder
    {
    }

    /// <summary>A shape that has terminals (an instance).</summary>
    public interface ICyAutoGdeTermHost
    {
    }

    /// <summary>A sheet that holds terminals.</summary>
    public interface ICyAutoGdeTermSheet
    {
    }

    /// <summary>A sheet that holds wires.</summary>
    public interface ICyAutoGdeWireSheet
    {
    }

    /// <summary>A terminal connected to a signal.</summary>
    public interface ICyAutoGdeTerm
    {
    }

    /// <summary>A component folder of a project.</summary>
    public interface ICyAutoPmComponentFolder
    {
    }

    /// <summary>A folder of a project that is a folder on disk.</summary>
    public interface ICyAutoPmPhysicalFolder : ICyAutoPmItemContainer
    {
    }

    /// <summary>A library project.</summary>
    public interface ICyAutoPmLibPrj
    {
    }

    /// <summary>The debug window of a component (its registers).</summary>
    public interface ICyAutoDbgCompToolWindow
    {
    }

    /// <summary>The Locals debug window.</summary>
    public interface ICyAutoDbgLocalsWindow
    {
    }
}

namespace NorleNo.JalneMex
{
    /// <summary>Debugger actions of a document that shows source code.</summary>
    public interface ICyAutoDbgClient
    {
        /// <summary>Runs the target to the line of the caret.</summary>
        CyAutoErr RunToCursor();

        /// <summary>Makes the line of the caret the next one to execute.</summary>
        CyAutoErr SetNextInstruction();
    }
}
