using System.Collections.Generic;

namespace Lanrora.BaseClassLibrary.Collections.Generic
{
    /// <summary>
    /// Provide default value on key miss replacing throwing 
    /// KeyNotFoundException unlike Dictionary<T>.
    /// </summary>
    public class DictionaryWithDefaultOnMiss<TKey, TValue>
                : SerializableDictionary<TKey, TValue>
    {
        readonly TValue _defaultValue;

        /// <summary>
        /// Instantiate DictionaryWithDefaultOnMiss with empty
        /// as deafult miss value.
        /// </summary>
        public DictionaryWithDefaultOnMiss() : this(default(TValue)) { }

        /// <summary>
        /// Instantiate DictionaryWithDefaultOnMiss with custom
        /// default miss value.
        /// </summary>
        public DictionaryWithDefaultOnMiss(TValue defaultValue)
        {
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Subscript operator returing defaultValue upon getting miss key
        /// and removing key upon setting default setting.
        /// </summary>
        public new TValue this[TKey index]
        {
            get
            {
                if (!ContainsKey(index))
                {
                    return _defaultValue;
                }

                return base[index];
            }
            set
            {
                if (object.Equals(value, _defaultValue))
                {
                    this.Remove(index);
                    return;
                }

                base[index] = value;
            }
        }
    }
}
