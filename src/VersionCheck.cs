using System;
using System.Configuration;
using System.Net;
using System.Reflection;

namespace Calendar
{
    public enum VersionCheckMode
    {
        VcmFirst,
        VcmNormal
    };

    /// <summary>
    /// This program's version, and the newest and oldest supported versions from the product's web site.
    /// </summary>
    public static class VersionCheck
    {
        public static void GetVersion(out int NMajorVer, out int NMinorVer)
        {
            Version Ver = Assembly.GetExecutingAssembly().GetName().Version;
            NMajorVer = Ver.Major;
            NMinorVer = Ver.Minor;
        }

        /// <summary>
        /// Reads the version file named by the setting VersionCheckUrl: its first line is the newest
        /// version ("1.2"), its second the oldest version still supported. The mode goes along as a query
        /// parameter. Any failure is logged and gives false, not disabled.
        /// </summary>
        public static bool NewVersionAvail(VersionCheckMode Vcm, out int NMajorVerAvail, out int NMinorVerAvail, out bool BDisabled)
        {
            NMajorVerAvail = 0;
            NMinorVerAvail = 0;
            BDisabled = false;
            string StrUrl = ConfigurationManager.AppSettings["VersionCheckUrl"];
            try
            {
                string[] StrLines;
                using (WebClient Wc = new WebClient())
                {
                    StrLines = Wc.DownloadString(StrUrl + "?mode=" + Vcm).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
                Version VerNewest = Version.Parse(StrLines[0].Trim());
                Version VerOldest = Version.Parse(StrLines[1].Trim());
                int NMajorVer, NMinorVer;
                GetVersion(out NMajorVer, out NMinorVer);
                Version VerThis = new Version(NMajorVer, NMinorVer);
                NMajorVerAvail = VerNewest.Major;
                NMinorVerAvail = VerNewest.Minor;
                BDisabled = VerThis < VerOldest;
                return VerNewest > VerThis;
            }
            catch (Exception Exc)
            {
                DbgLog.LogException(Exc, "Version check at " + StrUrl + " failed.");
                return false;
            }
        }
    }
}
