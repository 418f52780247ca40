/*
 * Base for view models that raise PropertyChanged, either with an explicit property name or,
 * through OnPropertyChanged, with the calling member's name supplied by CallerMemberName.
 * RecordingViewModelBase adds nothing further.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrariVo.Common.RecordingCommon
{
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        /// <summary>
        /// Called with no argument from a property setter, it raises the event with that property's
        /// name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string PropertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }


    public abstract class RecordingViewModelBase : NotifyPropertyChanged
    {
        protected RecordingViewModelBase()
        {
        }
    }
}
