// Stand-in of the Xamarin.Forms Android platform services, for a host without a display.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace IXLANO.GALTAZO.Scanner.Host;

class PlatformServices(MainThread main) : IPlatformServices
{
    public bool IsInvokeRequired => !main.IsCurrent;

    /// <summary>
    /// The theme is always Light here, while Xamarin.Forms on Android reports the theme the device
    /// is set to.
    /// </summary>
    public OSAppTheme RequestedTheme => OSAppTheme.Light;

    public string RuntimePlatform => Device.Android;

    public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

    public Ticker CreateTicker() => throw new NotSupportedException();

    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

    public string GetHash(string input) => GetMD5Hash(input);

    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

    /// <summary>
    /// Every named size is 14 here, whatever the size or element type, while Xamarin.Forms on
    /// Android gives the named sizes different values.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

    public Color GetNamedColor(string name) => Color.Default;

    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

    public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] " + uri);

    public void StartTimer(TimeSpan interval, Func<bool> callback) => Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() =>
    {
        if (callback())
        {
            StartTimer(interval, callback);
        }
    }));

    public void QuitApplication()
    {
    }

    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(100, 20));
}

class ScreenInfo : Xamarin.Forms.Internals.DeviceInfo
{
    public override Size PixelScreenSize => new(1080, 1920);

    public override Size ScaledScreenSize => new(360, 640);

    public override double ScalingFactor => 3;
}

class SystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}
