/*
 * Exposes the interrupt settings of a design-wide resource model through automation interfaces. A
 * category object resolves a processor by name and hands out a per-processor object. That object
 * reads priority ranges and per-instance interrupt data from the shared model, and writes vector,
 * assignment and priority changes back to it. Both objects hold the model and processor only
 * through weak references and route every call through SafeCall or SafeCallCustom. Name-based
 * operations first map a hierarchical instance name to its GUID path, then act on that path.
 */
using System;
using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Device.FitLib.DesignWideResources.Interrupts;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.DeviceDb;

namespace NorleNo.Device.FitLib.DesignWideResources.Interrupts
{
    /// <summary>
    /// Immutable record of one instance's interrupt settings on a processor; every field is fixed
    /// at construction.
    /// </summary>
    public class CyInterruptData
    {
        public readonly string InstID;
        public readonly bool Assigned;
        public readonly CyPriority Priority;
        public readonly int Vector;

        public CyInterruptData(string instID, bool assigned, CyPriority priority, int vector)
        {
            InstID = instID;
            Assigned = assigned;
            Priority = priority;
            Vector = vector;
        }
    }

    public class CyAutoDwrCategoryInterrupt 
        : CyAutoFwkBase, ICyAutoDwrCategoryInterrupt, ICyAutoDwrCategory
    {
        /// <summary>
        /// Weak, so this wrapper does not keep the model alive; every use goes through GetModel.
        /// </summary>
        private readonly WeakReference m_model;

        public CyAutoDwrCategoryInterrupt(WellaTo fwk, ICyInterruptModel model)
            : base(fwk)
        {
            m_model = new WeakReference(model);
        }

        protected ICyInterruptModel GetModel()
        {
            // Strong is handed the weak reference plus an error message describing access after
            // application tear down.
            return this.Strong<ICyInterruptModel>(m_model, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region ICyAutoDwrCategoryInterrupt Members

        int ICyAutoDwrCategoryInterrupt.InterruptCount
        {
            get
            {
                // SafeCallCustom wraps the model read, so the count comes back through the same
                // guarded path as the other members.
                return SafeCallCustom(() =>
                {
                    return GetModel().NumInterruptsUsed;
                });
            }
        }

        CyAutoErr ICyAutoDwrCategoryInterrupt.GetProcessorInterrupts(string proc, out ICyAutoDwrProcessorInterrupts interrupt)
        {
            // Needed to work around access to out parameter
            CyAutoDwrProcessorInterrupts tmpInterrupt = null;
            // interrupt is assigned only after SafeCall returns, so it stays null if the lambda
            // never reaches a matching processor.
            var err = SafeCall(() =>
            {
                var tmpModel = GetModel();
                var fwk = GetFramework();
                // Matches on each usable processor's ToString text; there is no break, so if
                // several match, the last one wins.
                foreach (CyDcProcessor processor in tmpModel.DWRMgr.SelectedDevice.UsableProcessors)
                {
                    if (processor.ToString() == proc)
                    {
                        tmpInterrupt = new CyAutoDwrProcessorInterrupts(fwk, tmpModel, processor);
                    }
                }

                // OK is returned even when no processor matched, in which case the caller gets a
                // null interrupt.
                return CyAutoErr.OK;
            });

            interrupt = tmpInterrupt;
            return err;
        }

        #endregion
    }

    public class CyAutoDwrProcessorInterrupts
        : CyAutoFwkBase, ICyAutoDwrProcessorInterrupts, ICyAutoDwrCategory
    {
        /// <summary>
        /// Both model and processor are weak references, resolved on each call through GetModel and
        /// GetProcessor.
        /// </summary>
        private readonly WeakReference m_model;
        private readonly WeakReference m_processor;

        public CyAutoDwrProcessorInterrupts(WellaTo fwk, ICyInterruptModel model, CyDcProcessor processor)
            : base(fwk)
        {
            m_model = new WeakReference(model);
            m_processor = new WeakReference(processor);
        }

        protected ICyInterruptModel GetModel()
        {
            return this.Strong<ICyInterruptModel>(m_model, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        protected CyDcProcessor GetProcessor()
        {
            return this.Strong<CyDcProcessor>(m_processor, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Builds a snapshot of one instance's interrupt state: name from the instance, priority,
        /// default flag, vector and assignment from the model for this processor.
        /// </summary>
        private CyAutoDwrInterrupt CreateAutoDwrInterrupt(string guidPath)
        {
            var model = GetModel();
            CyInst inst = model.GetInstance(guidPath);
            CyInterruptData data = model.GetInterruptData(GetProcessor(), guidPath);
            // Values are copied into a new object, so later model changes are not reflected in an
            // entry already returned.
            return new CyAutoDwrInterrupt(inst.HierName, data.Priority.Priority, data.Priority.IsDefault, data.Vector, data.Assigned);
        }

        #region ICyAutoDwrProcessorInterrups Members

        IEnumerable<ICyAutoDwrInterrupt> ICyAutoDwrProcessorInterrupts.InterruptEntries
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    var outList = new List<CyAutoDwrInterrupt>();
                    // One entry per instance ID in the model, each built through
                    // CreateAutoDwrInterrupt against this processor; the list is filled eagerly
                    // inside the guarded call.
                    foreach (string s in GetModel().InstIDs)
                    {
                        outList.Add(CreateAutoDwrInterrupt(s));
                    }

                    return outList;
                });
            }
        }

        int ICyAutoDwrProcessorInterrupts.MinimumPriorityValue
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    // Minimum, maximum and default all come from the same per-processor priority
                    // info.
                    return GetModel().GetPriorityInfo(GetProcessor()).Minimum;
                });
            }
        }

        int ICyAutoDwrProcessorInterrupts.MaximumPriorityValue
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    return GetModel().GetPriorityInfo(GetProcessor()).Maximum;
                });
            }
        }

        int ICyAutoDwrProcessorInterrupts.DefaultPriority
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    return GetModel().GetPriorityInfo(GetProcessor()).Default;
                });
            }
        }

        CyAutoErr ICyAutoDwrProcessorInterrupts.GetInteruptByName(string name, out ICyAutoDwrInterrupt interrupt)
        {
            // Needed to work around access to out parameter
            CyAutoDwrInterrupt tmpInterrupt = null;
            var err = SafeCall(() =>
            {
                // A null or empty result means no instance carries this name; each name-based
                // method returns an error naming the operation in that case.
                string guidPath = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guidPath))
                {
                    return new CyAutoErr("Failure in 'GetInteruptByName'. Unknown interrupt: " + name);
                }


                tmpInterrupt = CreateAutoDwrInterrupt(guidPath);
                return CyAutoErr.OK;
            });

            interrupt = tmpInterrupt;
            return err;
        }

        CyAutoErr ICyAutoDwrProcessorInterrupts.SetVector(string name, int vector)
        {
            var err = SafeCall(() =>
            {
                string guidPath = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guidPath))
                {
                    return new CyAutoErr("Failure in 'SetVector'. Unknown interrupt: " + name);
                }

                var model = GetModel();
                // The vector is passed straight to the model with no range check here.
                model.SetVector(GetProcessor(), guidPath, vector);
                return CyAutoErr.OK;
            });

            return err;
        }

        CyAutoErr ICyAutoDwrProcessorInterrupts.SetAssigned(string name, bool assigned)
        {
            var err = SafeCall(() =>
            {
                string guidPath = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guidPath))
                {
                    return new CyAutoErr("Failure in 'SetAssigned'. Unknown interrupt: " + name);
                }

                var model = GetModel();
                // The model call takes a collection of paths, so the single path is wrapped in a
                // one-element array.
                model.SetAssigned(GetProcessor(), new[] { guidPath }, assigned);
                return CyAutoErr.OK;
            });

            return err;
        }

        CyAutoErr ICyAutoDwrProcessorInterrupts.SetPriority(string name, int priority)
        {
            var err = SafeCall(() =>
            {
                string guidPath = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guidPath))
                {
                    return new CyAutoErr("Failure in 'SetPriority'. Unknown interrupt: " + name);
                }

                var model = GetModel();
                // The false flag marks the priority as explicitly set, so entries later report
                // IsPriorityDefault as false.
                model.SetPriority(GetProcessor(), guidPath, new CyPriority(priority, false));
                return CyAutoErr.OK;
            });

            return err;
        }

        CyAutoErr ICyAutoDwrProcessorInterrupts.SetPriorityToDefault(string name)
        {
            var err = SafeCall(() =>
            {
                string guidPath = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guidPath))
                {
                    return new CyAutoErr("Failure in 'SetPriorityToDefault'. Unknown interrupt: " + name);
                }

                var model = GetModel();
                var processor = GetProcessor();
                // Copies the processor's current default value and flags it as default, so the
                // entry reports both the number and IsPriorityDefault true.
                model.SetPriority(processor, guidPath, new CyPriority(model.GetPriorityInfo(processor).Default, true));
                return CyAutoErr.OK;
            });

            return err;
        }

        #endregion

        /// <summary>
        /// Read-only snapshot returned to automation callers; private setters keep it unchanged
        /// after construction.
        /// </summary>
        [Serializable]
        private class CyAutoDwrInterrupt
            : CyAutoMarshalByRefObject, ICyAutoDwrInterrupt
        {
            public string Name { get; private set; }
            public int Priority { get; private set; }
            public bool IsPriorityDefault { get; private set; }
            public int Vector { get; private set; }
            public bool Assigned { get; private set; }
            public CyAutoDwrInterrupt(string name, int priority, bool isPriorityDefault, int vector, bool assigned)
            {
                Name = name;
                Priority = priority;
                IsPriorityDefault = isPriorityDefault;
                Vector = vector;
                Assigned = assigned;
            }
        }

        /// <summary>
        /// Linear scan over all instance IDs comparing HierName with ordinal string equality; the
        /// first match wins, and null is returned when nothing matches.
        /// </summary>
        private string FindGuidPathByName(string name)
        {
            var model = GetModel();
            foreach (string id in model.InstIDs)
            {
                if (model.GetInstance(id).HierName == name)
                {
                    return id;
                }
            }

            return null;
        }
    }
}
