using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// Base validation class 
    /// The class definition allows us to invoke base class's Implemented methods that are otherwise unreachable.
    /// When this class gets inherited(using inheritance), the implementation gets cascaded.
    /// </summary>
    public class ValidationViewModel : BaseViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Dictionary of list of strings. The string would hold the validation results
        /// </summary>
        private readonly Dictionary<string, List<string>> _errorsByPropertyName = new Dictionary<string, List<string>>();

        #region Implemented INotifyDataErrorInfo Method
        /// <summary>
        /// INotifyDataErrorInfo - Interface method
        /// </summary>
        public bool HasErrors { get { return _errorsByPropertyName.Any(); } }

        #region ErrorsChanged_EventHandler
        public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;

        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            ErrorsChanged?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// A null or unknown name gives an empty sequence. Otherwise the stored list itself is
        /// returned, so later AddError calls for that property change what a caller already holds.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (propertyName == null ||
                !_errorsByPropertyName.ContainsKey(propertyName))
                return Enumerable.Empty<string>();

            return _errorsByPropertyName[propertyName];
        }

        #endregion

        protected void AddError(string error, string propertyName)
        {
            // AddError creates a list only right before adding a message to it, and ClearErrors
            // removes the whole key. So no key ever maps to an empty list, which HasErrors relies
            // on because it counts keys, not messages. A null propertyName throws from the
            // dictionary.
            if (!_errorsByPropertyName.ContainsKey(propertyName))
            {
                _errorsByPropertyName[propertyName] = new List<string>();
            }

            // A repeated message for the same property is ignored and raises no events.
            if (!_errorsByPropertyName[propertyName].Contains(error))
            {
                _errorsByPropertyName[propertyName].Add(error);
                OnErrorsChanged(new DataErrorsChangedEventArgs(propertyName));
                OnPropertyChanged(nameof(HasErrors));
            }
        }

        protected void ClearErrors(string propertyName)
        {
            if (_errorsByPropertyName.ContainsKey(propertyName))
            {
                _errorsByPropertyName.Remove(propertyName);
                OnErrorsChanged(new DataErrorsChangedEventArgs(propertyName));
                OnPropertyChanged(nameof(HasErrors));
            }
        }
    }
}
