/*
 * Supplies device and platform details for a Windows desktop Unity build. The UI language and OS
 * version come from native Windows calls, and the time zone comes from .NET. Details this provider
 * does not supply are returned as null, while the OS name, engine and device type are fixed
 * values. COPPA control is passed on to the injected manager.
 */
using LansaVan.Core.External.Dependencies.Providers;
using LansaVan.Core.External.Tools;
using LansaVan.Core.Internal.Managers;
using LansaVan.Core.Internal.Domain.Entries.Analytics;
using LansaVan.Core.Internal.Logs;
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace LansaVan.Analytics.UnityWrapper.Windows.Dependencies.Providers {
    internal class DeviceProvider : IDeviceProvider {
        private readonly ICoppaManager coppaManager;

        public DeviceProvider(ICoppaManager coppaManager) {
            Ensure.ArgumentNotNull(coppaManager, "coppaManager");

            this.coppaManager = coppaManager;
        }

        public void CoppaControlEnable() {
            coppaManager.CoppaControlEnable();
        }

        public string GetSystemLanguage() {
            try {
                // The returned language identifier also serves as a culture ID, so 1033 gives
                // en-US and then "en". Passing false ignores user overrides of culture settings.
                // An unknown ID or an unavailable native call falls back to the installed UI
                // culture.
                CultureInfo cultureInfo = new CultureInfo(GetUserDefaultUILanguage(), false);

                return cultureInfo.TwoLetterISOLanguageName;
            } catch (Exception e) {
                Log.Debug(this, e);

                return CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
            }
        }

        public string GetOs() {
            return "Windows";
        }

        public string GetOsVersion() {
            try {
                OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
                // RtlGetVersion reads this size field to recognise the structure it was given, so
                // it must be set before the call.
                osVersionInfo.OSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));

                // A nonzero result is an NTSTATUS error code; zero means success.
                if (RtlGetVersion(ref osVersionInfo) != 0) {
                    return null;
                }

                // Only major and minor are reported, so major 6 and minor 1 give "6.1" and the
                // build number is dropped.
                return String.Format("{0}.{1}", osVersionInfo.MajorVersion, osVersionInfo.MinorVersion);
            } catch {
                return null;
            }
        }
        public string GetManufacturer() {
            return null;
        }

        public string GetModel() {
            return null;
        }

        /// <summary>
        /// Seconds east of UTC at this instant, so any daylight saving now in effect is included:
        /// UTC+03:00 gives 10800 and UTC-05:30 gives -19800.
        /// </summary>
        public int GetTimeZoneOffset() {
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalSeconds;
        }

        public bool? GetIsLimitAdTrackingEnabledState() {
            return null;
        }

        public string GetUserAgent() {
            return null;
        }

        public string GetAdvertisingId() {
            return null;
        }

        public string GetSerialId() {
            return null;
        }

        public string GetEasClientDeviceInformationId() {
            return null;
        }

        public string GetEngine() {
            return "Unity";
        }

        public DeviceType GetDeviceType() {
            return DeviceType.Desktop;
        }



        /// <summary>
        /// Sequential layout keeps the fields in declaration order when the structure is passed to
        /// the native call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct OSVERSIONINFOEX {
            internal int OSVersionInfoSize;

            internal int MajorVersion;
            internal int MinorVersion;
            internal int BuildNumber;
            internal int PlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string CSDVersion;

            internal ushort ServicePackMajor;
            internal ushort ServicePackMinor;
            internal short SuiteMask;
            internal byte ProductType;
            internal byte Reserved;
        }


        [DllImport("ntdll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        [DllImport("Kernel32.dll")]
        internal static extern UInt16 GetUserDefaultUILanguage();
    }
}
