// Stand-in of the Android host: starts the real App as the platform would, sends the page
// lifecycle as Shell's current state changes, answers alerts, prints the shown page as text and
// turns text commands into the user's touches. Used by the console program and, in-process, by
// the tests.
using System.Collections;
using System.Reflection;
using System.Text;
using IXLANO.GALTAZO.Shipper.Globals;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace IXLANO.GALTAZO.Scanner.Host;

public class AppHost
{
    /// <summary>
    /// A row of a list: the item's template filled with the item.
    /// </summary>
    record Row(SelectableItemsView List, object Item, View View)
    {
        public List<string> Texts => Visible(View).OfType<Label>().Select(TextOf).ToList();
    }

    readonly MainThread main = new();
    Shell shell;
    Page shown;

    public AppHost()
    {
        MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
        {
            Console.WriteLine($"[alert] {alert.Title}: {alert.Message} ({alert.Accept ?? alert.Cancel})");
            // Each alert is answered at once, with true whenever it has an accept button, so a
            // confirmation always goes ahead; on a device the user chooses.
            alert.SetResult(alert.Accept != null);
        });
    }

    public App App => (App)Application.Current;

    /// <summary>
    /// Starts the app as a new process would, and returns what it printed and the screen.
    /// </summary>
    public string Start() => Capture(() =>
    {
        Device.PlatformServices = new PlatformServices(main);
        Device.Info = new ScreenInfo();
        // A new process starts with no registered services.
        foreach (var name in new[] { "DependencyTypes", "DependencyImplementations" })
        {
            var registered = typeof(DependencyService).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            (registered as IList)?.Clear();
            (registered as IDictionary)?.Clear();
        }
        DependencyService.Register<ISystemResourcesProvider, SystemResources>();

        App.AzureBackendUrl = Environment.GetEnvironmentVariable("STANDIN_BACKEND_URL") ?? "http://127.0.0.1:5080";
        App.UseMockDataStore = Environment.GetEnvironmentVariable("STANDIN_MOCK") == "1";
        App.GlobalState = new GlobalState();
        shown = null;

        shell = (Shell)new App().MainPage;
        typeof(VisualElement).GetProperty("IsPlatformEnabled").SetValue(shell, true);
        shell.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(Shell.CurrentState))
            {
                // Appearing and Disappearing are sent only from here, after Shell's current state
                // changes, posted to run later on the main thread; on a device the platform's
                // renderers send them as pages come and go.
                main.Post(_ => ShowCurrentPage(), null);
            }
        };
        ShowCurrentPage();
    });

    /// <summary>
    /// Runs one command, and returns what the app printed meanwhile and the screen.
    /// </summary>
    public string Run(string command) => Capture(() =>
    {
        var verb = command.Split(' ')[0];
        var argument = command.Length > verb.Length ? command.Substring(verb.Length + 1) : string.Empty;
        var parts = argument.Split(':', 2);
        var (target, text) = (parts[0], parts.Length > 1 && parts[1].StartsWith(' ') ? parts[1].Substring(1) : parts.Length > 1 ? parts[1] : string.Empty);

        switch (verb)
        {
            case "type":
                Find<Entry>(e => e.Placeholder == target).Text = text;
                break;
            case "enter":
                var entry = Find<Entry>(e => e.Placeholder == target);
                entry.Text = text;
                entry.SendCompleted();
                break;
            case "tap":
                Tap(Find<object>(o => o switch
                {
                    Button b => b.Text == argument,
                    RadioButton r => r.Content?.ToString() == argument,
                    Label l => IsLink(l) && TextOf(l) == argument,
                    Row r => r.Texts.Contains(argument),
                    _ => false
                }));
                break;
            case "pick":
                var picker = Find<Picker>(p => p.Title == target);
                picker.SelectedIndex = picker.Items.IndexOf(text);
                break;
            case "swipe":
                var row = Find<Row>(r => r.Texts.Contains(target));
                var swipe = (SwipeView)row.View;
                swipe.RightItems.Concat(swipe.LeftItems).OfType<SwipeItem>().First(i => i.Text == text).OnInvoked();
                break;
            case "scan":
                App.HandleScannedBarcode(argument);
                break;
            case "camera":
                // Several barcodes are decoded in quick succession, before the app's queued work runs.
                foreach (var barcode in argument.Split(' '))
                {
                    Find<ZXingScannerView>(_ => true).ScanText(barcode);
                }
                break;
            case "open":
                GoTo(argument);
                break;
            case "back":
                shell.SendBackButtonPressed();
                break;
            case "show":
                break;
            default:
                Console.WriteLine("[host] unknown command: " + command);
                break;
        }
    });

    string Capture(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            main.Invoke(action);
            main.Invoke(() => Console.Write(Screen()));
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    async void GoTo(string route) => await shell.GoToAsync(route);

    /// <summary>
    /// The page on top of the current section's stack, else its current content's page, appears;
    /// the page shown before disappears.
    /// </summary>
    void ShowCurrentPage()
    {
        var section = shell.CurrentItem?.CurrentItem;
        var page = section?.Stack.Count > 1 ? section.Stack[^1] : ((IShellContentController)section?.CurrentItem)?.GetOrCreateContent();
        if (page != shown)
        {
            ((IPageController)shown)?.SendDisappearing();
            shown = page;
            ((IPageController)page)?.SendAppearing();
        }
    }

    T Find<T>(Func<T, bool> match) => Visible(shown).OfType<T>().FirstOrDefault(match) ?? throw new InvalidOperationException("nothing on the screen fits the command");

    static void Tap(object control)
    {
        switch (control)
        {
            case Button button:
                ((IButtonController)button).SendClicked();
                break;
            case RadioButton radio:
                radio.IsChecked = true;
                break;
            case Label label:
                foreach (var tap in label.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    tap.SendTapped(label);
                }
                break;
            case Row row:
                // A tap on a row only sets SelectedItem, so only selection handlers react; on a
                // device a touch can also reach gestures inside the row's view.
                row.List.SelectedItem = row.Item;
                break;
        }
    }

    /// <summary>
    /// The visible controls and list rows, in the page's order.
    /// </summary>
    static IEnumerable<object> Visible(Element element)
    {
        if (element is VisualElement visual && !visual.IsVisible)
        {
            yield break;
        }

        if (element is ItemsView list)
        {
            var items = list.ItemsSource?.Cast<object>().ToList() ?? [];
            if (items.Count == 0 && list.EmptyView is View empty)
            {
                foreach (var control in Visible(empty))
                {
                    yield return control;
                }
            }
            foreach (var item in items)
            {
                var view = (View)list.ItemTemplate.CreateContent();
                view.BindingContext = item;
                yield return new Row(list as SelectableItemsView, item, view);
            }
        }
        else if (element is Label or Entry or Button or RadioButton or Picker or ActivityIndicator or ZXingScannerView)
        {
            yield return element;
        }
        else
        {
            foreach (var child in ((IElementController)element)?.LogicalChildren ?? [])
            {
                foreach (var control in Visible(child))
                {
                    yield return control;
                }
            }
        }
    }

    static string TextOf(Label label) => label.Text ?? label.FormattedText?.ToString();

    static bool IsLink(Label label) => label.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    string Screen()
    {
        var screen = new StringBuilder($"== {shown?.Title} [{shell.CurrentState?.Location}]\n");
        foreach (var control in Visible(shown))
        {
            var line = control switch
            {
                Row row => "row " + string.Join(" | ", row.Texts),
                Label label when !string.IsNullOrWhiteSpace(TextOf(label)) => (IsLink(label) ? "link " : "label ") + TextOf(label),
                Entry entry => $"entry {entry.Placeholder}: {entry.Text}",
                Button button => "button " + button.Text + (button.IsEnabled ? "" : " (disabled)"),
                RadioButton radio => $"radio ({(radio.IsChecked ? "x" : " ")}) {radio.Content}",
                Picker picker => $"picker {picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")} [{string.Join(", ", picker.Items)}]",
                ActivityIndicator busy when busy.IsRunning => "busy",
                ZXingScannerView camera => "camera" + (camera.IsScanning ? " (scanning)" : ""),
                _ => null
            };
            if (line != null)
            {
                screen.AppendLine(line);
            }
        }
        return screen.ToString();
    }
}
