/*
 * Gives the automation interface access to the example project browser: family filter names,
 * keywords, project wrappers, filtering, main source text, and adding an example to a workspace.
 * Each member does its work inside SafeCall or SafeCallCustom. The methods with out parameters
 * capture their result in a local variable inside the delegate and copy it out after the call
 * returns, so the out value stays null when the delegate never assigns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// This class provides access to the example project browser component
    /// of PrivoNo Creator.
    /// </summary>
    internal class CyAutoPmExPrjBrowser : CyAutoFwkBase, ICyAutoPmExPrjBrowser
    {
        public CyAutoPmExPrjBrowser(WellaTo fwk) : base(fwk)
        {
        }

        // Protected for easy testing
        protected CyExamplePrjMgr GetExPrjMgr()
        {
            // Protected and non-static, so a test subclass can hide it with its own manager; it is
            // not virtual.
            return CyPrjMgr.GetAppPlugin().ExamplePrjMgr;
        }

        public IEnumerable<string> AllDeviceFamilies
        {
            get
            {
                return SafeCallCustom<IEnumerable<string>>(delegate
                    {
                        // Get all the filters for the example project browswer
                        var fams = new List<string>();
                        // The "All" resource entry always comes first, followed by the name of
                        // each primary container that has devices.
                        fams.Add(CyPrjMgmtResource.All);
                        foreach (var cntnr in CyDcUtils.AllPrimaryContainersWithDevices)
                        {
                            fams.Add(cntnr.Name);
                        }
                        return fams;
                    });
            }
        }

        public IEnumerable<string> AllKeywords
        {
            get
            {
                return SafeCallCustom<IEnumerable<string>>(delegate
                {
                    var exPrjMgr = GetExPrjMgr();
                    // A browser control is built with a null second argument only to read its
                    // keyword list, and null is then passed to AllKeywords.
                    var browser = new CyExamplePrjBrowserControl(exPrjMgr, null);
                    // All keywords
                    return browser.AllKeywords(null);
                });
            }
        }

        public IEnumerable<ICyAutoPmExPrj> AllExampleProjects
        {
            get
            {
                return SafeCallCustom<IEnumerable<ICyAutoPmExPrj>>(delegate
                    {
                        var exPrjMgr = GetExPrjMgr();
                        var prjs = new List<ICyAutoPmExPrj>();
                        WellaTo fwk = GetFramework();
                        // A new wrapper is made for each example project on every read of this
                        // property.
                        foreach (var prj in exPrjMgr.ExampleProjects)
                        {
                            prjs.Add(new CyAutoPmExPrj(fwk, prj));
                        }
                        return prjs;
                    });
            }
        }

        public CyAutoErr FilterExamplePrjs(CyAutoPmExPrjFilterInfo info, out string[] filteredExPrjs)
        {
            List<string> _filteredExPrjs = null;
            CyAutoErr err = SafeCall(delegate
            {
                var exPrjMgr = GetExPrjMgr();
                string error;
                var pItems = new CyBrowserItems(exPrjMgr.WorkspaceDict);
                pItems.FilterResult(info, null, out error);

                var prjs = new List<string>();

                // Names from local items in every group come first, followed by the example names
                // of online items.
                foreach (var items in pItems.LocalItems.Values)
                {
                    foreach (var exPrj in items)
                    {
                        prjs.Add(exPrj.PrjName);
                    }
                }
                foreach (var webKitItem in pItems.OnlineItems)
                {
                    prjs.Add(webKitItem.Example.Name);
                }

                _filteredExPrjs = prjs;
                return CyAutoErr.Ok;
            });
            // If SafeCall fails before the list is assigned it stays null, and the output is then
            // null with the error returned.
            filteredExPrjs = _filteredExPrjs == null ? null : _filteredExPrjs.ToArray();
            return err;
        }

        public CyAutoErr GetMainText(string projName, out string[] mainText)
        {
            string[] _mainText = null;
            CyAutoErr err = SafeCall(delegate
            {
                // GetExampleProjectItem returns null when no name matches, and GetMainDotCText is
                // then called on that result.
                var exPrj = GetExampleProjectItem(CyPrjMgr.GetAppPlugin().ExamplePrjMgr, projName);
                _mainText = exPrj.GetMainDotCText();
                return CyAutoErr.Ok;
            });
            // If the delegate does not get as far as setting _mainText, mainText is null.
            mainText = _mainText;
            return err;
        }

        public CyAutoErr FilterComponentBasedExamplePrjs(IEnumerable<string> namesToMatch, out string[] filteredExPrjs)
        {
            List<string> _filteredExPrjs = null;
            CyAutoErr err = SafeCall(delegate
            {
                var exPrjMgr = GetExPrjMgr();
                string error;
                var pItems = new CyBrowserItems(exPrjMgr.WorkspaceDict);
                // Uses an empty filter together with the given names, and only local matches are
                // collected, so online items are never included here.
                pItems.FilterResult(new CyAutoPmExPrjFilterInfo(string.Empty, null), namesToMatch.ToArray(), out error);
                var localFullMatches = pItems.LocalItems;
                var projMatches = new List<string>();
                foreach (var items in localFullMatches.Values)
                {
                    foreach (var exPrj in items)
                    {
                        projMatches.Add(exPrj.PrjName);
                    }
                }

                _filteredExPrjs = projMatches;
                return CyAutoErr.Ok;
            });
            filteredExPrjs = _filteredExPrjs == null ? null : _filteredExPrjs.ToArray();
            return err;
        }

        public CyAutoErr AddExamplePrjToWks(CyAutoPmAddExPrjInfo info, out ICyAutoPmPrj openedPrj)
        {
            ICyAutoPmPrj _openedPrj = null;
            var err = SafeCall(delegate
            {
                var exPrjMgr = GetExPrjMgr();
                var exPrj = GetExampleProjectItem(exPrjMgr, info.ProjectToAdd.Name);
                // IsAddToNewWorkspace chooses between a new workspace and the current one.
                CyWkspAction wsAction = info.IsAddToNewWorkspace ? CyWkspAction.AddToNewWksp : CyWkspAction.AddToCurrentWksp;
                var addInfo = new CyExamplePrjInfo(exPrj, info.TargetCanonicalPath, wsAction, info.ProjectDeviceFamilyName, null);
                var fwk = GetFramework();
                 var prj = CyExamplePrjMgr.CreateExampleProject(addInfo, info.PrjName, info.WksName, null, null);
                     // The created project is wrapped for automation with the same framework
                     // object.
                     _openedPrj = new CyAutoPmPrj(fwk, prj);
                return CyAutoErr.Ok;
            });
            openedPrj = _openedPrj;
            return err;
        }

        /// <summary>
        /// Returns the first example project whose name matches exactly, using the ordinal,
        /// case-sensitive comparison of string.Equals, or null if none matches.
        /// </summary>
        internal static CyExamplePrjItem GetExampleProjectItem(CyExamplePrjMgr exPrjMgr, string examplePrjName)
        {
            CyExamplePrjItem exPrj = null;
            var exPrjs = exPrjMgr.ExampleProjects;
            foreach (var item in exPrjs)
            {
                if (string.Equals(examplePrjName, item.PrjName))
                {
                    exPrj = item;
                    break;
                }
            }
            return exPrj;
        }
    }
}
