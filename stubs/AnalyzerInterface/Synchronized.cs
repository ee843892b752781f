// Stand-in for the maker's synchronized instrument fields: a value that the quote feed sets and readers follow.
using System;
using System.Collections.Generic;

namespace AnalyzerInterface
{
    /// <summary>
    /// Holds one field value under a lock, with an Empty flag until first set; setting the first or
    /// a different value, or clearing a set one, raises Changed after the lock is released.
    /// </summary>
    public interface ISynchronized<out T>
    {
        T Value { get; }
    }

    /// <summary>A field value; setting a different value (or the first value) raises Changed.</summary>
    public class Synchronized<T> : ISynchronized<T>
    {
        private readonly object _lock = new object();
        private T _value;
        private bool _empty = true;

        public Synchronized(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public T Value
        {
            get
            {
                lock (_lock)
                {
                    return _value;
                }
            }
            set
            {
                bool changed;
                lock (_lock)
                {
                    changed = _empty || !EqualityComparer<T>.Default.Equals(_value, value);
                    _value = value;
                    _empty = false;
                }
                if (changed)
                    OnChanged();
            }
        }

        public bool Empty
        {
            get
            {
                lock (_lock)
                {
                    return _empty;
                }
            }
        }

        /// <summary>Forgets the value (Empty again, Value back to its default).</summary>
        public void Clear()
        {
            bool changed;
            lock (_lock)
            {
                changed = !_empty;
                _value = default(T);
                _empty = true;
            }
            if (changed)
                OnChanged();
        }

        public event EventHandler Changed;

        protected virtual void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public static explicit operator T(Synchronized<T> field)
        {
            return field.Value;
        }

        public override string ToString()
        {
            return Empty ? "" : Convert.ToString(Value);
        }
    }
}
