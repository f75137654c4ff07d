// Stand-in for Prism.Forms: Prism.Mvvm BindableBase and ViewModelLocator (view model autowiring).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, null, propertyName);
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    public static class ViewModelLocator
    {
        private static readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if ((bool?)newValue == true)
                    {
                        Autowire(bindable);
                    }
                });

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        internal static void Register(Type viewType, Type viewModelType)
        {
            lock (_viewModels)
            {
                _viewModels[viewType] = viewModelType;
            }
        }

        internal static void Autowire(BindableObject view)
        {
            var viewType = view.GetType();
            Type viewModelType;
            lock (_viewModels)
            {
                _viewModels.TryGetValue(viewType, out viewModelType);
            }

            // The type name always gets "ViewModel" appended, so FooView maps to FooViewViewModel
            // here. Prism's default convention appends only "Model" when the view name already
            // ends in "View", which maps FooView to FooViewModel.
            viewModelType ??= viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType == null)
            {
                return;
            }

            var container = ContainerExtension.Current ?? throw new InvalidOperationException("No PrismApplication has built a container.");
            var page = view as Page;
            var viewModel = container.Resolve(viewModelType, page == null ? null : PageNavigationService.For(page));
            if (page != null && viewModel is IPageAware pageAware)
            {
                pageAware.Page = page;
            }

            view.BindingContext = viewModel;
        }
    }
}
