/*
 * Base for the choices in an expiration list: each subclass supplies its Caption and, through the
 * parameterless Set, the CustomAutoDestroy it stands for. Select stores that result in Data
 * through the MvvmLight Set overload, which raises PropertyChanged when it changes.
 */
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;

namespace BrariVo.UI.Model
{
    public abstract class DropExpirationItem : ValidatableViewModelBase
    {
        protected const string Caption_Property = "Caption";

        private const string Data_Property = "Data";
        private CustomAutoDestroy _Data;

        public abstract string Caption
        {
            get;
        }

        protected abstract CustomAutoDestroy Set();

        public CustomAutoDestroy Data
        {
            get
            {
                return _Data;
            }
            set
            {
                Set(Data_Property, ref _Data, value);
            }
        }

        public virtual void Select()
        {
            Data = Set();
        }
    }
}
