// Stand-in for Corcav.Behaviors: Interaction.Behaviors, BehaviorCollection and EventToCommand.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Corcav.Behaviors
{
    public static class Interaction
    {
        public static readonly BindableProperty BehaviorsProperty = BindableProperty.CreateAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction), null,
            propertyChanged: OnBehaviorsChanged);

        public static BehaviorCollection GetBehaviors(BindableObject bindable) => (BehaviorCollection)bindable.GetValue(BehaviorsProperty);

        public static void SetBehaviors(BindableObject bindable, BehaviorCollection value) => bindable.SetValue(BehaviorsProperty, value);

        private static void OnBehaviorsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var element = (VisualElement)bindable;
            if (oldValue is BehaviorCollection oldBehaviors)
            {
                oldBehaviors.Detach();
            }

            (newValue as BehaviorCollection)?.Attach(element);
        }
    }

    public class BehaviorCollection : ObservableCollection<Behavior>
    {
        private VisualElement _element;

        internal void Attach(VisualElement element)
        {
            _element = element;
            foreach (var behavior in this)
            {
                element.Behaviors.Add(behavior);
            }
        }

        internal void Detach()
        {
            foreach (var behavior in this)
            {
                _element.Behaviors.Remove(behavior);
            }

            _element = null;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            if (_element == null)
            {
                return;
            }

            foreach (Behavior behavior in e.OldItems ?? Array.Empty<Behavior>())
            {
                _element.Behaviors.Remove(behavior);
            }

            foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
            {
                _element.Behaviors.Add(behavior);
            }
        }
    }

    public class EventToCommand : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommand));

        private static readonly MethodInfo OnEventMethod = typeof(EventToCommand).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

        private VisualElement _element;
        private EventInfo _event;
        private Delegate _handler;

        public string EventName { get; set; }

        public bool PassEventArgument { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;

            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}.", nameof(EventName));
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, OnEventMethod);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            BindingContext = null;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _element.BindingContext;
        }

        private void OnEvent(object sender, EventArgs args)
        {
            var parameter = PassEventArgument ? args : null;
            var command = Command;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
