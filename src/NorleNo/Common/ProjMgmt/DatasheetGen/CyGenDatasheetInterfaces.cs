using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.DWR;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    #region Delegates

    /// <summary>
    /// Delegate for cancel generate event
    /// </summary>
    public delegate void GenerateCanceledDelegate();

    /// <summary>
    /// Delegate for generate completed event
    /// </summary>
    /// <param name="genStatus">Generation status</param>
    /// <param name="outputPath">Path of the generated datasheet</param>
    public delegate void GenerateCompletedDelegate(CyErr genStatus, String outputPath);

    #endregion

    #region Interfaces

    /// <summary>
    /// Interface which defines what all images need to be provided (except for the reference material) to generate a datasheet
    /// </summary>
    public interface ICyPinImageProvider
    {        
        /// <summary>
        /// Provides the image for the given device and package, using the PinViewer
        /// </summary>
        /// <param name="dwrMgr">
        /// DWR Manager for accessing a DWR file
        /// </param>
        CyCanvas GetImage(CyDWRMgr dwrMgr);
    }

    /// <summary>
    /// Interface which defines provision of the schematic sheets image to generate a datasheet
    /// </summary>
    public interface ICySchematicImageProvider
    {
        /// <summary>
        /// Provides the sheets, if any, from the given file path, keyed by the page index for the corresponding list. Since
        /// we don't know if the type is a .schse or a .sym, we just have to make sure each element in the sheets list is not 
        /// null, we could check the binder using the index as a key as well. Assumes the call allocates the collection, and each value
        /// is the Base64 encoded jpg of the given sheet.
        /// </summary>
        /// <param name="indexes">Dictionary of page indexes and symbols and sheets</param>
        /// <param name="images">Images corresponding to the pag eindexes dictionary.</param>
        CyErr GetImages(String filePath, Dictionary<int, String> indexes, Dictionary<int,System.Drawing.Image> images);
    }

    /// <summary>
    /// Interface for defining the component parameters that should be displayed on the datasheet
    /// </summary>
    public interface INordaVexGenCompParamFilter
    {
        /// <summary>
        /// Whether to include the parameter or not. Because a component parameter filter is maintained per component, it should all relative to that component.
        /// </summary>
        Boolean IsParamDisplayed(String name, String value);

        /// <summary>
        /// Whether the parameters must be set for the filter to do its job.
        /// </summary>
        Boolean RequiresValues();

        /// <summary>
        /// The values for the component to determine if the component has any parameters that should be added
        /// </summary>
        void ValueSet(IEnumerable<NordaVexParamInfo> paramSet);
    }

    #endregion
}
