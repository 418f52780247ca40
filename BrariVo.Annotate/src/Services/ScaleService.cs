using System;
using BrariVo.Annotate.ViewModels;
using GalaSoft.MvvmLight;

namespace BrariVo.Annotate.Services
{
    /// <summary>
    /// Provides the zoom capabilities.
    /// </summary>
    public class ScaleService : BaseViewModel,IScaleService
    {
        private const string Current_Property = "Current";
        /// <summary>
        /// Starts at 1, i.e. 100% zoom.
        /// </summary>
        private double _Current = 1;
        private const string Minimum_Property = "Minimum";
        private double _Minimum;
        private const string Maximum_Property = "Maximum";
        private double _Maximum = 2;

        public event EventHandler<OldNewEventArgs<double, double>> Changed;

        /// <summary>
        /// Gets or sets the current zoom value (1 = 100%), ignoring values not greater than 0.
        /// </summary>
        public double Current 
        {
            get
            {
                return _Current;
            }
            set
            {
                // Zero or negative zoom is dropped silently, with no change and no event; Minimum
                // and Maximum are not enforced here.
                if (value <= 0)
                    return;

                // The old value is captured first because Set overwrites the field before the
                // event is raised.
                var oldValue = _Current;
                // Changed fires only when Set reports a real change, so setting the same value
                // raises nothing.
                if(Set(Current_Property, ref _Current, value))
                    Changed?.Invoke(this, new OldNewEventArgs<double, double>(oldValue, _Current));

                // Raised on every positive assignment, even an unchanged one, so bindings to the
                // percentage stay in step.
                this.RaisePropertyChanged("CurrentPercentage");
            }
        }

        /// <summary>
        /// Current value as a percentage.
        /// </summary>
        public double CurrentPercentage 
        { 
            get
            {
                return this.Current * 100;
            }
            set
            {
                // For example 150 becomes 1.5; 0 or less is ignored by Current.
                this.Current = value / 100;
            }
        }

        /// <summary>
        /// Gets or sets the minimum zoom value (0.1 = 10%).
        /// </summary>
        public double Minimum 
        { 
            get
            {
                return _Minimum;
            }
            set
            {
                Set(Minimum_Property, ref _Minimum, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum zoom value (2 = 200%).
        /// </summary>
        public double Maximum 
        { 
            get
            {
                return _Maximum;
            }
            set
            {
                Set(Maximum_Property, ref _Maximum, value);
            }
        }
    }
}
