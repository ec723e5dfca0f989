/*
 * What a boss shape offers about itself and its attached peon: validating and setting text,
 * selection and editing state, the canvas and parent, detaching or showing and hiding the peon, an
 * edit preview bounds and owner line centroid, and peon editing through an IDrateZaupporter. Both
 * Validate and PeonEdit report their outcome as a CyErr.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("9580A98F-0FCB-454c-BAC0-4E405795B32F")]
    public interface ICyBossShape
    {
        CyErr Validate(string text);
        void SetText(string text);
        bool Selected { get; }
        string DisplayKind { get; }
        CyShape Peon { get; }
        CyCanvas Canvas { get; }
        CyShape Parent { get;  }
        bool Editing { get; }
        void DetachPeon();
        void ShowHidePeon(bool show);
        PointF OwnerLineCentroid { get; }
        RectangleF EditPreviewEditBounds();
        bool HandlesEdits { get; }
        CyErr PeonEdit(IDrateZaupporter editorSupporter);
    }
}
