// Stand-in for Prism.Forms: Prism.Behaviors BehaviorBase<T> and EventToCommandBehavior.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        protected T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject?.BindingContext;
        }
    }

    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
                propertyChanged: (bindable, oldValue, newValue) => ((EventToCommandBehavior)bindable).Subscribe());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsParameterPathProperty =
            BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        private static readonly MethodInfo _onEvent = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
        private EventInfo _event;
        private Delegate _handler;
        private object _source;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string EventArgsParameterPath
        {
            get => (string)GetValue(EventArgsParameterPathProperty);
            set => SetValue(EventArgsParameterPathProperty, value);
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            Subscribe();
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            Unsubscribe();
            base.OnDetachingFrom(bindable);
        }

        private void Subscribe()
        {
            Unsubscribe();
            if (AssociatedObject == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            _event = AssociatedObject.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: {AssociatedObject.GetType().Name} has no event named '{EventName}'.");
            _handler = _onEvent.CreateDelegate(_event.EventHandlerType, this);
            _source = AssociatedObject;
            _event.AddEventHandler(_source, _handler);
        }

        private void Unsubscribe()
        {
            _event?.RemoveEventHandler(_source, _handler);
            _event = null;
            _handler = null;
            _source = null;
        }

        /// <summary>
        /// The parameter comes only from EventArgsParameterPath or stays null: this stub has no
        /// CommandParameter, EventArgsConverter or EventArgsConverterParameter, all of which
        /// Prism's behavior offers.
        /// </summary>
        private void OnEvent(object sender, object eventArgs)
        {
            object parameter = null;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                parameter = eventArgs;
                foreach (var name in EventArgsParameterPath.Split('.'))
                {
                    parameter = parameter?.GetType().GetRuntimeProperty(name)?.GetValue(parameter);
                }
            }

            var command = Command;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
