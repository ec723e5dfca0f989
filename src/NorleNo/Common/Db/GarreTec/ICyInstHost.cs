/*
 * Host of component instances as the instances see it: it lists, inserts and removes CyInst
 * objects, hands out shape names, is told of name changes, and builds CyDocLoc locations. It also
 * exposes the file name, project and component managers, parameter evaluation document, parent
 * instance, elaboration flag, notice set and component name, and extends ICyHdlNameProvider for
 * HDL name checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

using ActiproSoftware.UIStudio;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyInstHost : ICyHdlNameProvider
    {
        string                          FileName                { get; }
        /// <summary>
        /// Project and ComponentManager have the same type; nothing here requires them to return
        /// the same object.
        /// </summary>
        ICyComponentManager             Project                 { get; }
        IEnumerable<CyInst>             Insts                   { get; }
        /// <summary>
        /// Insertion and removal report their outcome as a CyErr.
        /// </summary>
        CyErr                           RemoveInst              (CyInst inst);
        CyErr                           InsertInst              (CyInst inst);
        /// <summary>
        /// IsAvailableShapeName tests a proposed name, while GetAvailableShapeName takes no
        /// argument and produces one.
        /// </summary>
        bool                            IsAvailableShapeName    (string name);
        string                          GetAvailableShapeName   ();
        ICyParamsDocument               ParamEvaluationDocument { get; }
        CyInst                          ParentInst              { get; }
        CyEditInstParams                EditInstParamDelegate   { get; }   
        bool                            IsElaborated            { get; }        
        CyStsMsgNoticeSet               NoticeSet               { get; }
        void                            NotifyNameChange        (CyInst inst, string newName);
        /// <summary>
        /// Typed as object, so users must cast it to the agent type they expect.
        /// </summary>
        object                          InvisibleInstAgent      { get; }
        object                          VisExprAgent            { get; }                      
        /// <summary>
        /// Three CreateDocLoc overloads build a location from an instance, from a shape name plus
        /// readable text, or from an instance terminal.
        /// </summary>
        CyDocLoc                        CreateDocLoc            (CyInst inst);
        CyDocLoc                        CreateDocLoc            (string shapeName, string readable);
        CyDocLoc                        CreateDocLoc            (CyInstTerminal term);
        ICyComponentManager             ComponentManager        { get; }
        DralaZaelector             ComponentSelector       { get; }
        string                          CompName                { get; }                             
    }
}
