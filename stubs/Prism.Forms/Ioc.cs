// Stand-in for Prism.Forms: Prism.Ioc container contracts over Unity, IPlatformInitializer and PrismApplication.
using System;
using System.Collections.Generic;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Registrations return void here, whereas Prism's IContainerRegistry returns the registry from
    /// each one for chaining and also offers IsRegistered, RegisterScoped and RegisterMany.
    /// </summary>
    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<T>();

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterInstance<T>(T instance);

        void RegisterInstance(Type type, object instance);

        void RegisterForNavigation<TView>(string name = null) where TView : Page;

        void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class;
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);

        T Resolve<T>();
    }

    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    internal class ContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly IUnityContainer _container = new UnityContainer();
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        internal static ContainerExtension Current { get; set; }

        public void Register<TFrom, TTo>() where TTo : TFrom
        {
            _container.RegisterType<TFrom, TTo>();
        }

        public void RegisterSingleton<T>()
        {
            _container.RegisterSingleton<T>();
        }

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            _container.RegisterSingleton<TFrom, TTo>();
        }

        public void RegisterInstance<T>(T instance)
        {
            _container.RegisterInstance(instance);
        }

        public void RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, instance);
        }

        public void RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            RegisterPage(typeof(TView), name);
        }

        public void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class
        {
            RegisterPage(typeof(TView), name);
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }

        public object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        internal void RegisterFactory<T>(Func<T> factory)
        {
            _container.RegisterFactory<T>(_ => factory());
        }

        internal object Resolve(Type type, INavigationService navigationService)
        {
            return navigationService == null
                ? _container.Resolve(type)
                : _container.Resolve(type, new DependencyOverride(typeof(INavigationService), navigationService));
        }

        internal Page ResolvePage(string name)
        {
            Type type;
            lock (_pages)
            {
                if (!_pages.TryGetValue(name, out type))
                {
                    throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");
                }
            }

            return (Page)_container.Resolve(type);
        }

        private void RegisterPage(Type viewType, string name)
        {
            lock (_pages)
            {
                _pages[name ?? viewType.Name] = viewType;
            }

            // A page with a parameterless constructor is built with it (NavigationPage must start empty).
            if (viewType.GetConstructor(Type.EmptyTypes) != null)
            {
                _container.RegisterType(viewType, new InjectionConstructor());
            }
        }
    }

    public abstract class PrismApplication : Application
    {
        /// <summary>
        /// Registers only the container, IEventAggregator, IPageDialogService and
        /// INavigationService ahead of the app's types; Prism also registers services such as
        /// IDeviceService and IDialogService, so resolving those through Unity fails here unless
        /// the app registers them itself.
        /// </summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new ContainerExtension();
            ContainerExtension.Current = container;
            Container = container;
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IContainerRegistry>(container);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IPageDialogService, PageDialogService>();
            container.RegisterFactory<INavigationService>(() => new PageNavigationService(null));
            NavigationService = new PageNavigationService(null);
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; set; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
