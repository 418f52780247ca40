/*
 * Holds the board's scale factor as a bindable value, exposes it again as a percentage, and raises
 * Changed with the old and new values when Current changes.
 */
using System;

namespace BrariVo.UI.Viewer.Services
{
    /// <summary>
    /// Current scale service implementation, used for scaling the drawing board.
    /// </summary>
    public class ScaleService : ViewModels.BaseViewModel, IScaleService
    {
        private const string Current_Property = "Current";
        private double _Current = 1.0;

        private const string Minimum_Property = "Minimum";
        private double _Minimum = 0.20;

        private const string Maximum_Property = "Maximum";
        private double _Maximum = 1.0;

        public event EventHandler<OldNewEventArgs<double, double>> Changed;

        public double Current { 
            get { return _Current; }
            set {
                // Zero or negative scales are dropped without notification, which keeps Current
                // usable as a divisor.
                if (value <= 0)
                {
                    return;
                }

                // The old value is captured before Set overwrites the field, and Changed fires
                // only when Set reports a change.
                var oldValue = _Current;
                if (Set(Current_Property, ref _Current, value))
                {
                    Changed?.Invoke(this, new OldNewEventArgs<double, double>(oldValue, _Current));
                }

                // This is raised on every assignment of a positive value, even an unchanged one,
                // so percentage bindings refresh.
                RaisePropertyChanged("CurrentPercentage");
            }
        }

        public double CurrentPercentage
        {
            get { return Current * 100; }
            // Setting 50 stores 0.5. A value of 0 or below is ignored by Current's setter.
            set { Current = value / 100; }
        }

        public double Minimum {
            get { return _Minimum; }
            set { Set(Minimum_Property, ref _Minimum, value); }
        }

        public double Maximum {
            get { return _Maximum; }
            set { Set(Maximum_Property, ref _Maximum, value); }
        }
    }
}
