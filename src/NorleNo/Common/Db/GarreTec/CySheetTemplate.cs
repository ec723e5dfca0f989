/*
 * Holds a sheet template's geometry and names in one replaceable CySheetTemplateData record and
 * exposes them as read-only views, along with the small sheet-size, sheet-undo and merge-info
 * holders used beside it. The full constructor fills that record, marks the template modified,
 * registers an undo proxy with a new sheet manager, adds the display-name doc prop and then
 * applies the file name, which pushes the resolved display name into that prop. Doc-prop edits
 * flow back into the record through UpdateCachedValues except while pvt_SetFileName is writing the
 * prop itself. Undo swaps the whole record in UndoModify, and Clone copies the template by
 * archiving it to memory and reading it back.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;

namespace NorleNo.Common.Db.GarreTec
{
[CyTypeMapper]
[Guid("F57DC232-6CFF-4fab-B4D9-D7087451BAF9")]
[CySerializable(Version = 2)]
public class CySheetTemplate : CySsModel, ICyUndoHost<CySheetTemplateData>, ICyCloneable<CySheetTemplate>
{
	[CyNonSerializable]
	private const string DisplayNameKey = "Doc.DisplayName";

	public static string Extension { get { return ".cysheet"; } }

	public PointF SheetLocation { get { return m_data.Location.PointF; } }
	public SizeF SheetSize { get { return m_data.SheetSize.Size; } }
	public CySheetSize.Unit Units { get { return m_data.SheetSize.SizeUnits; } }
	public RectangleF DrawingBounds { get { return m_data.DrawingBounds.RectangleF; } }
	public string ShortFilename { get { return m_data.ShortFilename; } set { m_data.ShortFilename = value; } }
	public string CanonicalFilename { get { return m_data.CanonicalFilename; } set { m_data.CanonicalFilename = value; } }
	/// <summary>
	/// An empty stored name falls back to the file name without its extension, so a template loaded
	/// from "A4.cysheet" with no display name shows "A4"; a non-empty stored name always wins.
	/// </summary>
	public string DisplayName { get
		{
			if (string.IsNullOrEmpty(m_data.DisplayName) && !string.IsNullOrEmpty(FileName))
			{
				return System.IO.Path.GetFileNameWithoutExtension(FileName);
			}
			return m_data.DisplayName;
		}
	}

	/// <summary>
	/// Requires SetupDocProps to have run, since the looked-up prop is used without a null check;
	/// the full constructor keeps that order.
	/// </summary>
	public override void pvt_SetFileName(string filename)
	{
		base.pvt_SetFileName(filename);
		// While set, UpdateCachedValues ignores change notifications, so a name derived from the
		// file name is not written into m_data.DisplayName as an explicit name.
		m_internallySettingDocPropValue = true;
		ICyDocProp dp = DocProps.Lookup(DisplayNameKey);
		dp.Value = DisplayName;
		m_internallySettingDocPropValue = false;
	}

	/// <summary>
	/// For DisplayName "A4" and a sheet of 11.69 by 8.27 this gives "A4 (11.69" x 8.27")".
	/// </summary>
	public string CompleteDisplayName { get { return string.Format("{0} {1}", DisplayName, FormatSize(SheetSize)); } }

	[CyNonSerializable]
	private object m_tag;
	public object Tag { get { return m_tag; } set { m_tag = value; } }

	/// <summary>
	/// Always writes inch marks and uses default float formatting, whatever unit the size is in.
	/// </summary>
	public static string FormatSize(System.Drawing.SizeF size)
	{
		return string.Format("({0}\" x {1}\")", size.Width, size.Height);
	}

	/// <summary>
	/// All persistent sheet state; UndoModify replaces the whole object rather than editing its
	/// fields.
	/// </summary>
	private CySheetTemplateData m_data;

	// Constructors
	protected CySheetTemplate(CyArchiver ar) : base(ar)
	{
		// Empty
	}

	/// <summary>
	/// Makes a template that is not stored in a file of its own (the built-in templates of
	/// symbols, macros and UDBs).
	/// </summary>
	public CySheetTemplate(System.Drawing.SizeF sheetSize, System.Drawing.RectangleF drawingBounds, CySheetSize.Unit units, string displayName,
		PointF sheetLocation)
		: this(sheetSize, drawingBounds, units, displayName, sheetLocation, string.Empty, string.Empty)
	{
	}

	/// <summary>
	/// The base receives only the canonical name, and fileName is applied last through
	/// pvt_SetFileName. m_data must exist before SetupDocProps reads DisplayName, and the prop must
	/// exist before pvt_SetFileName looks it up.
	/// </summary>
	public CySheetTemplate(System.Drawing.SizeF sheetSize, System.Drawing.RectangleF drawingBounds, CySheetSize.Unit units, string displayName,
		PointF sheetLocation, string fileName, string canonicalFileName) : base(string.Empty, null, canonicalFileName)
	{
		m_data = new CySheetTemplateData();
		m_data.Location = new CyPointF(sheetLocation);
		m_data.SheetSize = new CySheetSize(string.Empty, sheetSize, units);
		m_data.DrawingBounds = new CyRectangleF(drawingBounds);
		m_data.DisplayName = displayName;
		// Stays empty regardless of the fileName argument.
		m_data.ShortFilename = string.Empty;

		// Mark sheet, not schematic, as modified. Otherwise CySchematic will also mark itself as modified.
		// Most of the time this wouldn't be an issue, but we want to make sure the sheet gets written out
		// when the project is first opened.
		SetIsModifiedState(true);

		SheetMgr = new CySheetMgr(this);
		// The proxy in the sheet manager is what routes undo of template changes back to this
		// object's UndoModify.
		SheetMgr.Insert(new CySheetTemplateUndoProxy(this));
		SetupDocProps();
		pvt_SetFileName(fileName);
	}

	protected CySheetTemplate(CySheetTemplate src, ICyCloneHelper helper) : base(src,helper)
	{
		// Reuses the helper's clone of the data, so objects cloned in the same pass share one
		// copy.
		m_data = (CySheetTemplateData)helper.GetClonedItem(src.m_data);
	}

	[CyClonerV2]
	[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	private CySheetTemplate Cloner(ICyCloneHelper helper)
	{
		CySheetTemplate newSheetTemplate = new CySheetTemplate(this, helper);
		return newSheetTemplate;
	}

	// This must be a method (not a property, indexer, or constructor)
	public IEnumerable<CyShape> GetClonedShapes()
	{
		// m_data is briefly null inside UndoModify, so nothing is yielded then.
		if (m_data != null)
		{
			// A lazy iterator: each shape is cloned only as the caller advances, in the order the
			// sorted cartons come back.
			foreach (CyCarton carton in GetAllSortedCartons(true))
			{
				// This is done so the shape doesn't know what schematic it was cloned from
				CyShape newShape = (CyShape)carton.GdeShape.Shape.Clone();

				// Clones are made read-only and unselectable and lose their z-order, so they sit
				// as fixed background on whatever sheet uses them.
				newShape.Editable = false;
				newShape.Selectable = false;
				newShape.ClearZorder();

				yield return newShape;
			}
		}
	}

	/// <summary>
	/// Only UndoModify is supported for this host; insert and remove always throw.
	/// </summary>
	public CySheetTemplateData UndoInsert(CySheetTemplateData obj)
	{
		throw new Exception("This method is not used. Calling it is a mistake on the caller's part. UndoModified should be the only ICyUndoHost method used.");
	}

	public CySheetTemplateData UndoRemove(CySheetTemplateData obj)
	{
		throw new Exception("This method is not used. Calling it is a mistake on the caller's part. UndoModified should be the only ICyUndoHost method used.");
	}

	/// <summary>
	/// Installs obj as the live data and returns the object it replaced, so passing that return
	/// value back in reverses the step.
	/// </summary>
	public CySheetTemplateData UndoModify(CySheetTemplateData obj)
	{
		CySheetTemplateData currentCopy = (CySheetTemplateData)GetUndoObj(obj.UndoObjId);

		// We want CySsModel::staticObjInfo.SetValue(this, value) to be called on the CyUndoObjImpl fields
		// but we don't actually want CySheetTemplate::staticObjInfo.SetValue(this, value) to be called
		// on the CySheetTemplateData fields
		m_data = null;
		// Detaches the outgoing copy so it no longer refers back to this template.
		currentCopy.UndoHost = null;
		SetUndoObj(obj);
		SetIsModified(obj);
		m_data = obj;

		return currentCopy;
	}

	private void SetupDocProps()
	{
		DocProps.Add(new CyDocProp<string>(DisplayNameKey, string.Empty, DisplayName, false, "Sheet Template"));
	}

	[CyNonSerializable]
	private bool m_internallySettingDocPropValue;

	/// <summary>
	/// While the internal flag is set every change is ignored, including ones that would otherwise
	/// go to the base.
	/// </summary>
	protected override void UpdateCachedValues(ICyDocProp changedProperty)
	{
		if (!m_internallySettingDocPropValue)
		{
			switch (changedProperty.Name)
			{
			case DisplayNameKey:
				m_data.DisplayName = changedProperty.Value.ToString();
				break;
			default:
				base.UpdateCachedValues(changedProperty);
				break;
			}
		}
	}

	/// <summary>
	/// Adds paper size and margins derived from the sheet geometry. For an 11 by 8.5 sheet with
	/// bounds at left 0.5, top 0.5, width 10 and height 7.5, right is 11 - 10 - 0.5 = 0.5 and
	/// bottom is 8.5 - 7.5 - 0.5 = 0.5.
	/// </summary>
	protected override SortedDictionary<ICyDocProp, TypeConverter> GetSemanticDescriptionFileDocProps()
	{
		SortedDictionary<ICyDocProp, TypeConverter> dict = base.GetSemanticDescriptionFileDocProps();

		CyDocProp<string> dp = new CyDocProp<string>("PaperSize", string.Empty, FormatSize(SheetSize), false, "Sheet Template");
		dict[dp] = TypeDescriptor.GetConverter(dp.Value);

	    float top, bottom, left, right;
	    string formattedText;
        top = DrawingBounds.Top;					// Note: In CADD units Y means down, so the top has the smaller Y value
	    bottom = SheetSize.Height - DrawingBounds.Height - top;
	    left = DrawingBounds.Left;
	    right = SheetSize.Width - DrawingBounds.Width - left;

		formattedText = string.Format("Top: {0}, Left: {1}, Right: {2}, Bottom: {3}", top, left, right, bottom);

		dp = new CyDocProp<string>("Margins", string.Empty, formattedText, false, "Sheet Template");
		dict[dp] = TypeDescriptor.GetConverter(dp.Value);

		return dict;
	}

	/// <summary>
	/// Returns null when no workspace is open or no workspace file matches this template's absolute
	/// path.
	/// </summary>
	protected override CyPrjMgmtProject FindOwningProject()
	{
		CyPrjMgmtProject owningProject = null;
		CyPrjMgr plugin = CyPrjMgr.GetAppPlugin();
		if (plugin.CurrentWrkspc != null)
		{
			CyPrjMgmtFile owningFile = plugin.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(FileName).Value, false);
			if (owningFile != null)
			{
				owningProject = owningFile.Project;
			}
		}
		return owningProject;
	}

	#region Serialization
	/// <summary>
	/// Version 1 archives carry no display-name doc prop, so it is created on load.
	/// </summary>
	[CyOnDeserializationFixup]
	[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
	{
		uint deserializingVersion = cd.Version;
		ZalroVio.SuppressUnused(id);

		switch (deserializingVersion)
		{
			case 1:
				{
					// This handles the upgrade of a CySheetTemplate from version 1 to version 2
					SetupDocProps();
				}
				break;
		}
	}
	#endregion Serialization

	/// <summary>
	/// Deep copy by archive round trip; the stream must be rewound before reading, or
	/// deserialization starts at its end.
	/// </summary>
	public CySheetTemplate Clone()
	{
		using (System.IO.MemoryStream memfile = new System.IO.MemoryStream())
		{
			CyArchiver.CreateAndSerialize(memfile, this);
			memfile.Position = 0;
			return (CySheetTemplate)CyArchiver.CreateAndDeserialize(memfile);
		}
	}

	#region ICloneable Members

	object ICloneable.Clone()
	{
		return Clone();
	}

	#endregion
}

/// <summary>
/// Plain holder of a size, its unit and a display name; the copy constructor copies the three
/// fields one by one.
/// </summary>
[CyTypeMapper]
[Guid("F7246BAB-4834-4a2b-9B3F-01C459A2FFC5")]
[CySerializable(Version = 1)]
public class CySheetSize
{
	private CySizeF m_size;
	private Unit m_units;
	private string m_displayName;

	public SizeF Size { get { return m_size.SizeF; } }
	public Unit SizeUnits { get { return m_units; } }
	public string DisplayName { get { return m_displayName; } }

	[Guid("3E04DC51-E0C8-48f5-A109-1CFFAB503B13")]
	[CyTypeMapper]
	public enum Unit
	{
		Inches,
		/// <summary>Millimetres; used by sheet templates made to metric paper sizes.</summary>
		Milimeters,
		/// <summary>
		/// Aliases share the underlying value of Inches, so either spelling compares equal.
		/// </summary>
		Inch = Inches,
		IN = Inches,
		/// <summary>
		/// Both spellings of millimetres map to the same value.
		/// </summary>
		Millimeters = Milimeters,
	}

	protected CySheetSize(CyArchiver ar)
	{
		ZalroVio.SuppressUnused(ar);
		// Nothing to do, all handled by OnDeserializationFixup
	}

	public CySheetSize(string displayName, System.Drawing.SizeF size, Unit units)
	{
		m_displayName = displayName;
		m_size = new CySizeF(size);
		m_units = units;
	}

	public CySheetSize(CySheetSize src)
	{
		m_size = src.m_size;
		m_units = src.m_units;
		m_displayName = src.m_displayName;
	}
}


/// <summary>
/// Records the sheet name and the operation to reverse; insert and remove are carried out by the
/// host, which must be a CySchematic, or the cast yields null and the call throws.
/// </summary>
public class CySheetUndoInfo : CyUndoObjImpl
{
	public enum OperationType
	{
		DISABLE,
		ENABLE  // NOT USED YET.  can't seem to enable things with the ctrl-e shortcut...
	}

	public OperationType Operation { get; private set; }
	public readonly string SheetName;

	public CySheetUndoInfo(string sheetname, OperationType operationToUndo)
	{
		SheetName = sheetname;
		Operation = operationToUndo;
	}

	public override ICyUndoObj UndoInsert(ICyUndoHost host)
	{
		// Let the schematic actually deal with this one
		CySchematic sch = host as CySchematic;
		sch.UndoInsert(this);
		return this;
	}

	public override ICyUndoObj UndoRemove(ICyUndoHost host)
	{
		CySchematic sch = host as CySchematic;
		sch.UndoRemove(this);
		return this;
	}

	/// <summary>
	/// No modify step or undo copy exists for this record; both return null.
	/// </summary>
	public override ICyUndoObj UndoModify(ICyUndoHost host)
	{
		//Empty
		return null;
	}

	public override ICyUndoObj CopyForUndo()
	{
		//Empty
		return null;
	}

	public override void RemoveFromHost(ICyUndoHost host)
	{
		//Empty
	}
}

/// <summary>
/// Pairs a disableable item with its current name and a proposed new one; NewName is the only
/// member that can change after construction.
/// </summary>
public class CyMergeInfo
{
	public enum InfoType
	{
		NONE,
		INSTANCE,
		WIRE,
		SCH_TERM,
	}

	public InfoType Type { get; private set; }
	public string TypeName { get; private set; }
	public string CurrentName { get; private set; }
	public string NewName { get; set; }
	public ICyDisableable Item { get; private set; }

	public CyMergeInfo(InfoType type, string typeName, string currentName, string newName, ICyDisableable item)
	{
		Type = type;
		TypeName = typeName;
		CurrentName = currentName;
		NewName = newName;
		Item = item;
	}
}

} // namespace NorleNo.Common.Db.GarreTec
