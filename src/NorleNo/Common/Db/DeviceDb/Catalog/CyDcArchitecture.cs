/*
 * Represents a top-level hardware architecture node in the device catalog: a named container with
 * no parent whose children include its dies. Its system name is its container name, and both die
 * lookups and its processor type are answered by walking those children.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcArchitecture : CyDcElementContainer, ICyDcHardwareArchitecture
    {
        internal CyDcArchitecture(string name)
            : base(name, null, null)
        {
        }

        public string SystemName
        {
            get { return Name; }
        }

        /// <summary>
        /// The type of the first processor of the first die that has one; NoTarget when none has.
        /// </summary>
        public CyDcProcessorType ProcessorType
        {
            get
            {
                foreach (var die in HardwareDies)
                {
                    foreach (var processor in die.AllProcessors)
                    {
                        return processor.Type;
                    }
                }
                return CyDcProcessorType.NoTarget;
            }
        }

        public IEnumerable<ICyDcHardwareDie> HardwareDies
        {
            // Yields only the children that implement ICyDcHardwareDie, so other kinds of child
            // are left out.
            get { return GetChildren<ICyDcHardwareDie>(); }
        }

        public ICyDcHardwareDie GetHardwareDie(string dieName)
        {
            return GetChild<ICyDcHardwareDie>(dieName);
        }
    }
}
