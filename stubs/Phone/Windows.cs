// Stand-in for Silverlight's System.Windows on the phone: the application, its views, its UI thread.
// Only the members that the app, its views and the example use.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            // The phone's dark theme.
            Resources["PhoneBackgroundColor"] = Color.FromArgb(255, 0, 0, 0);
        }

        public static Application Current { get; private set; }

        /// <summary>
        /// Only the background colour is put in here, and always black, whereas on the phone these
        /// resources follow the user's theme and hold many more keys.
        /// </summary>
        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public FrameworkElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        /// <summary>
        /// Never raised in this stub: an exception in queued work or a handler propagates out of
        /// Run or DoEvents to the host, whereas Silverlight raises this event for unhandled
        /// exceptions.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Builds the view that "/Assembly;component/Name" names, embedded in the component's assembly,
        /// into the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string name = resourceLocator.OriginalString.Split(new[] { ";component/" }, StringSplitOptions.None)[1];
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(name))
            {
                XamlLoader.Fill(component, XElement.Load(stream), component);
            }
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class DependencyObject
    {
    }

    public class FrameworkElement : DependencyObject
    {
        private object dataContext;
        private bool hasDataContext;
        internal readonly List<KeyValuePair<PropertyInfo, string>> Bindings = new List<KeyValuePair<PropertyInfo, string>>();

        public string Name { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Inherited from the parent until set; setting it updates the bindings below.
        /// </summary>
        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent?.DataContext; }
            set
            {
                dataContext = value;
                hasDataContext = true;
                UpdateBindings();
            }
        }

        internal virtual IEnumerable<FrameworkElement> VisualChildren => Enumerable.Empty<FrameworkElement>();

        public object FindName(string name)
        {
            return Name == name ? this : VisualChildren.Select(child => child.FindName(name)).FirstOrDefault(found => found != null);
        }

        /// <summary>
        /// Each binding is read once, when a DataContext on this element or above it is set.
        /// PropertyChanged from the source is not listened to, unlike Silverlight's bindings, so
        /// later changes to a bound property don't show.
        /// </summary>
        internal void UpdateBindings()
        {
            object source = DataContext;
            foreach (var binding in Bindings)
                binding.Key.SetValue(this, source?.GetType().GetProperty(binding.Value)?.GetValue(source));
            foreach (var child in VisualChildren.ToList())
                child.UpdateBindings();
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (var child in VisualChildren.ToList())
                child.RaiseLoaded();
        }
    }

    public class DataTemplate
    {
        private readonly XElement content;
        private readonly object component;

        internal DataTemplate(XElement content, object component)
        {
            this.content = content;
            this.component = component;
        }

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlLoader.Create(content, component);
        }
    }

    /// <summary>
    /// Builds objects from a view's XAML: elements, property elements, attributes, the component's
    /// event handlers and {Binding Path}s.
    /// </summary>
    internal static class XamlLoader
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Presentation = { "System.Windows.Controls", "System.Windows" };

        internal static object Create(XElement xml, object component)
        {
            string name = xml.Name.LocalName, ns = xml.Name.NamespaceName;
            if (name == "DataTemplate")
                return new DataTemplate(xml.Elements().Single(), component);
            Assembly platform = typeof(XamlLoader).Assembly;
            Type type = ns.StartsWith("clr-namespace:")
                ? platform.GetType(ns.Substring(14).Split(';')[0] + "." + name)
                : Presentation.Select(n => platform.GetType(n + "." + name)).First(t => t != null);
            object created = Activator.CreateInstance(type);
            Fill(created, xml, component);
            return created;
        }

        internal static void Fill(object target, XElement xml, object component)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.Namespace != XNamespace.None && attribute.Name != Xaml + "Name")
                    continue;
                string name = attribute.Name.LocalName;
                EventInfo hooked = type.GetEvent(name);
                PropertyInfo property = type.GetProperty(name);
                // Of markup extensions only {Binding ...} is read, and all text after "Binding "
                // is taken as the property path. Other brace values, such as StaticResource, are
                // set as plain text, whereas Silverlight's XAML parser resolves them.
                if (hooked != null)
                    hooked.AddEventHandler(target, Delegate.CreateDelegate(hooked.EventHandlerType, component,
                        component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
                else if (attribute.Value.StartsWith("{Binding "))
                    ((FrameworkElement)target).Bindings.Add(new KeyValuePair<PropertyInfo, string>(property, attribute.Value.Substring(9).TrimEnd('}').Trim()));
                else
                    property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType == typeof(object) ? typeof(string) : property.PropertyType));
            }
            foreach (XElement child in xml.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot >= 0)
                    foreach (XElement value in child.Elements())
                        Put(target, type.GetProperty(child.Name.LocalName.Substring(dot + 1)), Create(value, component));
                else
                    Put(target, type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>().Name), Create(child, component));
            }
        }

        private static void Put(object target, PropertyInfo property, object value)
        {
            if (property.GetValue(target) is IList list)
                list.Add(value);
            else
                property.SetValue(target, value);
            if (value is FrameworkElement element)
                element.Parent = target as FrameworkElement;
        }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The app's UI thread: work queued from any thread runs one item at a time on the host's thread
    /// when the host runs the queue.
    /// </summary>
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public void BeginInvoke(Action action)
        {
            queue.Add(action);
        }

        /// <summary>
        /// The host: runs the queue until done() holds.
        /// </summary>
        public void Run(Func<bool> done)
        {
            while (!done())
                queue.Take()();
        }

        /// <summary>
        /// The host: runs the queue until no work has come for idleMilliseconds.
        /// </summary>
        public void DoEvents(int idleMilliseconds)
        {
            while (queue.TryTake(out Action action, idleMilliseconds))
                action();
        }
    }
}
