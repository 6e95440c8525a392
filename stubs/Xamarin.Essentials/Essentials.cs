// Stand-in of the device for Xamarin.Essentials: the members the app calls, with the package's
// names and signatures. Values come from the environment: STANDIN_NETWORK=none (offline),
// STANDIN_GPS=lat,lon (no fix when unset), STANDIN_MANUFACTURER, STANDIN_MODEL. Vibration and the
// browser print a line; preferences live in memory for the process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Only None or Internet ever comes out here, while Xamarin.Essentials reports the device's
        /// actual access, which may also be Unknown, Local or ConstrainedInternet.
        /// </summary>
        public static NetworkAccess NetworkAccess => Environment.GetEnvironmentVariable("STANDIN_NETWORK") == "none" ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => Environment.GetEnvironmentVariable("STANDIN_MANUFACTURER") ?? "unknown";

        public static string Model => Environment.GetEnvironmentVariable("STANDIN_MODEL") ?? "unknown";
    }

    public static class Vibration
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }
    }

    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The requested accuracy is ignored and no permission or location setting is checked, so
        /// this never throws PermissionException or FeatureNotEnabledException as
        /// Xamarin.Essentials can.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var gps = Environment.GetEnvironmentVariable("STANDIN_GPS")?.Split(',');
            return Task.FromResult(gps == null ? null : new Location
            {
                Latitude = double.Parse(gps[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(gps[1], CultureInfo.InvariantCulture)
            });
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public static class Preferences
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);

        public static void Set(string key, string value) => Put(key, value);

        public static void Set(string key, int value) => Put(key, value);

        public static void Clear()
        {
            lock (values)
            {
                values.Clear();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? (T)value : defaultValue;
            }
        }

        static void Put(string key, object value)
        {
            lock (values)
            {
                values[key] = value;
            }
        }
    }
}
