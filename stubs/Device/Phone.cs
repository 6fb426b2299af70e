// Device stand-in: plays the phone and its Xamarin.Forms platform for the real App. Platform services with a main
// thread of its own, Application.Properties kept in a file, pages shown, alerts printed and answered from input, the
// browser engine of HybridWebView (history, scripts printed, not run) and the native side of EventosMessage.
// Options: --portal URL, --capsule, --bc, --untrusted, --store DIR. Commands, one a line: see Help.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SolnoRia;
using SolnoRia.Components;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

public class Phone : IPlatformServices, ISystemResourcesProvider, IDeserializer, IDisposable
{
    // The urls of Constants as the app ships them, so that each start points them at its own portal.
    static readonly Dictionary<FieldInfo, string> urls = typeof(SolnoRia.Constants.Constants).GetFields()
        .Where(f => f.FieldType == typeof(string)).ToDictionary(f => f, f => (string)f.GetValue(null));
    const string Help = "commands: type NAME TEXT | tap NAME | web MESSAGE | back | resume | yes | no | quit";
    readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    readonly Dictionary<string, string> options = new Dictionary<string, string>();
    readonly Dictionary<HybridWebView, List<string>> histories = new Dictionary<HybridWebView, List<string>>();
    readonly List<Page> pages = new List<Page>();
    readonly Thread main;
    readonly string store;
    string screen;

    public TextWriter Out { get; set; } = Console.Out;
    public App App { get; private set; }
    public List<AlertArguments> Alerts { get; } = new List<AlertArguments>();
    public List<string> Native { get; } = new List<string>();
    public List<string> Js { get; } = new List<string>();
    public Page Page => App?.MainPage.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage;
    public HybridWebView Web => Page?.FindByName<HybridWebView>("_webView");
    public string Url => Web != null ? histories[Web].LastOrDefault() : null;

    public static void Main(string[] args)
    {
        var phone = new Phone(args);
        phone.Out.WriteLine(Help);
        phone.Start();
        for (string line; (line = Console.ReadLine()) != null && line != "quit";)
            phone.Do(line);
    }

    public Phone(params string[] args)
    {
        for (int i = 0; i < args.Length; i++)
            options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
        store = options.TryGetValue("--store", out var dir) ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolnoRia");
        main = new Thread(Loop) { IsBackground = true, Name = "main" };
        main.Start();
        Device.PlatformServices = this;
        DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
        DependencyService.RegisterSingleton<IDeserializer>(this);
    }

    /// <summary>What the platform project does at launch: settings, native side, then the real App.</summary>
    public void Start()
    {
        var portal = options.TryGetValue("--portal", out var value) ? value.TrimEnd('/') : "https://portal.example";
        foreach (var url in urls)
            url.Key.SetValue(null, url.Value.Replace("https://portal.example", portal));
        App.ConfiaBCNET = !options.ContainsKey("--untrusted");
        MessagingCenter.Subscribe<EventosMessage>(this, "EventosMessage", Answer);
        MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
        {
            if (pages.Contains(page))
                Alerts.Add(alert);
        });
        Run(() =>
        {
            App = new App();
            App.ModalPushed += (sender, e) => Show(e.Modal);
            Show(App.MainPage);
            Refresh(true);
        });
    }

    public void Do(string line)
    {
        var word = line.Split(' ', 3);
        Run(() =>
        {
            switch (word[0])
            {
                case "type": Page.FindByName<Entry>(word[1]).Text = word.Length > 2 ? word[2] : ""; break;
                case "tap": Tap(Page.FindByName<Element>(word[1])); break;
                case "web": Web.InvokeAction(line.Substring(4)); break;
                case "back": MessagingCenter.Send(new VoltarMessage(), "HISTORY_BACK"); break;
                // As Android's AppCompat platform does by default, the page disappears on pause and appears on resume.
                case "resume": Page.SendDisappearing(); App.SendSleep(); App.SendResume(); Page.SendAppearing(); break;
                case "yes":
                case "no":
                    var alert = Alerts[0];
                    Alerts.RemoveAt(0);
                    alert.SetResult(word[0] == "yes");
                    break;
                default: Out.WriteLine(Help); break;
            }
            Refresh(true);
        });
    }

    /// <summary>Waits until the condition, read on the main thread, holds; false after 20 seconds.</summary>
    public bool WaitFor(Func<bool> condition)
    {
        for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(20))
        {
            var holds = false;
            Run(() => holds = condition());
            if (holds)
                return true;
        }
        return false;
    }

    /// <summary>Ends the app as its process would end: the platform and the app's pages stop listening.</summary>
    public void Dispose()
    {
        MessagingCenter.Unsubscribe<EventosMessage>(this, "EventosMessage");
        MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        foreach (var subscriber in pages.Cast<object>().Append(App))
        {
            MessagingCenter.Unsubscribe<AppObjMessage>(subscriber, "AppObjMessage");
            MessagingCenter.Unsubscribe<VoltarMessage>(subscriber, "HISTORY_BACK");
        }
    }

    void Run(Action action)
    {
        using (var done = new ManualResetEventSlim())
        {
            BeginInvokeOnMainThread(() =>
            {
                try { action(); }
                finally { done.Set(); }
            });
            done.Wait();
        }
    }

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new MainContext(this));
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception e) { Out.WriteLine("error: " + e.Message); }
            if (queue.Count == 0)
                Refresh(false);
        }
    }

    void Show(Page page)
    {
        pages.Add(page);
        page.IsPlatformEnabled = true;
        foreach (var web in ((IElementController)page).Descendants().OfType<HybridWebView>())
        {
            var history = histories[web] = new List<string>();
            if (web.Source is UrlWebViewSource source)
                history.Add(source.Url);
            web.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(WebView.Source) && web.Source is UrlWebViewSource changed)
                    history.Add(changed.Url);
            };
            web.LoadUrlRequested += (sender, e) => history.Add(e.url);
            web.EvaluateJSRequested += (sender, e) =>
            {
                Js.Add(e.js);
                Out.WriteLine("js: " + Regex.Replace(e.js, @"\s+", " ").Trim());
            };
            web.CanGoBackRequested += (sender, e) =>
            {
                if (e.canBack = history.Count > 1)
                    history.RemoveAt(history.Count - 1);
            };
        }
        page.SendAppearing();
    }

    void Answer(EventosMessage message)
    {
        Native.Add(message.Evento);
        Out.WriteLine("native: " + message.Evento);
        if (message.Evento == "GET_OBJECTEX|APP_OBJ" || message.Evento == "GET_OBJECT|APP_OBJ")
            MessagingCenter.Send(new AppObjMessage
            {
                statusCapsule = options.ContainsKey("--capsule") ? 1 : 0,
                conectadoBC = options.ContainsKey("--bc"),
                sistema = Device.RuntimePlatform,
                versao = typeof(App).Assembly.GetName().Version.ToString(),
                versaosistema = Environment.OSVersion.VersionString,
                deviceModel = Environment.MachineName,
            }, "AppObjMessage");
    }

    static void Tap(Element element)
    {
        if (element is Button button)
        {
            button.SendClicked();
            return;
        }
        for (; element != null; element = element.Parent)
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                tap.SendTapped(view);
                return;
            }
    }

    void Refresh(bool always)
    {
        var now = new StringBuilder($"[{Page?.GetType().Name}]\n");
        if (Page != null)
            Print(Page, now);
        if (Url != null)
            now.AppendLine("  web: " + Url);
        if (Alerts.Count > 0)
            now.AppendLine($"  alert: {Alerts[0].Title}: {Alerts[0].Message} [{string.Join("/", new[] { Alerts[0].Accept, Alerts[0].Cancel }.Where(b => b != null))}]");
        if (always || now.ToString() != screen)
            Out.Write(screen = now.ToString());
    }

    static void Print(Element element, StringBuilder screen)
    {
        if (element is VisualElement visual && !visual.IsVisible)
            return;
        var name = element.StyleId != null ? element.StyleId + ": " : "";
        if (element is Entry entry)
            screen.AppendLine($"  entry {name}{entry.Text}");
        else if (element is Button button)
            screen.AppendLine($"  button {name}{button.Text}");
        else if (element is Image image && image.Source is FileImageSource file)
            screen.AppendLine($"  image {name}{file.File}");
        foreach (var child in ((IElementController)element).LogicalChildren)
            Print(child, screen);
    }

    class MainContext : SynchronizationContext
    {
        readonly Phone phone;
        public MainContext(Phone phone) => this.phone = phone;
        public override void Post(SendOrPostCallback d, object state) => phone.BeginInvokeOnMainThread(() => d(state));
    }

    /// <summary>No display clock: animations jump to their end.</summary>
    class NoTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    // IPlatformServices: what the app and Xamarin.Forms call; the rest is not supported here.
    public bool IsInvokeRequired => Thread.CurrentThread != main;
    /// <summary>
    /// Always Unspecified in this stub, whereas the Android platform reports the theme from the
    /// system's light or dark setting.
    /// </summary>
    public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
    public string RuntimePlatform => Device.Android;
    public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
    public Ticker CreateTicker() => new NoTicker();
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    /// <summary>
    /// Every NamedSize and element type gets 14 in this stub, whereas Android's platform services
    /// give a size that depends on the NamedSize asked for.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
    public Color GetNamedColor(string name) => Color.Default;
    /// <summary>
    /// Gives an empty SizeRequest for every view, so nothing here has a measured size, whereas the
    /// Android platform measures the native view.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    public string GetHash(string input) => throw new NotSupportedException();
    public string GetMD5Hash(string input) => throw new NotSupportedException();
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
    public void OpenUriAction(Uri uri) => throw new NotSupportedException();
    public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    public void QuitApplication() => throw new NotSupportedException();

    /// <summary>
    /// Gives an empty dictionary in this stub, while the Android provider fills in the
    /// Device.Styles entries such as the title and body text styles.
    /// </summary>
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();

    // IDeserializer: Application.Properties in properties.json of the store folder.
    string PropertiesFile => Path.Combine(store, "properties.json");

    /// <summary>
    /// Json.NET brings back whole numbers as long, other numbers as double and nested values as
    /// JSON tokens. A stored int or object therefore comes back with another type, unlike Android's
    /// storage of Application.Properties, which keeps the stored types.
    /// </summary>
    public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
        Task.FromResult<IDictionary<string, object>>(File.Exists(PropertiesFile)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PropertiesFile))
            : new Dictionary<string, object>());

    public Task SerializePropertiesAsync(IDictionary<string, object> properties)
    {
        Directory.CreateDirectory(store);
        File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(properties));
        return Task.CompletedTask;
    }
}
