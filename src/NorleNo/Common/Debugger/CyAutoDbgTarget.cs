/*
 * Wraps one supported debug target and exposes read-only properties describing it: part number,
 * description, serialized name, silicon ID and byte order. The wrapper holds the target only
 * through a weak reference, so it never keeps the target alive by itself. Every property getter
 * runs inside SafeCallCustom and gets the target through GetTarget, which passes the weak
 * reference and a tear-down error message to Strong. Once the object is built, nothing in it
 * changes.
 */
using System;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgTarget : CyAutoFwkBase, ICyAutoDbgTarget
    {
        /// <summary>
        /// A WeakReference lets the target be collected while this wrapper still exists; later
        /// reads then go through Strong with the tear-down message.
        /// </summary>
        private WeakReference m_target;

        public CyAutoDbgTarget(WellaTo fwk, ICySupportedTarget target)
            : base(fwk)
        {
            m_target = new WeakReference(target);
        }

        /// <summary>
        /// Shortcut that binds the wrapper to WellaTo.MainFramework.
        /// </summary>
        public CyAutoDbgTarget(ICySupportedTarget target)
            : this(WellaTo.MainFramework, target)
        {
        }

        internal ICySupportedTarget GetTarget()
        {
            // Every property below resolves the target through this method rather than reading
            // m_target directly.
            return Strong<ICySupportedTarget>(m_target, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region PUBLIC PROPERTIES

        public string PartName
        {
            get
            {
                return SafeCallCustom<string>(() =>
                {
                    ICySupportedTarget t = GetTarget();
                    // The part number is read from the target's Device, not from the target
                    // itself.
                    return t.Device.PartNumber;
                });
            }
        }

        public string Description
        {
            get
            {
                return SafeCallCustom<string>(() =>
                {
                    ICySupportedTarget t = GetTarget();
                    return t.Description;
                });
            }
        }

        public string SerializeName
        {
            get
            {
                return SafeCallCustom<string>(() =>
                {
                    ICySupportedTarget t = GetTarget();
                    return t.Serialize;
                });
            }
        }
        
        public uint SiliconID
        {
            get
            {
                return SafeCallCustom<uint>(() =>
                {
                    ICySupportedTarget t = GetTarget();
                    return t.GaldeniaSiliconID;
                });
            }
        }

        public bool IsLittleEndian
        {
            get
            {
                return SafeCallCustom<bool>(() =>
                {
                    ICySupportedTarget t = GetTarget();
                    // True only for CyDataEncoding.LittleEndian; any other encoding gives false.
                    return t.Endian == NorleNo.Common.Transport.CyDataEncoding.LittleEndian;
                });
            }
        }

        #endregion
    }
}
