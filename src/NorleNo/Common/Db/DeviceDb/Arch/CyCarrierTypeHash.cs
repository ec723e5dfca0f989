/*
 * Assigns small numeric ids to carrier types, keyed by the type's Name. AddType hands out 1, 2, 3
 * and so on in call order, and GetHash returns a type's id, or 0 for a type never added. Every
 * access to the shared dictionary and counter happens under one lock.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public static class CyCarrierTypeHash
    {
        private static CyDictionary<string, ushort> m_typeIdDict = new CyDictionary<string, ushort>();
        private static ushort m_lastId = 1;
        private static readonly object m_lock = new object();

        public static object Lock
        {
            get { return m_lock; }
        }

        public static ushort GetHash(Type carrierType)
        {
            ushort id;
            lock (Lock)
            {
                if (m_typeIdDict.TryGetValue(carrierType.Name, out id))
                    return id;
            }
            return 0;
        }

        public static void AddType(Type carrierType)
        {
            lock (Lock)
            {
                m_typeIdDict.Add(carrierType.Name, m_lastId++);
            }
        }
    }
}
