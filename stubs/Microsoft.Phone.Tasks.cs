// Stand-in for Microsoft.Phone.Tasks, .Marketplace and .Info of Windows Phone 8: the browser and store tasks
// (they print what the phone would open), the store's licence (it never sells: the app is a trial) and the
// device's properties.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Console.WriteLine("phone: the store's page of this app opens (" + ContentType + ")");
        }
    }

    public class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            Console.WriteLine("phone: the browser opens " + URL);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // Only a test's own call may make the app bought.
        internal static bool s_boughtByTest;

        public bool IsTrial()
        {
            return !s_boughtByTest;
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        // A test may take the file away, to reach the app's fallback.
        internal static string s_machineIdFile = "/etc/machine-id";

        // "DeviceUniqueId": the 20-byte SHA-1 of this machine's id.
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = null;
            if (propertyName != "DeviceUniqueId" || !File.Exists(s_machineIdFile))
            {
                return false;
            }
            propertyValue = SHA1.HashData(File.ReadAllBytes(s_machineIdFile));
            return true;
        }
    }
}
