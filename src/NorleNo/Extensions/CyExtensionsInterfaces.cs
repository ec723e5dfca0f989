/*
 * Declares the contracts by which component plug-ins and their host exchange data; no behaviour is
 * implemented here. Hook interfaces such as validation, parameter editing, shape, tooltip,
 * Verilog, library, code-sharing and pin-data providers receive query or edit interfaces as
 * arguments, usually an ICyInstQuery_v1 for the instance and often an ICyTerminalQuery_v1 for its
 * terminals. Most operations report their outcome as a CyCustErr, and those that also produce a
 * value hand it back through an out parameter. Versioned names grow either by inheriting the
 * previous version or by standing as a separate interface. The Scc namespace adds a source-control
 * status enum and delegate shapes for actions on file and directory paths.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions
{
    namespace Gde
    {
        /// <summary>
        /// Variables and types follow the same scheme: each change (register, unregister, add or
        /// drop a dependency, rename) has a Can-prefixed twin with identical parameters and return
        /// type, so the check and the action report through the same CyCustErr shape.
        /// </summary>
        public interface ICyExpressMgr_v1
        {
            NorleNo.Extensions.Common.CyCustErr CanRegisterVar(CyStateVar var);
            NorleNo.Extensions.Common.CyCustErr RegisterVar(CyStateVar var);
            NorleNo.Extensions.Common.CyCustErr CanUnregisterVar(CyStateVar var);
            NorleNo.Extensions.Common.CyCustErr UnregisterVar(CyStateVar var);
            NorleNo.Extensions.Common.CyCustErr CanRegisterVarDep(string name);
            /// <summary>
            /// Keep this member name spelled as declared; implementers and callers bind to it by
            /// exact name, and a corrected spelling would be a different member.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr ReigsterVarDep(string name);
            NorleNo.Extensions.Common.CyCustErr CanUnregisterVarDep(string name);
            NorleNo.Extensions.Common.CyCustErr UnregisterVarDep(string name);
            NorleNo.Extensions.Common.CyCustErr CanRenameVar(string oldName, string newName);
            NorleNo.Extensions.Common.CyCustErr RenameVar(string oldName, string newName);
            /// <summary>
            /// The owned-name checks and the AllOwned collections form a subset view of AllVars and
            /// AllTypes, while the dependency methods work on plain names rather than CyStateVar or
            /// CyVarType objects.
            /// </summary>
            bool IsOwnedVarName(string name);
            System.Collections.Generic.IEnumerable<string> AllVars { get; }
            System.Collections.Generic.IEnumerable<string> AllOwnedVars { get; }
            /// <summary>
            /// The Replace methods take a whole sequence in one call and give back one CyCustErr
            /// for the batch, not a result per element.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr ReplaceVars(System.Collections.Generic.IEnumerable<CyStateVar> vars);
            NorleNo.Extensions.Common.CyCustErr ReplaceVarDeps(System.Collections.Generic.IEnumerable<string> varDeps);
            bool DoIDependOnVar(string varName);
            NorleNo.Extensions.Common.CyCustErr CanRegisterType(CyVarType type);
            NorleNo.Extensions.Common.CyCustErr RegisterType(CyVarType type);
            NorleNo.Extensions.Common.CyCustErr CanUnregisterType(CyVarType type);
            NorleNo.Extensions.Common.CyCustErr UnregisterType(CyVarType type);
            NorleNo.Extensions.Common.CyCustErr CanRegisterTypeDep(string typeName);
            NorleNo.Extensions.Common.CyCustErr RegisterTypeDep(string typeName);
            NorleNo.Extensions.Common.CyCustErr CanUnregisterTypeDep(string typeName);
            NorleNo.Extensions.Common.CyCustErr UnregisterTypeDep(string typeName);
            bool IsOwnedTypeName(string typeName);
            System.Collections.Generic.IEnumerable<string> AllTypes { get; }
            System.Collections.Generic.IEnumerable<string> AllOwnedTypes { get; }
            NorleNo.Extensions.Common.CyCustErr ReplaceTypes(System.Collections.Generic.IEnumerable<CyVarType> types);
            NorleNo.Extensions.Common.CyCustErr ReplaceTypeDeps(System.Collections.Generic.IEnumerable<string> typeDeps);
            System.Collections.Generic.IEnumerable<string> GetTypeValueNames(string typeName);
            bool DoIDependOnType(string typeName);
        }
        /// <summary>
        /// GetUpdatedParams takes a CyResourceRequestSet, the same type GetRequestedResources
        /// returns, together with the same instance query, and answers with parameter names mapped
        /// to string values.
        /// </summary>
        public interface ICyImplementationSelector_v1
        {
            CyResourceRequestSet GetRequestedResources(ICyInstQuery_v1 query, ICyResourceTypes_v1 rsrcTypes);
            System.Collections.Generic.Dictionary<string, string> GetUpdatedParams(ICyInstQuery_v1 query, CyResourceRequestSet rsrcSet);
        }
        /// <summary>
        /// Extends the read-only instance query with writes, so any object passed as an editor also
        /// answers every ICyInstQuery_v1 member.
        /// </summary>
        public interface ICyInstEdit_v1 : ICyInstQuery_v1
        {
            /// <summary>
            /// SetParamExpr and CommitParamExprs report success only as a bool, so a caller gets no
            /// CyCustErr detail on failure.
            /// </summary>
            bool SetParamExpr(string paramName, string expr);
            bool CommitParamExprs();
            /// <summary>
            /// SetCustomData pairs with the inherited CustomData getter; the value travels as
            /// object, so a reader has to cast it back to the type that was stored.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr SetCustomData(object o);
            NorleNo.Extensions.Common.ICyParamEditor CreateParamEditor(NorleNo.Extensions.Common.ICyParamEditingControl controlToDisplay);
            NorleNo.Extensions.Common.ICyTabbedParamEditor CreateTabbedParamEditor();
            string CreateDesignPersistantPath(string canonicalPath);
            /// <summary>
            /// Registers a callback of the DralaLixUpdated_v1 delegate type; nothing here removes a
            /// registration.
            /// </summary>
            void NotifyWhenDesignUpdates(DralaLixUpdated_v1 fnc);
        }
        public interface ICyInstNameCustomizerArgs_v1
        {
            ICyInstQuery_v1 InstQuery { get; }
        }
        public interface ICyInstNameCustomizer_v1
        {
            /// <summary>
            /// The prefix comes back through the out parameter; C# requires it to be assigned on
            /// every normal return, including one that reports an error.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr GetDefaultInstNamePrefix(ICyInstNameCustomizerArgs_v1 args, out string instNamePrefix);
        }
        /// <summary>
        /// Shared read view of one component instance, reused as the InstQuery of every args object
        /// in this namespace and as the base of the edit and validate interfaces.
        /// </summary>
        public interface ICyInstQuery_v1
        {
            string ComponentName { get; }
            string SymbolFileName { get; }
            string InstanceName { get; }
            string InstanceIdPath { get; }
            string CurrentDevice { get; }
            string[] Cores { get; }
            bool IsPreviewCanvas { get; }
            string DefaultToolTipText { get; }

            bool IsBoolType(string paramName);
            bool IsEnumType(string paramName);
            System.Collections.Generic.IEnumerable<string> GetPossibleEnumValues(string paramName);
            string ResolveEnumDisplayToId(string paramName, string displayName);
            string ResolveEnumIdToDisplay(string paramName, string idName);
            /// <summary>
            /// Unlike the two string-based resolvers above it, this one takes a CyCompDevParam and
            /// reports failure through CyCustErr, handing the text back through its out parameter.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr ResolveEnumParamToDisplay(NorleNo.Extensions.Gde.CyCompDevParam param, out string displayName);

            int ParamCount { get; }
            System.Collections.Generic.IEnumerable<string> GetParamNames();
            CyCompDevParam GetCommittedParam(string paramName);
            bool ContainsParam(string paramName);
            System.Collections.Generic.IEnumerable<string> GetPossibleEnumValuesFromType(string enumType);
            /// <summary>
            /// DesignQuery, Preferences, DeviceQuery and VoltageQuery expose further query objects,
            /// so a plug-in holding only this interface can reach design, preference, device and
            /// voltage data.
            /// </summary>
            object CustomData { get; }
            IDralaLixQuery_v1 DesignQuery { get; }
            IDralaLixEntryPrefs_v1 Preferences { get; }
            ICyDeviceQuery_v1 DeviceQuery { get; }
            ICyVoltageQuery_v1 VoltageQuery { get; }
            bool IsInSystemBuilder { get; }
        }
        public interface ICyInstValidateHook_v1
        {
            void ValidateParams(ICyInstValidate_v1 instVal);
        }
        /// <summary>
        /// Because this interface also inherits ICyDeviceQuery_v1, a validator object serves as a
        /// device query itself, besides exposing one through the inherited DeviceQuery property.
        /// </summary>
        public interface ICyInstValidate_v1 : ICyDeviceQuery_v1, ICyInstQuery_v1
        {
            /// <summary>
            /// Each finding is tied to a parameter name and carries a CyCustErr; the error, warning
            /// and info channels differ only in which method receives it.
            /// </summary>
            void AddError(string paramName, NorleNo.Extensions.Common.CyCustErr err);
            void AddWarning(string paramName, NorleNo.Extensions.Common.CyCustErr warning);
            void AddInfo(string paramName, NorleNo.Extensions.Common.CyCustErr info);
            bool EnumValueWithinRange(string enumType, int enumValue);
            /// <summary>
            /// These members repeat ones already declared in ICyInstQuery_v1 with the same
            /// signatures; a class that implements them as public members satisfies both
            /// declarations with one body each.
            /// </summary>
            int ParamCount { get; }
            System.Collections.Generic.IEnumerable<string> GetParamNames();
            CyCompDevParam GetCommittedParam(string paramName);
            bool ContainsParam(string paramName);
            System.Collections.Generic.IEnumerable<string> GetPossibleEnumValuesFromType(string enumType);
        }
        public interface ICyLibraryCustomizeArgs_v1
        {
            ICyInstQuery_v1 InstQuery { get; }
        }
        public interface ICyLibraryCustomize_v1
        {
            /// <summary>
            /// The input and result share one element type, pairs of a string and a
            /// CyCustBuildTypeEnum, so an implementation can hand back the incoming list, a
            /// filtered copy, or an extended one.
            /// </summary>
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, NorleNo.Extensions.Common.CyCustBuildTypeEnum>> CustomizeLibraryList(ICyLibraryCustomizeArgs_v1 args, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, NorleNo.Extensions.Common.CyCustBuildTypeEnum>> libs);
        }
        /// <summary>
        /// Device capability questions answered only through out parameters; the returned CyCustErr
        /// is the sole sign of whether each value was produced.
        /// </summary>
        public interface ITelteTia4DeviceInfoQuery_v1
        {
            NorleNo.Extensions.Common.CyCustErr GetSarAdcMaxSampleRateKSPS(out double sampleRate);
            NorleNo.Extensions.Common.CyCustErr IsSarAdcExtVrefDedicated(out bool isDedicated);
            NorleNo.Extensions.Common.CyCustErr HasAllPortsInterrupt(out bool has);
        }
        /// <summary>
        /// Shares the sample-rate method signature with the Tia4 interface, so one class
        /// implementing both needs only a single GetSarAdcMaxSampleRateKSPS.
        /// </summary>
        public interface ITelteTia6DeviceInfoQuery_v1
        {
            NorleNo.Extensions.Common.CyCustErr GetSarAdcMaxSampleRateKSPS(out double sampleRate);
            NorleNo.Extensions.Common.CyCustErr GetSarAdcExtVrefType(out CySarExtVrefType_v1 pinType);
        }
        public interface ICyParamEditHook_v1
        {
            CyCompDevParamEditorMode GetEditorMode();
            /// <summary>
            /// The edit hook receives three collaborators at once: the instance editor, the
            /// terminal query and the expression manager, and it answers with a Windows Forms
            /// DialogResult, which ties implementers to System.Windows.Forms.
            /// </summary>
            System.Windows.Forms.DialogResult EditParams(ICyInstEdit_v1 edit, ICyTerminalQuery_v1 termQuery, ICyExpressMgr_v1 mgr);
            bool EditParamsOnDrop { get; }
        }
        /// <summary>
        /// Per-pin methods take an index next to the instance query; GetWidth returns the count as
        /// a byte, which caps it at 255.
        /// </summary>
        public interface ICyPinDataProvider_v1
        {
            string BaseTermName_Analog { get; }

            NorleNo.Extensions.Common.CyCustErr GetWidth(ICyInstQuery_v1 instQuery, out byte width);
            NorleNo.Extensions.Common.CyCustErr GetUsesInterrupts(ICyInstQuery_v1 instQuery, out bool usesInterrupts);
            /// <summary>
            /// Segments arrive as pairs of ints in an enumerable through the out parameter; the
            /// pair meaning is not fixed by this declaration.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr GetContiguousSegments(ICyInstQuery_v1 instQuery, out System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, int>> contiguousSegments);
            NorleNo.Extensions.Common.CyCustErr GetAlias(ICyInstQuery_v1 instQuery, int index, out string alias);
            NorleNo.Extensions.Common.CyCustErr GetIOVoltage(ICyInstQuery_v1 instQuery, int index, out double ioVoltage);
            NorleNo.Extensions.Common.CyCustErr GetPinType(ICyInstQuery_v1 instQuery, int index, out NorleNo.Extensions.Gde.CyPinDataPinType_v1 pinType);
            NorleNo.Extensions.Common.CyCustErr GetSIOInfo(ICyInstQuery_v1 instQuery, int index, out NorleNo.Extensions.Gde.CyPinDataSIOType_v1 sioInfo);
            NorleNo.Extensions.Common.CyCustErr GetPORMode(ICyInstQuery_v1 instQuery, out NorleNo.Extensions.Gde.CyPinDataPOR_v1 porMode);
            /// <summary>
            /// Unlike the other members this one works from a terminal query, not the instance
            /// query, and produces two results, a terminal name and an offset.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr GetAssociatedTerminalName(ICyTerminalQuery_v1 termQuery, string portTermBaseName, int index, out string termName, out int offset);
        }
        /// <summary>
        /// Versions 2 to 4 each add one or two per-pin getters on top of the previous version, so
        /// an implementer of v4 supplies every member of v1 through v4.
        /// </summary>
        public interface ICyPinDataProvider_v2 : ICyPinDataProvider_v1
        {
            NorleNo.Extensions.Common.CyCustErr GetDriveMode(ICyInstQuery_v1 instQuery, int index, out NorleNo.Extensions.Gde.CyPinDataDriveMode_v1 driveMode);
            NorleNo.Extensions.Common.CyCustErr GetSlewRate(ICyInstQuery_v1 instQuery, int index, out NorleNo.Extensions.Gde.CyPinDataSlewRate_v1 slewRate);
        }
        /// <summary>
        /// Naming ICyPinDataProvider_v1 here again adds no members, since ICyPinDataProvider_v2
        /// already inherits it.
        /// </summary>
        public interface ICyPinDataProvider_v3 : ICyPinDataProvider_v2, ICyPinDataProvider_v1
        {
            NorleNo.Extensions.Common.CyCustErr GetInputThreshold(ICyInstQuery_v1 instQuery, int index, out NorleNo.Extensions.Gde.CyPinDataInputThreshold_v1 threshold);
        }
        public interface ICyPinDataProvider_v4 : ICyPinDataProvider_v3, ICyPinDataProvider_v2, ICyPinDataProvider_v1
        {
            NorleNo.Extensions.Common.CyCustErr GetInputHysteresis(ICyInstQuery_v1 instQuery, int index, out NorleNo.Extensions.Gde.CyPinDataInputHysteresis_v1 threshold);
        }
        /// <summary>
        /// Stands apart from versions 1 to 4: it inherits none of them and keeps four of their
        /// signatures unchanged, so a class implementing both v1 and v5 can satisfy the shared
        /// members with single methods.
        /// </summary>
        public interface ICyPinDataProvider_v5
        {
            NorleNo.Extensions.Common.CyCustErr GetWidth(ICyInstQuery_v1 instQuery, out byte width);
            NorleNo.Extensions.Common.CyCustErr GetContiguousSegments(ICyInstQuery_v1 instQuery, out System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, int>> contiguousSegments);
            NorleNo.Extensions.Common.CyCustErr GetAlias(ICyInstQuery_v1 instQuery, int index, out string alias);
            NorleNo.Extensions.Common.CyCustErr GetPinType(ICyInstQuery_v1 instQuery, int index, out NorleNo.Extensions.Gde.CyPinDataPinType_v1 pinType);
        }
        public interface ICyProcessStart_v1
        {
            /// <summary>
            /// The default of 0 belongs to this declaration; a call made through the interface gets
            /// the interface's default even if the implementing method declares another.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr ProcessStart(string path, string arguments, int waitForExitMilliseconds = 0);
            NorleNo.Extensions.Common.CyCustErr ProcessStartWithNoWindow(string path, string arguments, int waitForExitMilliseconds = 0);
        }
        public interface ICyPropertyBundleProvider_v1
        {
            /// <summary>
            /// Both methods take args objects that expose the instance and terminal queries;
            /// GetPropertyBundle additionally receives a BundleID through ICyProvidedBundleArgs_v1.
            /// </summary>
            System.Collections.Generic.IEnumerable<string> GetProvidedBundleIDs(ICyProvidedBundleIDsArgs_v1 args);
            NorleNo.Extensions.Gde.CyPropertyBundleData GetPropertyBundle(ICyProvidedBundleArgs_v1 args);
        }
        public interface ICyProvidedBundleArgs_v1
        {
            ICyInstQuery_v1 InstQuery_v1 { get; }
            ICyTerminalQuery_v1 TermQuery_v1 { get; }
            string BundleID { get; }
        }
        public interface ICyProvidedBundleIDsArgs_v1
        {
            ICyInstQuery_v1 InstQuery_v1 { get; }
            ICyTerminalQuery_v1 TermQuery_v1 { get; }
        }
        /// <summary>
        /// Exposes resource type names as string properties rather than constants, so the values
        /// come from whichever object implements it.
        /// </summary>
        public interface ICyResourceTypes_v1
        {
            string TIMER_COUNTER_PWM_FIXED { get; }
            string I2C_FIXED { get; }
        }
        public interface ICyShapeCustomizeArgs_v1
        {
            ICyInstQuery_v1 InstQuery { get; }
            ICySymbolShapeEdit_v2 ShapeEdit { get; }
            ICyTerminalEdit_v2 TermEdit { get; }
        }
        public interface ICyShapeCustomize_v1
        {
            /// <summary>
            /// Takes the v1 shape and terminal editors directly; ICySymbolShapeEdit_v2 does not
            /// derive from ICySymbolShapeEdit_v1, so a v2 shape editor fits here only if its object
            /// also implements v1.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr CustomizeShapes(ICyInstQuery_v1 query, ICySymbolShapeEdit_v1 shapeEdit, ICyTerminalEdit_v1 termEdit);
        }
        public interface ICyShapeCustomize_v2
        {
            /// <summary>
            /// Receives all collaborators bundled in one args object, whose ShapeEdit and TermEdit
            /// are the v2 editors.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr CustomizeShapes(ICyShapeCustomizeArgs_v1 args);
        }
        /// <summary>
        /// Library, symbol and header lists come back through out parameters as enumerables;
        /// library and symbol entries pair a string with a CyCustBuildTypeEnum.
        /// </summary>
        public interface ILanmeFenCodeCustomizer_v1
        {
            NorleNo.Extensions.Common.CyCustErr GetCodeSharingMode(ICyInstQuery_v1 query, out CyCodeSharingMode_v1 mode);
            NorleNo.Extensions.Common.CyCustErr GetSharedLibraries(ICyInstQuery_v1 query, out System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, NorleNo.Extensions.Common.CyCustBuildTypeEnum>> libraries);
            NorleNo.Extensions.Common.CyCustErr GetSharedSymbols(ICyInstQuery_v1 query, out System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, NorleNo.Extensions.Common.CyCustBuildTypeEnum>> symbols);
            NorleNo.Extensions.Common.CyCustErr GetSharedHeaders(ICyInstQuery_v1 query, out System.Collections.Generic.IEnumerable<string> headers);
            NorleNo.Extensions.Common.CyCustErr GetImportedCSAFile(ICyInstQuery_v1 query, out string csaFile);
        }
        public interface ILanmeFenRenameCodeCustomizer_v1 : ILanmeFenCodeCustomizer_v1
        {
            /// <summary>
            /// Each entry nests a pair inside a pair: an outer string key mapped to a string and
            /// CyCustBuildTypeEnum pair.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr GetRenameSymbols(ICyInstQuery_v1 query, out System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.KeyValuePair<string, NorleNo.Extensions.Common.CyCustBuildTypeEnum>>> renameSymbols);
        }
        /// <summary>
        /// Every create call takes a set of tags; the later Set, Shapes, ClearOutline and ordering
        /// methods take a single tag, so tags are how a shape is addressed after creation.
        /// </summary>
        public interface ICySymbolShapeEdit_v1 : ICySymbolShapeQuery_v1
        {
            float UserBaseUnit { get; }
            NorleNo.Extensions.Common.CyCustErr CreateLine(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.PointF p1, System.Drawing.PointF p2);
            NorleNo.Extensions.Common.CyCustErr CreateLine(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.PointF p1, System.Drawing.PointF p2, System.Drawing.Color outlineColor, float outlineWidth);
            NorleNo.Extensions.Common.CyCustErr CreatePolyline(System.Collections.Generic.IEnumerable<string> tags, System.Collections.Generic.IEnumerable<System.Drawing.PointF> points);
            NorleNo.Extensions.Common.CyCustErr CreatePolyline(System.Collections.Generic.IEnumerable<string> tags, System.Collections.Generic.IEnumerable<System.Drawing.PointF> points, System.Drawing.Color outlineColor, float outlineWidth, System.Drawing.Drawing2D.LineJoin outlineLineJoin);
            /// <summary>
            /// Passing a PointF array binds to this params overload in its normal form, because the
            /// identity conversion to PointF[] beats conversion to IEnumerable&lt;PointF&gt; in
            /// overload resolution.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr CreatePolyline(System.Collections.Generic.IEnumerable<string> tags, params System.Drawing.PointF[] points);
            NorleNo.Extensions.Common.CyCustErr CreatePolyline(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.Color outlineColor, float outlineWidth, System.Drawing.Drawing2D.LineJoin outlineLineJoin, params System.Drawing.PointF[] points);
            NorleNo.Extensions.Common.CyCustErr CreatePolygon(System.Collections.Generic.IEnumerable<string> tags, System.Collections.Generic.IEnumerable<System.Drawing.PointF> points, System.Drawing.Color fillColor, System.Drawing.Color outlineColor, float outlineWidth, System.Drawing.Drawing2D.LineJoin outlineLineJoin);
            NorleNo.Extensions.Common.CyCustErr CreatePolygon(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.Color fillColor, System.Drawing.Color outlineColor, float outlineWidth, System.Drawing.Drawing2D.LineJoin outlineLineJoin, params System.Drawing.PointF[] points);
            NorleNo.Extensions.Common.CyCustErr CreateArc(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.RectangleF ellipseBounds, float startAngle, float sweepAngle);
            NorleNo.Extensions.Common.CyCustErr CreateRectangle(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.PointF location, float width, float height);
            NorleNo.Extensions.Common.CyCustErr CreateRectangle(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.PointF location, float width, float height, System.Drawing.Color fillColor, System.Drawing.Color outlineColor, float outlineWidth, System.Drawing.Drawing2D.LineJoin outlineLineJoin);
            NorleNo.Extensions.Common.CyCustErr CreateEllipse(System.Collections.Generic.IEnumerable<string> tags, System.Drawing.PointF center, float width, float height);
            NorleNo.Extensions.Common.CyCustErr CreateAnnotation(System.Collections.Generic.IEnumerable<string> tags, string text, System.Drawing.RectangleF bounds, System.Drawing.Font font, System.Drawing.StringFormat format);
            NorleNo.Extensions.Common.CyCustErr CreateAnnotation(System.Collections.Generic.IEnumerable<string> tags, string text, System.Drawing.RectangleF bounds, System.Drawing.Font font, System.Drawing.StringFormat format, System.Drawing.Color fillColor);
            NorleNo.Extensions.Common.CyCustErr CreateAnnotation(System.Collections.Generic.IEnumerable<string> tags, string text, System.Drawing.PointF location, System.Drawing.Font font, System.Drawing.StringFormat format);
            NorleNo.Extensions.Common.CyCustErr CreateAnnotation(System.Collections.Generic.IEnumerable<string> tags, string text, System.Drawing.PointF location, System.Drawing.Font font, System.Drawing.StringFormat format, System.Drawing.Color fillColor);
            NorleNo.Extensions.Common.CyCustErr ShapesConvertToClosed(System.Collections.Generic.IEnumerable<string> tags, System.Collections.Generic.IEnumerable<string> tagsOfShapesToConvert);
            NorleNo.Extensions.Common.CyCustErr SetFillColor(string tag, System.Drawing.Color color);
            NorleNo.Extensions.Common.CyCustErr SetOutlineColor(string tag, System.Drawing.Color color);
            NorleNo.Extensions.Common.CyCustErr SetOutlineWidth(string tag, float width);
            NorleNo.Extensions.Common.CyCustErr SetOutlineLineJoin(string tag, System.Drawing.Drawing2D.LineJoin lineJoin);
            NorleNo.Extensions.Common.CyCustErr ClearOutline(string tag);
            NorleNo.Extensions.Common.CyCustErr ShapesMoveTo(string tag, System.Drawing.PointF newLocation);
            NorleNo.Extensions.Common.CyCustErr ShapesMoveBy(string tag, System.Drawing.PointF offset);
            NorleNo.Extensions.Common.CyCustErr ShapesRotate(string tag, float degrees);
            NorleNo.Extensions.Common.CyCustErr ShapesFlipVertical(string tag);
            NorleNo.Extensions.Common.CyCustErr ShapesFlipHorizontal(string tag);
            NorleNo.Extensions.Common.CyCustErr ShapesRemove(string tag);
            NorleNo.Extensions.Common.CyCustErr RemoveAllShapes();
            NorleNo.Extensions.Common.CyCustErr BringToFront(string tag);
            NorleNo.Extensions.Common.CyCustErr SendToBack(string tag);
        }
        /// <summary>
        /// Derives only from the query interface, not from ICySymbolShapeEdit_v1, and folds the v1
        /// overload families into single methods with optional arguments.
        /// </summary>
        public interface ICySymbolShapeEdit_v2 : ICySymbolShapeQuery_v1
        {
            float UserBaseUnit { get; }
            /// <summary>
            /// An omitted color arrives as null and an omitted width as 0; as with all optional
            /// parameters, a call through this interface uses these defaults regardless of the
            /// implementing method's own.
            /// </summary>
            CyCustErr CreateLine(IEnumerable<string> tags, PointF p1, PointF p2, Color? outlineColor = null, float outlineWidth = 0);
            /// <summary>
            /// The line join is required here but comes before the optional colors, so a call such
            /// as CreatePolyline(tags, points, LineJoin.Round) is complete as written.
            /// </summary>
            CyCustErr CreatePolyline(IEnumerable<string> tags, IEnumerable<PointF> points, LineJoin outlineLineJoin, Color? outlineColor = null, float outlineWidth = 0);
            CyCustErr CreatePolyline(IEnumerable<string> tags, Color outlineColor, float outlineWidth, LineJoin outlineLineJoin, params PointF[] points);
            CyCustErr CreatePolygon(IEnumerable<string> tags, IEnumerable<PointF> points, LineJoin outlineLineJoin, Color? fillColor = null, Color? outlineColor = null, float outlineWidth = 0);
            CyCustErr CreatePolygon(IEnumerable<string> tags, Color fillColor, Color outlineColor, float outlineWidth, LineJoin outlineLineJoin, params PointF[] points);
            CyCustErr CreateArc(IEnumerable<string> tags, RectangleF ellipseBounds, float startAngle, float sweepAngle, Color? outlineColor = null, float outlineWidth = 0);
            /// <summary>
            /// Unlike the polyline and polygon overloads, the line join here is nullable and
            /// optional, so a rectangle can be created from tags, location, width and height alone.
            /// </summary>
            CyCustErr CreateRectangle(IEnumerable<string> tags, PointF location, float width, float height, LineJoin? outlineLineJoin = null, Color? fillColor = null, Color? outlineColor = null, float outlineWidth = 0);
            CyCustErr CreateEllipse(IEnumerable<string> tags, PointF center, float width, float height, Color? fillColor = null, Color? outlineColor = null, float outlineWidth = 0);
            CyCustErr CreateAnnotation(IEnumerable<string> tags, string text, RectangleF bounds, Font font, StringFormat format, Color? fillColor = null, Color? outlineColor = null, float outlineWidth = 0);
            CyCustErr CreateAnnotation(IEnumerable<string> tags, string text, PointF location, Font font, StringFormat format, Color? fillColor = null, Color? outlineColor = null, float outlineWidth = 0);
            CyCustErr ShapesConvertToClosed(IEnumerable<string> tags, IEnumerable<string> tagsOfShapesToConvert);
            CyCustErr SetFillColor(string tag, Color color);
            CyCustErr SetOutlineColor(string tag, Color color);
            CyCustErr SetOutlineWidth(string tag, float width);
            CyCustErr SetOutlineLineJoin(string tag, LineJoin lineJoin);
            CyCustErr ClearOutline(string tag);
            CyCustErr ShapesMoveTo(string tag, PointF newLocation);
            CyCustErr ShapesMoveBy(string tag, PointF offset);
            CyCustErr ShapesRotate(string tag, float degrees);
            CyCustErr ShapesFlipVertical(string tag);
            CyCustErr ShapesFlipHorizontal(string tag);
            CyCustErr ShapesRemove(string tag);
            CyCustErr RemoveAllShapes();
            CyCustErr BringToFront(string tag);
            CyCustErr SendToBack(string tag);
        }
        public interface ICySymbolShapeQuery_v1
        {
            /// <summary>
            /// The only query is bounds by tag, and both shape editor versions inherit it.
            /// </summary>
            System.Drawing.RectangleF GetShapeBounds(string tag);
        }
        public interface ICySystemBuilderCompArgs_v1
        {
            ICyInstQuery_v1 InstQuery { get; }
            ICyTerminalQuery_v1 TermQuery { get; }
            string DefaultValue { get; }
        }
        public interface ICySystemBuilderComp_v1
        {
            /// <summary>
            /// Title and body are produced separately through out strings from the same args
            /// object, which also carries a DefaultValue string.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr GetTitleText(ICySystemBuilderCompArgs_v1 args, out string title);
            NorleNo.Extensions.Common.CyCustErr GetBodyText(ICySystemBuilderCompArgs_v1 args, out string bodyText);
        }
        /// <summary>
        /// The terminal editor handed to ICyShapeCustomize_v2 through ICyShapeCustomizeArgs_v1.
        /// </summary>
        public interface ICyTerminalEdit_v2 : ICyTerminalEdit_v1
        {
        }
        /// <summary>
        /// Mutations address terminals by canonical name, except ChangeTerminalDefVerilogValue,
        /// whose parameter is simply called name.
        /// </summary>
        public interface ICyTerminalEdit_v1 : ICyTerminalQuery_v1
        {
            NorleNo.Extensions.Common.CyCustErr TerminalRename(string oldCanonicalName, string newCanonicalName);
            /// <summary>
            /// The second TerminalAdd overload takes one further bool after showTermName; the
            /// remaining parameters are identical.
            /// </summary>
            NorleNo.Extensions.Common.CyCustErr TerminalAdd(string canonicalName, CyCompDevTermDir direction, CyCompDevTermType type, System.Drawing.PointF location, string defVlogExpr, float rotateBy, bool showTermName);
            NorleNo.Extensions.Common.CyCustErr TerminalAdd(string canonicalName, CyCompDevTermDir direction, CyCompDevTermType type, System.Drawing.PointF location, string defVlogExpr, float rotateBy, bool showTermName, bool putTermNameNearTerminal);
            NorleNo.Extensions.Common.CyCustErr TerminalDelete(string canonicalName);
            NorleNo.Extensions.Common.CyCustErr RemoveAllTerminals();
            NorleNo.Extensions.Common.CyCustErr HideAllTerminals();
            NorleNo.Extensions.Common.CyCustErr ChangeTerminalType(string canonicalName, CyCompDevTermType newType);
            NorleNo.Extensions.Common.CyCustErr ChangeTerminalDefVerilogValue(string name, string defVerilogValue);
            NorleNo.Extensions.Common.CyCustErr ChangeTerminalVisibilityExpr(string canonicalName, string expr);
            NorleNo.Extensions.Common.CyCustErr SetMustConnectIfVisible(string canonicalName, bool value);
            NorleNo.Extensions.Common.CyCustErr SetIsBurriedPin(string canonicalName, bool value);
        }
        /// <summary>
        /// Most members take a canonical name; GetTermName goes from a base name, and
        /// GetTermBaseName the other way, from a canonical name to a base name.
        /// </summary>
        public interface ICyTerminalQuery_v1
        {
            int TerminalCount { get; }
            IEnumerable<string> GetTerminalNames();
            bool DoesTermExist(string canonicalName);
            CyCompDevTermDir GetTermDirection(string canonicalName);
            CyCompDevTermType GetTermType(string canonicalName);
            string GetTermBaseName(string canonicalName);
            string GetTermName(string baseName);
            string GetTermDefaultVlogExpr(string canonicalName);
            string GetTermSigSegName(string canonicalName);
            string GetTermSigSegScalarName(string canonicalName);
            string GetTermSigSegBaseName(string canonicalName);
            int GetTermSigSegWidth(string canonicalName);
            bool GetHasNoDrivers(string canonicalName);
            bool IsTermScalar(string canonicalName);
            int GetTermLeftIdx(string canonicalName);
            int GetTermRightIdx(string canonicalName);
            int GetTermMinIdx(string canonicalName);
            int GetTermMaxIdx(string canonicalName);
            int GetTermWidth(string canonicalName);
            bool GetMustConnectIfVisible(string canonicalName);
            bool GetIsBurriedPin(string canonicalName);
            /// <summary>
            /// The two GetClockData overloads differ by a leading instance path string; both return
            /// a mutable List, not an IEnumerable.
            /// </summary>
            System.Collections.Generic.List<CyClockData> GetClockData(string baseName, int ix);
            System.Collections.Generic.List<CyClockData> GetClockData(string instPath, string baseName, int ix);
            System.Collections.Generic.List<string> GetClockIds(string termName, int ix);
            CyClockData GetSourceClockData(CyClockData clkData);
            /// <summary>
            /// ICyInstQuery_v1 declares a Preferences property of this same type, so a class
            /// implementing both interfaces can serve both with one public property.
            /// </summary>
            NorleNo.Extensions.Gde.IDralaLixEntryPrefs_v1 Preferences { get; }
        }
        public interface ICyToolTipCustomize_v1
        {
            string CustomizeToolTip(ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery);
        }
        public interface ICyVerilogCustomize_v1
        {
            NorleNo.Extensions.Common.CyCustErr CustomizeVerilog(ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery, out string codeSnippet);
        }
        public interface ICyVoltageQuery_v1
        {
            /// <summary>
            /// All supply and reference figures are plain doubles; only ReferenceCurrent uses a
            /// dedicated type.
            /// </summary>
            double VDDA { get; }
            double VDDIO0 { get; }
            double VDDIO1 { get; }
            double VDDIO2 { get; }
            double VDDIO3 { get; }
            double SystemReference { get; }
            double BandgapReference { get; }
            NorleNo.Extensions.Gde.CyArefCurrent_v1 ReferenceCurrent { get; }
        }
    }

    namespace Scc
    {
        /// <summary>
        /// The numeric values are given explicitly, so reordering or inserting members does not
        /// shift them. Any stored or compared integer stays tied to the same status.
        /// NA answers a plug-in that cannot tell an item's status; NOT_CONTROLLED, CHECKED_OUT,
        /// CHECKED_IN and READ_ONLY (ReadOnly) name the same values as NOSCC, CHECKEDOUT, CHECKEDIN
        /// and CANT_WRITE.
        /// </summary>
        public enum CySCCItemStatus
        {
            NOSCC = 0,
            CHECKEDOUT = 1,
            HIJACKED = 2,
            CHECKEDIN = 3,
            NA = 4,
            ERROR = 5,
            CANT_WRITE = 6,
            LATEST = 7,
            OUT_OF_DATE = 8,
            ADD_PENDING = 9,
            OUT_OF_SCC_CONTROL = 10,
            /// <summary>
            /// Each alias shares its numeric value with the original, so a switch cannot list both
            /// names as separate case labels, and Enum.ToString on such a value may print either
            /// name.
            /// </summary>
            NOT_CONTROLLED = NOSCC,
            CHECKED_OUT = CHECKEDOUT,
            CHECKED_IN = CHECKEDIN,
            READ_ONLY = CANT_WRITE,
            ReadOnly = CANT_WRITE
        }
        /// <summary>
        /// Takes a batch of canonical file paths and returns string and CyCustErr pairs; the other
        /// three delegates work on a single canonical path.
        /// </summary>
        public delegate IEnumerable<KeyValuePair<string, CyCustErr>> CySCCActionListDel(IEnumerable<string> canFilePaths);
        public delegate string CySCCGetPropertiesDel(string canPath);
        public delegate CyCustErr CySCCRenameDirDel(string canDirPath, string newDirName);
        public delegate CyCustErr CySCCRenameFileDel(string canFilePath, string newFileName);
    }
}
