// Stand-in for Matcha.Validation: IValidationRule, ValidationRule<T> and IsNotNullOrEmptyRule.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Matcha.Validation
{
    public interface IValidationRule
    {
        string ValidationMessage { get; set; }

        string PropertyName { get; }

        bool IsValid { get; set; }

        bool Check(object value);
    }

    /// <summary>
    /// A check of one view model property. IsValid starts true, so nothing shows as wrong before
    /// the first check.
    /// </summary>
    public abstract class ValidationRule<T> : IValidationRule, INotifyPropertyChanged
    {
        private string _validationMessage;
        private bool _isValid = true;

        protected ValidationRule(string propertyName)
        {
            PropertyName = propertyName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string PropertyName { get; }

        public string ValidationMessage
        {
            get => _validationMessage;
            set => SetProperty(ref _validationMessage, value);
        }

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }

        public bool Check(object value)
        {
            return IsValid = CheckValue(value == null ? default : (T)value);
        }

        protected abstract bool CheckValue(T value);

        private void SetProperty<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class IsNotNullOrEmptyRule : ValidationRule<string>
    {
        public IsNotNullOrEmptyRule(string propertyName) : base(propertyName)
        {
            ValidationMessage = $"{propertyName} should not be empty!";
        }

        protected override bool CheckValue(string value) => !string.IsNullOrWhiteSpace(value);
    }
}
