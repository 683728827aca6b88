/*
 * Stand-in for the maker's Usuals helper library, which no registry serves: the event arguments
 * of Usuals.EventTools, the ReaderWriterLockSlim helpers and MultiValueDictionary, with only the
 * members that DM calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Usuals.EventTools
{
    public class AddedEventArgs<T> : EventArgs
    {
        public AddedEventArgs(T _object_added) { ObjectAdded = _object_added; }
        public T ObjectAdded { get; }
    }

    public class RemovedEventArgs<T> : EventArgs
    {
        public RemovedEventArgs(T _object_removed) { ObjectRemoved = _object_removed; }
        public T ObjectRemoved { get; }
    }

    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T _value) { Value = _value; }
        public T Value { get; }
    }
}

namespace Usuals
{
    public static class ReaderWriterLockSlimExtensions
    {
        public static void ExecuteWithReadLock(this ReaderWriterLockSlim _lock, Action _action)
        {
            _lock.EnterReadLock();
            try { _action(); }
            finally { _lock.ExitReadLock(); }
        }

        public static void ExecuteWithWriteLock(this ReaderWriterLockSlim _lock, Action _action)
        {
            _lock.EnterWriteLock();
            try { _action(); }
            finally { _lock.ExitWriteLock(); }
        }

        public static void ExecuteWithUpgradeableReadLock(this ReaderWriterLockSlim _lock, Action _action)
        {
            _lock.EnterUpgradeableReadLock();
            try { _action(); }
            finally { _lock.ExitUpgradeableReadLock(); }
        }
    }

    /// <summary>
    /// Each key holds the set of its values.
    /// </summary>
    public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, HashSet<TValue>>
    {
        public void Add(TKey _key, TValue _value)
        {
            HashSet<TValue> values;
            if (!TryGetValue(_key, out values))
            {
                values = new HashSet<TValue>();
                base.Add(_key, values);
            }
            values.Add(_value);
        }

        public HashSet<TValue> GetValues(TKey _key)
        {
            HashSet<TValue> values;
            TryGetValue(_key, out values);
            return values;
        }

        public bool TryGetKey(TValue _value, out TKey _key)
        {
            foreach (var pair in this)
            {
                if (pair.Value.Contains(_value))
                {
                    _key = pair.Key;
                    return true;
                }
            }
            _key = default(TKey);
            return false;
        }
    }
}
