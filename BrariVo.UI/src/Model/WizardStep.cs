/*
 * Base for wizard steps: holds only the selection flag, which raises PropertyChanged when it
 * changes so a bound view can track the current step.
 */
using GalaSoft.MvvmLight;

namespace BrariVo.UI.Model
{
    public class WizardStep : ObservableObject
    {
        #region IsSelected

        private const string IsSelected_Property = "IsSelected";

        private bool _IsSelected;

        #endregion

        #region Public Properties

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }

            set
            {
                Set(IsSelected_Property, ref _IsSelected, value);
            }
        }

        #endregion

        #region Constructors

        public WizardStep()
        { }

        #endregion
    }
}
