// Stand-in for Prism.Forms: Prism.Commands DelegateCommand and DelegateCommand<T>.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (_context != null && _context != SynchronizationContext.Current)
            {
                _context.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Watches a single property on its owner and accepts the same property twice, whereas
        /// Prism's ObservesProperty follows a chain such as () =&gt; A.B and throws on a repeated
        /// property.
        /// </summary>
        internal void Observe<TP>(Expression<Func<TP>> propertyExpression)
        {
            var member = propertyExpression.Body as MemberExpression ?? throw new ArgumentException("The expression must name a property.", nameof(propertyExpression));
            var owner = member.Expression is ConstantExpression constant
                ? constant.Value
                : member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            if (owner is INotifyPropertyChanged notifier)
            {
                var name = member.Member.Name;
                notifier.PropertyChanged += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    {
                        RaiseCanExecuteChanged();
                    }
                };
            }
        }

        internal abstract bool CanExecuteParameter(object parameter);

        internal abstract void ExecuteParameter(object parameter);

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecuteParameter(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            ExecuteParameter(parameter);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute()
        {
            _executeMethod();
        }

        public DelegateCommand ObservesProperty<TP>(Expression<Func<TP>> propertyExpression)
        {
            Observe(propertyExpression);
            return this;
        }

        internal override bool CanExecuteParameter(object parameter)
        {
            return _canExecuteMethod();
        }

        internal override void ExecuteParameter(object parameter)
        {
            Execute();
        }
    }

    /// <summary>
    /// Accepts any T, whereas Prism's DelegateCommand&lt;T&gt; constructor throws
    /// InvalidCastException for a non-nullable value type such as int.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        public DelegateCommand<T> ObservesProperty<TP>(Expression<Func<TP>> propertyExpression)
        {
            Observe(propertyExpression);
            return this;
        }

        /// <summary>
        /// Converts through ValueConversion, so the string "3" reaches a
        /// DelegateCommand&lt;int?&gt; as 3; Prism casts the object directly and would throw.
        /// </summary>
        internal override bool CanExecuteParameter(object parameter)
        {
            return CanExecute(ValueConversion.To<T>(parameter));
        }

        internal override void ExecuteParameter(object parameter)
        {
            Execute(ValueConversion.To<T>(parameter));
        }
    }
}
