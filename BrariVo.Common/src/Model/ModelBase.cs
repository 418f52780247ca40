/*
 * Generic observable holder for one Data value; the data constructor goes through the setter,
 * which raises a change notice before anyone can have subscribed.
 */
using GalaSoft.MvvmLight;

namespace BrariVo.Common.Model
{
    public class ModelBase<T> : ObservableObject
    {
        //
        // Data Property
        //
        private const string Data_Property = "Data";
		private T _Data;
		public T Data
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

        public ModelBase()
        { 
        }

        public ModelBase(T data)
        {
            this.Data = data;
        }
    }
}
