/*
 * A generic key and value pair that raises PropertyChanged for either part when it is set to a
 * different value, so a view bound to a list of these updates in place.
 */
using GalaSoft.MvvmLight;

namespace BrariVo.UI.Model
{
    public class KeyValueItem<TKey, TValue> : ObservableObject
    {
        #region Key

        private const string Key_Property = "Key";

        private TKey _Key;

        #endregion

        #region Value

        private const string Value_Property = "Value";

        private TValue _Value;

        #endregion

        public KeyValueItem()
        {
        }

        /// <summary>
        /// Assigns the fields directly, so no notifications are raised during construction.
        /// </summary>
        public KeyValueItem(TKey key, TValue value)
        {
            _Key = key;
            _Value = value;
        }

        public TKey Key
        {
            get
            {
                return _Key;
            }
            set
            {
                Set(Key_Property, ref _Key, value);
            }
        }

        public TValue Value
        {
            get
            {
                return _Value;
            }
            set
            {
                Set(Value_Property, ref _Value, value);
            }
        }
    }
}
