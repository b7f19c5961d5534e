// The phone's part of a run, and no more: starts the app as the phone does, prints its screen, and
// passes on the user's touches read from standard input, one a line:
// tap Videos|Noticias|Articulos N · button N · link URL · back · deactivate · activate · close
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CanalDeNoticiasMSDNv3;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

public static class Host
{
    public static App App { get; private set; }

    public static PhoneApplicationPage Page => (PhoneApplicationPage)App.RootFrame.Content;

    public static void Main()
    {
        Start();
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Touch(line))
                return;
            Console.Write(Screen());
        }
    }

    /// <summary>
    /// Launches the app and opens its main page.
    /// </summary>
    public static void Start()
    {
        App = new App();
        PhoneApplicationService.Current.Launch();
        App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        Wait();
    }

    /// <summary>
    /// Runs the app's UI thread until the view model stops loading and no more work comes.
    /// </summary>
    public static void Wait()
    {
        Deployment.Current.Dispatcher.Run(() => !App.ViewModel.IsLoading);
        Deployment.Current.Dispatcher.DoEvents(300);
    }

    /// <summary>
    /// Passes on one touch; false once the app has closed.
    /// </summary>
    public static bool Touch(string line)
    {
        string[] words = line.Trim().Split(' ');
        switch (words[0])
        {
            case "tap":
                object list = App.ViewModel.GetType().GetProperty(words[1]).GetValue(App.ViewModel);
                ListBox box = Elements(Page).OfType<ListBox>().First(l => l.ItemsSource == list);
                Elements((FrameworkElement)VisualTreeHelper.GetChild(box, int.Parse(words[2]) - 1)).OfType<Button>().First().Tap();
                break;
            case "button":
                ((ApplicationBarIconButton)Page.ApplicationBar.Buttons[int.Parse(words[1]) - 1]).Tap();
                break;
            case "link":
                Elements(Page).OfType<WebBrowser>().First().TapLink(new Uri(words[1]));
                break;
            case "back":
                // The back key on the first page closes the app.
                if (!App.RootFrame.CanGoBack)
                    goto case "close";
                App.RootFrame.GoBack();
                break;
            case "deactivate":
                PhoneApplicationService.Current.Deactivate();
                break;
            case "activate":
                PhoneApplicationService.Current.Activate();
                break;
            case "close":
                PhoneApplicationService.Current.Close();
                return false;
            default:
                Console.WriteLine("? tap Videos|Noticias|Articulos N · button N · link URL · back · deactivate · activate · close");
                return true;
        }
        Wait();
        return true;
    }

    /// <summary>
    /// The texts that the page's elements show; each list under the view model's name for it, its
    /// items numbered from 1; then the app bar's buttons.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder("---- " + Page.GetType().Name + " ----\n");
        Write(screen, Page);
        if (Page.ApplicationBar != null)
            screen.AppendLine(string.Join("  ", Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select((b, i) => "[" + (i + 1) + " " + b.Text + "]")));
        return screen.ToString();
    }

    private static void Write(StringBuilder screen, FrameworkElement element)
    {
        string text = element is TextBlock block ? block.Text : (element as ContentControl)?.Content as string;
        if (text != null)
            screen.AppendLine(text);
        bool list = element is ListBox;
        if (list)
            screen.AppendLine(App.ViewModel.GetType().GetProperties().First(p => p.GetValue(App.ViewModel) == ((ListBox)element).ItemsSource).Name + ":");
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            if (list)
                screen.Append("  " + (i + 1) + ". ");
            Write(screen, (FrameworkElement)VisualTreeHelper.GetChild(element, i));
        }
    }

    public static IEnumerable<FrameworkElement> Elements(FrameworkElement element)
    {
        return new[] { element }.Concat(Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element))
            .SelectMany(i => Elements((FrameworkElement)VisualTreeHelper.GetChild(element, i))));
    }
}
