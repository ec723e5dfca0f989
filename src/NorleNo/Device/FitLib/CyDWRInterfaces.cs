using System;
using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Device.FitLib.DesignWideResources.Interrupts
{
    /// <summary>The interrupt model as the build and the automation read it.</summary>
    public interface ICyInterruptModel : ICyResourceModel
    {
        IEnumerable<string> InstIDs { get; }
        CyInst GetInstance(string instGuidPath);
        CyInterruptData GetInterruptData(CyDcProcessor processor, string id);
        Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> GetInterruptData();
        CyInterruptData GetInterruptData(Dictionary<string, Dictionary<CyDcProcessor, CyInterruptData>> dict, CyDcProcessor processor, string id);
        int GetInterruptNumber(CyInst inst);
        CyPriorityInfo GetPriorityInfo(CyDcProcessor processor);
        bool IsDeepSleepCapable(CyDcProcessor processor, int slot);
        bool IsInterruptNumberDeepSleepCapable(int slot);
        int NumInterruptsUsed { get; }
        void SetAssigned(CyDcProcessor processor, IEnumerable<string> ids, bool assigned);
        void SetPriority(CyDcProcessor processor, string id, CyPriority priority);
        void SetVector(CyDcProcessor processor, string id, int vector);
    }

    /// <summary>A model that tells which interrupts the design uses.</summary>
    public interface ICyInterruptUsageProvider
    {
    }
}

namespace NorleNo.Device.FitLib.DesignWideResources.Directives
{
    /// <summary>The placement directives model as its editor changes it.</summary>
    public interface ICyPlaceDirModel : ICyResourceModel
    {
        IEnumerable<CyPlaceDirective> Directives { get; }
        int DirectiveCount { get; }
        void SetDirectiveValue(int index, string colName, string value);
        void AddDirective();
        void AddDirective(CyPlaceDirective directive);
        void RemoveDirective(CyPlaceDirective directive);
        void RemoveDirective(int dirIndex);
    }
}

namespace NorleNo.Device.FitLib.DesignWideResources.DRC
{
    /// <summary>A design rule check run on the elaborated design.</summary>
    public interface ICyDRCGenerator
    {
        void ReloadDesignInfo(CyFullDesign design);
        void UpdateErrors(ICyResourceModel model);
    }
}

namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    /// <summary>
    /// A model that adds generated API files to the build: build type, file path and contents
    /// of each.
    /// </summary>
    public interface ICyDwrApiProvider
    {
        IEnumerable<Tuple<NorleNo.Common.ProjMgmt.Model.CyBuildType, string, string>> GetFileInfo();
    }
}

namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>Writes the design in the .vh2 netlist form for synthesis.</summary>
    public interface ICyVh2Gen
    {
    }
}
