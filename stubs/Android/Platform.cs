// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity.LoadApplication runs the app,
// every element of the running app with an exported renderer gets one, with its native widget,
// and focus moves between the app's input views.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AEditText = Android.Widget.EditText;
using AView = Android.Views.View;
using InputTypes = Android.Text.InputTypes;

[assembly: ExportRenderer(typeof(Button), typeof(Xamarin.Forms.Platform.Android.ButtonRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(Xamarin.Forms.Platform.Android.EntryRenderer))]
[assembly: ExportRenderer(typeof(DatePicker), typeof(Xamarin.Forms.Platform.Android.DatePickerRenderer))]
[assembly: ExportRenderer(typeof(Picker), typeof(Xamarin.Forms.Platform.Android.PickerRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        /// <summary>
        /// Only stored in this stub; no toolbar or tab layout is inflated from them.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>Back goes to the top page first; when it does not handle it, the app closes.</summary>
        public override void OnBackPressed()
        {
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (page?.SendBackButtonPressed() != true)
            {
                base.OnBackPressed();
            }
        }

        /// <summary>Makes the application the running one, gives its elements renderers and starts it.</summary>
        protected void LoadApplication(Application application)
        {
            // No native view hierarchy is built here; elements are only tracked and given
            // renderers where one is exported.
            Application.Current = application ?? throw new ArgumentNullException(nameof(application));
            Platform.Start(application, this);
            application.SendStart();
        }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        /// <summary>The native widget.</summary>
        AView Control { get; }
    }

    internal interface IRendererHooks
    {
        void Attach(VisualElement element);

        void Detach();
    }

    public static class Platform
    {
        private static readonly object _lock = new object();
        private static readonly ConditionalWeakTable<VisualElement, Tracked> _tracked = new ConditionalWeakTable<VisualElement, Tracked>();
        private static readonly Dictionary<Type, Type> _renderers = new Dictionary<Type, Type>();

        private static Application _app;
        private static AContext _context;

        static Platform()
        {
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Register(e.LoadedAssembly);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Register(assembly);
            }
        }

        /// <summary>The input view that has the focus, if any.</summary>
        public static VisualElement FocusedElement { get; private set; }

        /// <summary>
        /// The renderer of an element of the running app, or null when its type has none. Elements
        /// Forms did not announce (a popup's, whose Parent was set to the app) are taken in here.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            if (element == null)
            {
                return null;
            }

            // In this file renderers are exported only for Button, Entry, DatePicker and Picker
            // (and types derived from them), so a Label or a page gives null here, where the real
            // platform makes a renderer for each element it shows.
            if (!_tracked.TryGetValue(element, out var tracked))
            {
                Element root = element;
                while (root.Parent != null && root.Parent != _app)
                {
                    root = root.Parent;
                }

                if (_app == null || root.Parent != _app)
                {
                    return null;
                }

                Track(root);
                _tracked.TryGetValue(element, out tracked);
            }

            return tracked?.Renderer;
        }

        internal static void Start(Application app, AContext context)
        {
            if (_app != null)
            {
                _app.DescendantAdded -= OnDescendantAdded;
                _app.DescendantRemoved -= OnDescendantRemoved;
                _app.PropertyChanged -= OnAppPropertyChanged;
            }

            _app = app;
            _context = context;
            FocusedElement = null;
            app.DescendantAdded += OnDescendantAdded;
            app.DescendantRemoved += OnDescendantRemoved;
            app.PropertyChanged += OnAppPropertyChanged;
            Track(app);
        }

        internal static AView FocusedView(AContext context)
        {
            var focused = FocusedElement;
            if (focused == null || !_tracked.TryGetValue(focused, out var tracked))
            {
                return null;
            }

            return tracked.Renderer?.Control ?? (tracked.View ?? (tracked.View = new AView(context)));
        }

        /// <summary>Clears the focus if this view has it; a null view (the window) clears any focus.</summary>
        internal static void ClearFocus(AView view)
        {
            var focused = FocusedElement;
            if (focused != null && (view == null || FocusedView(view.Context) == view))
            {
                focused.Unfocus();
            }
        }

        private static void Register(Assembly assembly)
        {
            IEnumerable<ExportRendererAttribute> attributes;
            try
            {
                attributes = assembly.GetCustomAttributes<ExportRendererAttribute>().ToList();
            }
            catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException)
            {
                return;
            }

            lock (_renderers)
            {
                foreach (var attribute in attributes)
                {
                    _renderers[attribute.ViewType] = attribute.RendererType;
                }
            }
        }

        private static Type RendererOf(Type type)
        {
            lock (_renderers)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    if (_renderers.TryGetValue(t, out var renderer))
                    {
                        return renderer;
                    }
                }

                return null;
            }
        }

        private static void OnDescendantAdded(object sender, ElementEventArgs e) => Track(e.Element);

        /// <summary>A new main page is not announced as a descendant: it is taken in here.</summary>
        private static void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && _app.MainPage != null)
            {
                Track(_app.MainPage);
            }
        }

        private static void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            if (!(e.Element is VisualElement visual) || !_tracked.TryGetValue(visual, out var tracked))
            {
                return;
            }

            _tracked.Remove(visual);
            ((IVisualElementController)visual).FocusChangeRequested -= OnFocusChangeRequested;
            (tracked.Renderer as IRendererHooks)?.Detach();
            if (FocusedElement == visual)
            {
                FocusedElement = null;
            }
        }

        /// <summary>Takes in an element and everything under it.</summary>
        private static void Track(Element element)
        {
            if (element is VisualElement visual)
            {
                var tracked = new Tracked();
                lock (_lock)
                {
                    if (_tracked.TryGetValue(visual, out _))
                    {
                        return;
                    }

                    _tracked.Add(visual, tracked);
                }

                var controller = (IVisualElementController)visual;
                controller.IsPlatformEnabled = true;
                controller.FocusChangeRequested += OnFocusChangeRequested;
                var rendererType = RendererOf(visual.GetType());
                if (rendererType != null)
                {
                    tracked.Renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, _context);
                    ((IRendererHooks)tracked.Renderer).Attach(visual);
                }

                if (visual is Page page && page.Parent is Application)
                {
                    var screen = new Rectangle(0, 0, Forms.ScreenSize.Width / Forms.ScreenDensity, Forms.ScreenSize.Height / Forms.ScreenDensity);
                    if (page is FlyoutPage flyout)
                    {
                        // The platform gives the menu and the detail their room, as the phone's drawer does.
                        ((IFlyoutPageController)flyout).FlyoutBounds = screen;
                        ((IFlyoutPageController)flyout).DetailBounds = screen;
                    }

                    page.Layout(screen);
                }
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Track(child);
            }
        }

        private static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            if (!(element is InputView || element is Picker || element is DatePicker || element is TimePicker))
            {
                return;
            }

            if (e.Focus)
            {
                var previous = FocusedElement;
                FocusedElement = element;
                if (previous != null && previous != element)
                {
                    ((IElementController)previous).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                }

                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }
            else
            {
                if (FocusedElement == element)
                {
                    FocusedElement = null;
                }

                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }

            e.Result = true;
        }

        private sealed class Tracked
        {
            public IVisualElementRenderer Renderer { get; set; }

            public AView View { get; set; }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
        where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// A renderer: it makes the native widget for its element and keeps the widget's state in step
    /// with the element's properties.
    /// </summary>
    public class ViewRenderer<TView, TNativeView> : AView, IVisualElementRenderer, IRendererHooks
        where TView : View
        where TNativeView : AView
    {
        public ViewRenderer(AContext context)
            : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.Control => Control;

        void IRendererHooks.Attach(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            element.PropertyChanged += OnPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        void IRendererHooks.Detach()
        {
            if (Element != null)
            {
                Element.PropertyChanged -= OnPropertyChanged;
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                // The real ViewRenderer leaves the control to subclasses, which create it and call
                // SetNativeControl; here the base makes it from TNativeView's constructor that
                // takes a Context.
                Control = (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
            }

            UpdateControl(null);
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Control != null && Element != null)
            {
                UpdateControl(e.PropertyName);
            }
        }

        /// <summary>Brings the widget in step with one property of the element, or all of them (null).</summary>
        internal virtual void UpdateControl(string property)
        {
            if (Changed(property, VisualElement.BackgroundColorProperty) && !Element.BackgroundColor.IsDefault)
            {
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
            }
        }

        internal static bool Changed(string property, BindableProperty bindable) => property == null || property == bindable.PropertyName;

        /// <summary>
        /// Color.Default gives black here, where the real renderers restore the widget's default
        /// text colors from its theme.
        /// </summary>
        internal static AColor TextColor(Color color) => color.IsDefault ? AColor.Black : color.ToAndroid();

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(AContext context)
            : base(context)
        {
        }

        internal override void UpdateControl(string property)
        {
            base.UpdateControl(property);
            if (Changed(property, Button.TextProperty))
            {
                Control.Text = Element.Text ?? string.Empty;
            }

            if (Changed(property, Button.TextColorProperty))
            {
                Control.SetTextColor(TextColor(Element.TextColor));
            }
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, AEditText>
    {
        public EntryRenderer(AContext context)
            : base(context)
        {
        }

        internal override void UpdateControl(string property)
        {
            base.UpdateControl(property);
            if (Changed(property, Entry.TextProperty))
            {
                Control.Text = Element.Text ?? string.Empty;
            }

            if (Changed(property, Entry.TextColorProperty))
            {
                Control.SetTextColor(TextColor(Element.TextColor));
            }

            if (Changed(property, InputView.KeyboardProperty) || Changed(property, Entry.IsPasswordProperty))
            {
                var keyboard = Element.Keyboard;
                var numeric = keyboard == Keyboard.Numeric || keyboard == Keyboard.Telephone;
                var type = keyboard == Keyboard.Numeric ? InputTypes.ClassNumber | InputTypes.NumberFlagDecimal
                    : keyboard == Keyboard.Telephone ? InputTypes.ClassPhone
                    : keyboard == Keyboard.Email ? InputTypes.ClassText | InputTypes.TextVariationEmailAddress
                    : keyboard == Keyboard.Url ? InputTypes.ClassText | InputTypes.TextVariationUri
                    : InputTypes.ClassText;
                // A numeric keyboard gets no password flag here, while the real EntryRenderer adds
                // the number password variation for numeric input.
                Control.InputType = Element.IsPassword && !numeric ? type | InputTypes.TextVariationPassword : type;
            }
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, AEditText>
    {
        public DatePickerRenderer(AContext context)
            : base(context)
        {
        }

        internal override void UpdateControl(string property)
        {
            base.UpdateControl(property);
            if (Changed(property, DatePicker.DateProperty) || Changed(property, DatePicker.FormatProperty))
            {
                Control.Text = Element.Date.ToString(Element.Format);
            }

            if (Changed(property, DatePicker.TextColorProperty))
            {
                Control.SetTextColor(TextColor(Element.TextColor));
            }
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, AEditText>
    {
        public PickerRenderer(AContext context)
            : base(context)
        {
        }

        internal override void UpdateControl(string property)
        {
            base.UpdateControl(property);
            if (Changed(property, Picker.SelectedIndexProperty) || Changed(property, Picker.ItemsSourceProperty))
            {
                var index = Element.SelectedIndex;
                // With no selection the text is empty here, where the real PickerRenderer shows
                // the Title as a hint.
                Control.Text = index >= 0 && index < Element.Items.Count ? Element.Items[index] : string.Empty;
            }

            if (Changed(property, Picker.TextColorProperty))
            {
                Control.SetTextColor(TextColor(Element.TextColor));
            }
        }
    }

    public static class ColorExtensions
    {
        /// <summary>The same color as an Android color; Color.Default is transparent.</summary>
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return AColor.Transparent;
            }

            // Rounds to the nearest step, so 0.5 gives 128, where Xamarin.Forms' own ToAndroid
            // truncates to 127.
            int Channel(double value) => (int)Math.Round(Math.Clamp(value, 0, 1) * 255);
            return AColor.Argb(Channel(self.A), Channel(self.R), Channel(self.G), Channel(self.B));
        }
    }
}
