// Stand-in for Silverlight's controls and media on the phone (System.Windows.Controls, System.Windows.Media).
// Only the members that the app, its views and the example use.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Media.Brush Background { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren => Content is FrameworkElement element ? new[] { element } : base.VisualChildren;
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// The host's input: the user taps the button.
        /// </summary>
        public void Tap()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    [ContentProperty("Children")]
    public class StackPanel : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        internal override IEnumerable<FrameworkElement> VisualChildren => Children;
    }

    /// <summary>
    /// Makes one element from ItemTemplate for each item of ItemsSource, with the item as its
    /// DataContext, anew whenever the source notifies a change.
    /// </summary>
    public class ListBox : Control
    {
        private readonly List<FrameworkElement> items = new List<FrameworkElement>();
        private IEnumerable itemsSource;

        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= ItemsChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged notifying)
                    notifying.CollectionChanged += ItemsChanged;
                ItemsChanged(this, null);
            }
        }

        /// <summary>
        /// The generated item elements are the ListBox's direct visual children in this stub, so
        /// child N is item N, whereas in Silverlight the template's Border, ScrollViewer, panel and
        /// ListBoxItem containers lie between.
        /// </summary>
        internal override IEnumerable<FrameworkElement> VisualChildren => items;

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            items.Clear();
            foreach (object item in itemsSource ?? Enumerable.Empty<object>())
            {
                var element = (FrameworkElement)ItemTemplate.LoadContent();
                element.Parent = this;
                element.DataContext = item;
                items.Add(element);
            }
        }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        /// <summary>
        /// #AARRGGBB, as on the phone.
        /// </summary>
        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return (reference as FrameworkElement)?.VisualChildren.Count() ?? 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).VisualChildren.ElementAt(childIndex);
        }
    }
}
