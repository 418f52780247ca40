/*
 * Pairs a value of any type with an observable checked flag for list binding, and copies itself
 * through Clone or the typed Copy.
 */
using GalaSoft.MvvmLight;
using System;

namespace BrariVo.Common.Model
{
    public class CheckedItem<TData> : ObservableObject, ICloneable
    {
        private const string IsChecked_Property = "IsChecked";
		private bool _IsChecked = false;
		public bool IsChecked
		{
			get
			{
				return _IsChecked;
			}
			set
			{ 
				if(base.Set(IsChecked_Property, ref _IsChecked, value))
				{
					
				}
			}
		}

		private const string Data_Property = "Data";
		private TData _Data;
		public TData Data
		{
			get
			{
				return _Data;
			}
			set
			{
				if(base.Set(Data_Property, ref _Data, value))
				{
					
				}
			}
		}

		public CheckedItem()
		{
			
		}

		public CheckedItem(bool isChecked)
		{
			_IsChecked = isChecked;
		}

		public CheckedItem(TData data) : this(false, data)
		{
		}

		/// <summary>
		/// Constructors write the backing fields directly, so no PropertyChanged is raised while
		/// the item is being built.
		/// </summary>
		public CheckedItem(bool isChecked, TData data) : this(isChecked)
		{
			_Data = data;
		}

        public object Clone()
        {
			var d = Data;

			// Data that implements ICloneable is cloned; any other reference-type data is shared
			// between the original and the copy.
			if(d is ICloneable)
			{
				d = (TData)(d as ICloneable).Clone();
			}

			return new CheckedItem<TData>(IsChecked, d);
        }

		public CheckedItem<TData> Copy()
		{
			return (CheckedItem<TData>)Clone();
		}
    }
}
