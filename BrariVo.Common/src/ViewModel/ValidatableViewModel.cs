/*
 * A view model that reports DataAnnotations validation errors to WPF bindings through
 * INotifyDataErrorInfo. Each property-change notification starts a full validation on the thread
 * pool without waiting for it. Validate holds a lock so runs never overlap, rebuilds the
 * per-property error lists, and raises ErrorsChanged for each name it removes or replaces. Those
 * events are raised on the thread that runs Validate, which is a pool thread when validation is
 * started this way.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;

namespace BrariVo.Common.ViewModel
{
    public class ValidatableViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        private ConcurrentDictionary<string, List<string>> _errors =
            new ConcurrentDictionary<string, List<string>>();

        public override void RaisePropertyChanged(string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);

            // The task is not awaited, so an exception in Validate is not seen here, and results
            // can arrive after later changes.
            ValidateAsync();
        }

        private object _lock = new object();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public void OnErrorsChanged(string propertyName)
        {
            EventHandler<DataErrorsChangedEventArgs> changed = ErrorsChanged;

            if(changed != null)
            {
                changed(this, new
                    DataErrorsChangedEventArgs(propertyName));
            }
        }

        public IEnumerable GetErrors(string
            propertyName)
        {
            // Null comes back both for a null name and for a name with no recorded errors.
            if (propertyName == null)
                return null;

            List<string> errorsForName;

            _errors.TryGetValue(propertyName, out errorsForName);

            return errorsForName;
        }

        public bool HasErrors
        {
            get
            {
                return _errors.Any(kv => kv.Value != null &&
                    kv.Value.Count > 0);
            }
        }

        public Task ValidateAsync()
        {
            return Task.Run(() => Validate());
        }

        public void Validate()
        {
            lock (_lock)
            {
                var validationContext =
                    new ValidationContext(this, null, null);

                var validationResults = new List<ValidationResult>();

                // The final true makes the validator check every attribute on every property, not
                // only Required.
                Validator.TryValidateObject(
                    this, validationContext, validationResults, true);

                //clear all previous _errors
                var errorKeys = _errors.ToList();
                foreach (var kv in errorKeys)
                {
                    var key = kv.Key;
                    // True when no result names this key, meaning the property is now valid.
                    bool found = validationResults.All(
                        r => r.MemberNames.All(m => m != key));

                    if (found)
                    {
                        List<string> removedErrors;
                        _errors.TryRemove(kv.Key, out removedErrors);

                        OnErrorsChanged(kv.Key);
                    }
                }

                //group validation results by property names
                var q =
                    from r in validationResults
                    from m in r.MemberNames
                    group r by m into g
                    select g;

                // A result naming several members, such as A and B, adds its message to both
                // lists; results that name no member are dropped by the grouping.
                foreach (var prop in q)
                {
                    var messages = prop.Select(r => r.ErrorMessage).ToList();

                    // The old list is removed and a fresh one added, so the stored list holds only
                    // this run's messages.
                    if (_errors.ContainsKey(prop.Key))
                    {
                        List<string> removedErrors;
                        _errors.TryRemove(prop.Key, out removedErrors);
                    }

                    _errors.TryAdd(prop.Key, messages);

                    OnErrorsChanged(prop.Key);
                }
            }
        }
    }
}
