// Stand-in for the DeltaDNA SDK's ClientInfo: what the analytics events say about the device, read from this machine.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace DeltaDNA
{
    public static class ClientInfo
    {
        private const string DmiProduct = "/sys/class/dmi/id/product_name";
        private const string DmiVendor = "/sys/class/dmi/id/sys_vendor";

        public static string Platform
        {
            get { return Application.platform == RuntimePlatform.Android ? "ANDROID" : "PC_CLIENT"; }
        }

        public static string DeviceName
        {
            get { return Environment.MachineName; }
        }

        public static string DeviceModel
        {
            get { return File.Exists(DmiProduct) ? File.ReadAllText(DmiProduct).Trim() : null; }
        }

        /// <summary>
        /// This is fixed at PC in this stub, while the SDK reports the detected device class, such
        /// as a phone or tablet. Platform above likewise gives PC_CLIENT for every build that is
        /// not Android, including iOS.
        /// </summary>
        public static string DeviceType
        {
            get { return "PC"; }
        }

        public static string OperatingSystem
        {
            get
            {
                return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "WINDOWS"
                    : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "OSX" : "LINUX";
            }
        }

        public static string OperatingSystemVersion
        {
            get { return Environment.OSVersion.Version.ToString(); }
        }

        public static string Manufacturer
        {
            get { return File.Exists(DmiVendor) ? File.ReadAllText(DmiVendor).Trim() : null; }
        }

        public static string TimezoneOffset
        {
            get
            {
                TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm");
            }
        }

        public static string CountryCode
        {
            get
            {
                string name = CultureInfo.CurrentCulture.Name;
                return name.Length >= 5 ? name.Substring(name.Length - 2) : null;
            }
        }

        public static string LanguageCode
        {
            get { return CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture) ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }
        }

        public static string Locale
        {
            get { return LanguageCode + "_" + (CountryCode ?? "ZZ"); }
        }
    }
}
