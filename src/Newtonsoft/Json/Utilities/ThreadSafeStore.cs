/*
 * Caches one value per key, built on first request by the creator function given to the
 * constructor, for use from several threads. Get reads the current dictionary with no lock. On a
 * miss, AddValue runs the creator outside the lock, then under the lock copies the dictionary,
 * adds the entry and publishes the copy with a volatile write. A published dictionary is therefore
 * never changed, and readers always see a complete one.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Newtonsoft.Json.Utilities
{
    internal class ThreadSafeStore<TKey, TValue>
    {
        private Dictionary<TKey, TValue> _store;
        private readonly object _lock = new object();
        private readonly Func<TKey, TValue> _creator;

        public ThreadSafeStore(Func<TKey, TValue> creator)
        {
            if (creator == null)
            {
                throw new ArgumentNullException("creator");
            }

            _creator = creator;
        }

        public TValue Get(TKey key) {
            if (_store == null) {
                return AddValue(key);
            }
            if (!_store.TryGetValue(key, out var value)) {
                return AddValue(key);
            }
            return value;
        }

        private TValue AddValue(TKey key) {
            // Two threads missing the same key may both run the creator. The one that stores first
            // wins, and the later thread returns the stored value from the check below.
            TValue newValue = _creator.Invoke(key);
            lock (_lock) {
                if (_store == null) {
                    Dictionary<TKey, TValue> store = new Dictionary<TKey, TValue>();
                    store[key] = newValue;
                    Volatile.Write(ref _store, store);
                } else {
                    if (_store.TryGetValue(key, out var value)) {
                        return value;
                    }
                    // The copy costs O(n) per new key, which is cheap only while keys are few and
                    // reads far outnumber inserts.
                    Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(_store);
                    dictionary[key] = newValue;
                    Volatile.Write(ref _store, dictionary);
                }
                return newValue;
            }
        }
    }
}
