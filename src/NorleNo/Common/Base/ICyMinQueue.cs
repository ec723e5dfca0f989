/*
 * RemoveFirst returns value then key, reversed from Add's key-then-value order.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base {
    public interface ICyMinQueue<K, V> {
        void Add( K key, V value );
        KeyValuePair<V, K> RemoveFirst();
        void Clear();

        bool IsEmpty();
    }
}
