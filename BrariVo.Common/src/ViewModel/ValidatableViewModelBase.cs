using GalaSoft.MvvmLight;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVo.Common.ViewModel
{
    /// <summary>
    /// Per-property validation through ValidateValue, plus IsDirty and IsBusy flags that gate
    /// command execution.
    /// </summary>
    public class ValidatableViewModelBase : ViewModelBase, INotifyDataErrorInfo
    {
        private NotifyCollectionChangedEventHandler eventHandler; 

        private readonly HashSet<object> _dirtyTrackedCollections = new HashSet<object>();

        private readonly Dictionary<string, List<string>> _validationErrors = new Dictionary<string, List<string>>();
 
        /// <summary>
        /// The action receives the property's existing list, not a fresh one, so it must remove
        /// stale messages itself. Removing an empty list keeps HasErrors a plain count.
        /// ErrorsChanged and the HasErrors notification fire on every call.
        /// </summary>
        protected virtual void ValidateValue(string propertyName, Action<List<string>> validate)
        {
            List<string> errors = null;

            // Get error list for this property.
            if (_validationErrors.ContainsKey(propertyName))
            {
                errors = _validationErrors[propertyName];
            }
            // No error list exists for this property, so create it if we need it.  
            else
            {
                // Allow validation to raise a new error entry.
                errors = new List<string>();
                _validationErrors.Add(propertyName, errors);
            }

            // Run the validation action.
            validate(errors);

            // Remove the error list for this property if there are no errors.
            if (errors.Count == 0)
            {
                _validationErrors.Remove(propertyName);
            }
            OnErrorsChanged(propertyName);
            RaisePropertyChanged(()=>HasErrors);
        }
 
        protected void OnErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, new 
                    DataErrorsChangedEventArgs(propertyName));
        }
 
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name, which asks for object-level errors, returns null.
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
            {
                // No error list exists for this property.
                return null;
            }
            return _validationErrors[propertyName];
        }

        public bool HasErrors
        {
            get { return _validationErrors.Count > 0; }
        }

        /// <summary>
        /// Every field's messages, one a line, for a view that shows them in one place.
        /// </summary>
        protected string ErrorsText()
        {
            return string.Join(System.Environment.NewLine, _validationErrors.Values.SelectMany(errors => errors));
        }

        protected void ClearErrors()
        {
            // Raises only the HasErrors change and no ErrorsChanged per property.
            _validationErrors.Clear();
            RaisePropertyChanged(() => HasErrors);
        }

        /// <summary>
        /// Moves one shared handler from the old collection to the new one, so adding or removing
        /// items also marks the model dirty. The handler is built on the first call and reused; it
        /// marks the model dirty only for collections that were set with trackDirty.
        /// </summary>
        protected bool SetValue<T>(string propertyName, ref T field, T newValue, bool trackDirty = false, bool validate = false)
        {
            var observableField = field as INotifyCollectionChanged;
            var observableNewValue = newValue as INotifyCollectionChanged;

            if (eventHandler == null)
            {
                eventHandler = (s,e)=>
                {
                    if (s != null && _dirtyTrackedCollections.Contains(s))
                    {
                        IsDirty = true;
                    }
                };
            }
  
            if (observableField != null)
            {
                observableField.CollectionChanged -= eventHandler;
                _dirtyTrackedCollections.Remove(observableField);
            }

            if (observableNewValue != null)
            {
                observableNewValue.CollectionChanged += eventHandler;
                if (trackDirty)
                {
                    _dirtyTrackedCollections.Add(observableNewValue);
                }
            }

            var result = Set(propertyName, ref field, newValue);
            if (result)
            {
                // IsDirty is only ever set to true here and is never reset. The task from Validate
                // is not awaited.
                if (trackDirty)
                {
                    IsDirty = trackDirty;
                }

                if (validate)
                {
                    Validate();
                }
            }
            return result;
        } 
 
        private const string IsDirty_Property = "IsDirty";
        private bool _IsDirty;

        public bool IsDirty
        {
            get { return _IsDirty; }
            set { Set(IsDirty_Property, ref _IsDirty, value); }
        }

        private const string IsBusy_Property = "IsBusy";
        private bool _IsBusy;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set { Set(IsBusy_Property, ref _IsBusy, value); }
        }

        public virtual Task<bool> Validate()
        {
            // The base check only clears errors and returns true. Overrides add the real checks.
            ClearErrors();
            return Task.FromResult(!HasErrors);
        }

        protected virtual bool CanPerformExecute()
        {
            // Execution is allowed only when the model is not busy, has no errors and has changes.
            return !IsBusy && !HasErrors && IsDirty;
        }
    }
}
