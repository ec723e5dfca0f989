/*
 * Shows a hardware resource meter as a tree table. UpdateUsage asks the project's chip model for
 * total resource usage, groups the entries by category under header rows, and builds a nested row
 * for each entry with a progress cell. The cell's color reflects the entry's load and its opacity
 * reflects staleness. Two stale flags set during UpdateUsage are read later by GetIsStale while
 * rows are styled, so the styling always follows the last update. A cached snapshot of the
 * displayed data can outlive updates that lack mapped data, and it is dropped when the project or
 * device changes. A companion automation class holds the window weakly and answers queries about
 * rows found by a path of display names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Device.FitLib.Models;

namespace NorleNo.Device.FitLib.DesignWideResources.Resources
{
    [Guid("5F546EC7-5FAA-42e4-A68F-257CF89984B2")]
    public class CyResourceWindowHardware : CyResourceWindow
    {
        /// <summary>
        /// Command ID for this view, passed to the base constructor together with the same menu
        /// text.
        /// </summary>
        public static readonly CyCommandID ResourceMeterId = CyCommandID.ObtainID( "View", ralrilor.DWRResourceMeterMenuText );

        public CyResourceWindowHardware( WellaTo fmk )
            : base( fmk, ResourceMeterId, ralrilor.DWRResourceMeterMenuText, new CyUniqueID( typeof( CyResourceWindowHardware ).Name, typeof( CyResourceWindowHardware ).GUID, "Resource Meter" ),
                ralrilor.DWRResourceWindowTitle, ralrilor.ResourcesWindow, string.Empty )
        {
            AddHelp( "understanding_norleno/framework/Resource_Meter.htm" );

            // With a null fmk the window is still built, but no automation object is registered
            // for it.
            if (fmk != null) {
            fmk.AutomationApp.RegisterResourceMeter(new CyAutoDwrResourceMeter(fmk, this));
            }
        }

        protected override void OnEnter(System.EventArgs e)
        {
            NorleNo.Framework.WellaTo.LogAchievement(NorleNo.Framework.CyAchievement.ViewDWRHardwareResource);

            base.OnEnter(e);
        }

        /// <summary>
        /// Snapshot of the data currently shown. Null forces UpdateUsage to replace it whatever the
        /// new data looks like.
        /// </summary>
        private CyDisplayedData m_currentData;
        /// <summary>
        /// Both flags start true, so entries whose stale factor depends on them are dimmed until
        /// the first UpdateUsage sets them.
        /// </summary>
        private bool m_hasMappedDataStale = true;
        private bool m_isTargetStale = true;
        /// <summary>
        /// Immutable snapshot tagged with the project it came from, so UpdateUsage can tell when
        /// cached data belongs to another project.
        /// </summary>
        private class CyDisplayedData
        {
            public readonly Guid ProjectID;
            public readonly ReadOnlyCollection<CyUsedResourceData> Datas;
            public readonly bool HasMappedData;

            public CyDisplayedData( Guid projectId, List<CyUsedResourceData> datas, bool hasMappedData )
            {
                ProjectID = projectId;
                Datas = new ReadOnlyCollection<CyUsedResourceData>( datas );
                HasMappedData = hasMappedData;
            }
        }

        protected override void OnCurrentProjectChanged( CyPrjMgmtWrkspcCurPrjChangeEventArgs e )
        {
            // Clearing the snapshot makes the next update show the new project's data even if that
            // data has no mapping yet.
            m_currentData = null;
            base.OnCurrentProjectChanged( e );
        }

        protected override void OnDeviceChanged()
        {
            m_currentData = null;
            base.OnDeviceChanged();
        }

        protected override void UpdateUsage( CyPrjMgmtProjectPrivoNoExe project )
        {
            // Any build status other than UpToDate marks the target stale, which dims entries with
            // the BUILD_UP_TO_DATE factor.
            m_isTargetStale = (project.IsTargetUpToDate(project.GetBuildContexts()) != CyPrjMgmtBuildStatus.UpToDate);
            ICyChipModel chipModel = project.DWRMgr.GetResourceModel<ICyChipModel>(CyResourceType.Chip);
            m_table.SuspendBoundsUpdates();
            bool hasMappedData;
            List<CyUsedResourceData> datas = chipModel.CalculateTotalResourceUsage(out hasMappedData);
            m_hasMappedDataStale = !hasMappedData;
            // The new data replaces the snapshot unless the cached snapshot is for the same
            // project, has mapped data, and the new result lacks it. Example: after a mapped build
            // shows 40% usage, a later unmapped calculation keeps the 40% figures on screen.
            // m_hasMappedDataStale is then true, so entries with the HAS_MAPPED_DATA factor draw
            // translucent.
            bool needsRefresh = (m_currentData == null || !m_currentData.HasMappedData || m_currentData.ProjectID != project.ProjectID) ? true : hasMappedData;
            if( needsRefresh ) {
                m_currentData = new CyDisplayedData( project.ProjectID, datas, hasMappedData );
            }
            // Rows are rebuilt from the snapshot on every update, not patched.
            m_table.Rows.Clear();

            // Categories arrive in ascending enum order, so headers appear in that order.
            foreach( KeyValuePair<CyUsedResourceCategory, List<CyUsedResourceData>> pair in SortByCategory( m_currentData.Datas ) )
            {
                CyUsedResourceCategory category = pair.Key;
                List<CyUsedResourceData> categoryDatas = pair.Value;
                // INTERNAL entries are never shown, either here or among sub-entries in CreateRow.
                if( category == CyUsedResourceCategory.INTERNAL ) {
                    continue;
                }
                string headerText = GetDisplayText( category );
                CyTableViewRow header = AddHeaderRow( headerText );
                foreach( CyUsedResourceData data in categoryDatas ) {
                    CyTableViewRow resRow = CreateRow( data, 0 );
                    header.Rows.Add( resRow );
                }
            }
            m_table.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Expects the row's Tag to already hold its CyUsedResourceData, as CreateRow arranges
        /// before calling. Text is black with the same opacity that GetAlpha gives the progress
        /// bar.
        /// </summary>
        protected override void SetupRowStyle( CyTableViewRow row, int depth )
        {
            base.SetupRowStyle( row, depth );
            if( row.DefaultCellStyle == null ) {
                row.DefaultCellStyle = new CyTableViewStyle();
            }

            CyUsedResourceData data = GetResourceUsage( row );

            int a = GetAlpha( data );

            Color foreColor = Color.FromArgb( a, Color.Black );
            row.DefaultCellStyle.ForeColor = foreColor;
            row.DefaultCellStyle.BackColor = Color.White;
        }

        /// <summary>
        /// Maps an entry's stale factor to the flags set by the last UpdateUsage. NONE is never
        /// stale, and any factor not listed is always treated as stale.
        /// </summary>
        internal bool GetIsStale(CyUsedResourceData data)
        {
            switch(data.StaleFactor)
            {
                case CyStaleFactor.NONE: return false;
                case CyStaleFactor.HAS_MAPPED_DATA: return m_hasMappedDataStale;
                case CyStaleFactor.BUILD_UP_TO_DATE: return m_isTargetStale;
                default: return true;
            }
        }

        /// <summary>
        /// Builds a name cell and a progress cell, then recurses into sub-entries with depth one
        /// greater, skipping INTERNAL ones. The bar is clamped to 100 while the text keeps the real
        /// value, so an entry at 130% shows a full bar labelled with its own MeterDisplayValue.
        /// </summary>
        private CyTableViewRow CreateRow( CyUsedResourceData data, int depth )
        {
            string resVal = data.MeterDisplayValue;
            Color row = GetDisplayColor( data );
            CyTableViewProgressCell progressCell = new CyTableViewProgressCell( false, 100, (data.MeterPercent > 100) ? 100 : data.MeterPercent ) {
                Text = resVal,
                ProgressBarColor = row
            };
            CyTableViewRow row1 = new CyTableViewRow( new CyTableViewCell[] {
                new CyTableViewTextCell( false, data.DisplayName ),
                progressCell
            } ) {
                // Tag is set in the initializer, before SetupRowStyle, because styling reads the
                // data back from the Tag.
                Tag = data
            };
            SetupRowStyle( row1, depth );

            foreach( CyUsedResourceData subData in data.SubData ) {
                if( subData.Category == CyUsedResourceCategory.INTERNAL ) {
                    continue;
                }
                CyTableViewRow row2 = CreateRow( subData, depth + 1 );
                row2.Tag = subData;
                row1.Rows.Add( row2 );
            }
            // Each row is collapsed after its children are attached, so the tree opens showing
            // only categories and top-level entries.
            row1.Expanded = false;
            return row1;
        }

        /// <summary>
        /// Only OVER_USED turns red. GOOD and every other load draw DarkSeaGreen, and the alpha
        /// matches the row text.
        /// </summary>
        private Color GetDisplayColor(CyUsedResourceData data)
        {
            Color row;
            switch( data.Load ) {
                case CyUsedResourceLoad.GOOD:
                    row = Color.DarkSeaGreen;
                    break;

                case CyUsedResourceLoad.OVER_USED:
                    row = Color.Red;
                    break;

                default:
                    row = Color.DarkSeaGreen;
                    break;
            }

            int a = GetAlpha(data);
            row = Color.FromArgb(a, row);
            return row;
        }

        private int GetAlpha(CyUsedResourceData data)
        {
            // Stale entries use alpha 0x64 (100 of 255) and are drawn faint; fresh entries are
            // fully opaque.
            const int staleAlpha = 0x64;
            return GetIsStale(data) ? staleAlpha : 255;
        }

        /// <summary>
        /// Categories without an entry here fall back to the enum member name.
        /// </summary>
        private static string GetDisplayText( CyUsedResourceCategory cat )
        {
            switch( cat ) {
                case CyUsedResourceCategory.SYSTEM:
                    return "System";

                case CyUsedResourceCategory.COMMUNICATION:
                    return "Communication";

                case CyUsedResourceCategory.DIGITAL:
                    return "Digital";

                case CyUsedResourceCategory.ANALOG:
                    return "Analog";

                case CyUsedResourceCategory.MEMORY:
                    return "Memory";

                default:
                    return cat.ToString();
            }
        }

        /// <summary>
        /// Groups entries by category in a SortedDictionary, so keys come out in ascending enum
        /// order. Entries within a category keep their input order, and a category with no entries
        /// never appears.
        /// </summary>
        private static IEnumerable<KeyValuePair<CyUsedResourceCategory, List<CyUsedResourceData>>> SortByCategory( IEnumerable<CyUsedResourceData> datas )
        {
            SortedDictionary<CyUsedResourceCategory, List<CyUsedResourceData>> ret = new SortedDictionary<CyUsedResourceCategory, List<CyUsedResourceData>>();
            foreach( CyUsedResourceData data in datas ) {
                List<CyUsedResourceData> items;
                if( !ret.TryGetValue( data.Category, out items ) ) {
                    items = new List<CyUsedResourceData>();
                    ret[data.Category] = items;
                }
                items.Add( data );
            }

            return ret;
        }

        /// <summary>
        /// Walks the path one level at a time from the top-level rows, taking the first row whose
        /// name cell text equals the segment exactly. Example: ("Digital", "X") finds the "Digital"
        /// header and then its child "X". Returns null if any segment is missing, and also for an
        /// empty path, since ret is never set.
        /// </summary>
        internal CyTableViewRow GetRow(params string[] path)
        {
            CyTableViewRowCollection currList = m_table.Rows;
            CyTableViewRow ret = null;
            foreach (string seg in path)
            {
                bool segWasFound = false;
                foreach (CyTableViewRow curr in currList.GetItems())
                {
                    if (curr.Cells[COL_NAME].Value.ToString() == seg)
                    {
                        ret = curr;
                        currList = ret.Rows;
                        segWasFound = true;
                        break;
                    }
                }
                // A missed segment ends the search at once rather than trying deeper levels.
                if (segWasFound) { continue; }
                return null;
            }
            return ret;
        }

        internal string GetDisplayValue(CyTableViewRow row)
        {
            return row.Cells[COL_VALUE].Value.ToString();
        }

        /// <summary>
        /// Returns null when the Tag is absent or is not a CyUsedResourceData.
        /// </summary>
        internal CyUsedResourceData GetResourceUsage(CyTableViewRow row)
        {
            return row.Tag as CyUsedResourceData;
        }
    }

    /// <summary>
    /// Automation facade over the window. Each query resolves the window through the weak reference
    /// and runs inside SafeCall, which turns the delegate's result into the returned CyAutoErr.
    /// </summary>
    internal class CyAutoDwrResourceMeter : CyAutoFwkBase, ICyAutoDwrResourceMeter
    {
        /// <summary>
        /// Weak reference, so the automation object registered in the window's constructor does not
        /// keep the window alive.
        /// </summary>
        private WeakReference m_window;
        public CyAutoDwrResourceMeter(WellaTo fmk, CyResourceWindowHardware window)
            :base(fmk)
        {
            m_window = new WeakReference(window);
        }

        protected CyResourceWindowHardware GetWindow()
        {
            // Strong resolves the weak reference; the message covers the case where the window is
            // gone after the application shuts down.
            return Strong<CyResourceWindowHardware>(m_window, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        public CyAutoErr GetDisplayValue(out string value, params string[] path)
        {
            // The result goes through a local because an out parameter cannot be assigned inside
            // an anonymous method; it is copied out after SafeCall returns.
            string _value = null;
            CyAutoErr err = SafeCall(delegate
            {
                CyResourceWindowHardware window = GetWindow();
                CyTableViewRow row = window.GetRow(path);
                if (row == null) 
                {
                    // A path that matches no row is reported as an error, with the segments joined
                    // by "/".
                    return new CyAutoErr("Cannot find row {0}", string.Join("/", path));
                }
                _value = window.GetDisplayValue(row);
                return CyAutoErr.Ok;
            });

            value = _value;
            return err;
        }

        /// <summary>
        /// The output is false both when the load is not GOOD and when the row is missing; only the
        /// returned error tells the two apart.
        /// </summary>
        public CyAutoErr GetIsUsageGood(out bool value, params string[] path)
        {
            bool _value = false;
            CyAutoErr err = SafeCall(delegate
            {
                CyResourceWindowHardware window = GetWindow();
                CyTableViewRow row = window.GetRow(path);
                if (row == null)
                {
                    return new CyAutoErr("Cannot find row {0}", string.Join("/", path));
                }
                CyUsedResourceData data = window.GetResourceUsage(row);
                _value = (data.Load == CyUsedResourceLoad.GOOD);
                return CyAutoErr.Ok;
            });

            value = _value;
            return err;
        }

        public CyAutoErr GetIsUsageOverused(out bool value, params string[] path)
        {
            bool _value = false;
            CyAutoErr err = SafeCall(delegate
            {
                CyResourceWindowHardware window = GetWindow();
                CyTableViewRow row = window.GetRow(path);
                if (row == null)
                {
                    return new CyAutoErr("Cannot find row {0}", string.Join("/", path));
                }
                CyUsedResourceData data = window.GetResourceUsage(row);
                _value = (data.Load == CyUsedResourceLoad.OVER_USED);
                return CyAutoErr.Ok;
            });

            value = _value;
            return err;
        }

        /// <summary>
        /// Unlike the other queries, a missing row is not an error here: the call returns Ok with
        /// false.
        /// </summary>
        public CyAutoErr GetIsDisplayedResource(out bool value, params string[] path)
        {
            bool _value = false;
            CyAutoErr err = SafeCall(delegate
            {
                CyResourceWindowHardware window = GetWindow();
                CyTableViewRow row = window.GetRow(path);
                _value = (row != null);
                return CyAutoErr.Ok;
            });

            value = _value;
            return err;
        }

        public string GetTitleBarText
        {
            get {
                return SafeCallCustom<string>(delegate
                {
                    CyResourceWindowHardware window = GetWindow();
                    return window.TitleBarText;
                });
            }
        }

        /// <summary>
        /// Staleness depends on the window's flags from the last UpdateUsage, through the same
        /// GetIsStale that dims the rows.
        /// </summary>
        public CyAutoErr GetIsUsageStale(out bool value, params string[] path)
        {
            bool _value = false;
            CyAutoErr err = SafeCall(delegate
            {
                CyResourceWindowHardware window = GetWindow();
                CyTableViewRow row = window.GetRow(path);
                if (row == null)
                {
                    return new CyAutoErr("Cannot find row {0}", string.Join("/", path));
                }
                CyUsedResourceData data = window.GetResourceUsage(row);
                _value = window.GetIsStale(data);
                return CyAutoErr.Ok;
            });

            value = _value;
            return err;
        }
    }
}
