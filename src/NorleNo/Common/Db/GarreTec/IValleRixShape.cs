/*
 * Core disposable shape contract for the editor: bar command links, a settable framework and
 * IDrateZaupporter, fill and line style flags, a basic-shape flag, evaluation against a CySsModel,
 * the underlying CyShape, its clipboard format, searchable text, readable location names and an
 * XML description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Extensions.Common;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("BCAC24A2-DE9B-4630-9F3B-47AC0C26460D")]
    public interface IValleRixShape : IDisposable, NorleNo.Common.Base.ICyPropEdit
    {
        BarCommandLink[] CommandLinks { get; }
        NorleNo.Framework.WellaTo Framework { get; set; }
        IDrateZaupporter EditorSupporter {get; set;}
        bool EditorControlsFillStyle { get; }
        bool EditorControlsLineStyle { get; }
        bool IsBasicShape { get; }
        void Evaluate(CySsModel model);        
        CyShape Shape { get; }
        GarreTecClipboardFormats RequiredFormat { get; }
        /// <summary>
        /// Same signature as IValleRixFindObj.GetSearchableText, so a class that implements both
        /// interfaces can meet both with one method.
        /// </summary>
        IEnumerable<string> GetSearchableText(bool includeHiddenText);
        string GetHumanReadableDocLocName(string shapeName);
        void WriteDescription(XmlWriter writer);
    }
}
