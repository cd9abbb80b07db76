/*
 * Reads and writes per-user options in one registry key as strings, ints and dates. Every overload
 * that takes only a name opens the key through RegKey and delegates to the overload that takes a
 * RegistryKey. Dates are stored as an int count of whole seconds after a base date, which defaults
 * to 1970-01-01. Missing values come back as an empty string, the given default (0 if none is
 * given) or the base date.
 */
using System;
using Microsoft.Win32;

namespace Calendar
{
    /// <summary>
    /// Static helpers for values under HKCU\Software\Syvorix\Calendar.
    /// </summary>
    class Settings
    {
        /// <summary>
        /// CreateSubKey makes the key if it is absent, then OpenSubKey reopens it for writing; the
        /// caller owns the returned key.
        /// </summary>
        public static RegistryKey RegKey()
        {
            Registry.CurrentUser.CreateSubKey("Software\\Syvorix\\Calendar", RegistryKeyPermissionCheck.Default);
            return Registry.CurrentUser.OpenSubKey("Software\\Syvorix\\Calendar", true);
        }

        public static string StrGetOpt(string StrOptName)
        {
            using (RegistryKey Pkey = RegKey())
            {
                object       Objval = (Pkey == null ? null : Pkey.GetValue(StrOptName));
                if (Objval == null) return "";
                return Objval.ToString();
            }
        }

        public static void StrSetOpt(string StrOptName, string StrToSet)
        {
            using (RegistryKey Pkey = RegKey())
            {
                Pkey.SetValue(StrOptName, StrToSet);
            }
        }

        public static int NGetOpt(string StrOptName)
        {
            return NGetOpt(RegKey(), StrOptName); 
        }

        public static int NGetOptDefault(string StrOptName, int NDefault)
        {
            return NGetOptDefault(RegKey(), StrOptName, NDefault);
        }

        public static void NSetOpt(string StrOptName, int NToSet)
        {
            NSetOpt(RegKey(), StrOptName, NToSet);
        }

        public static int NGetOpt(RegistryKey Regkey, string StrOptName)
        {
            return NGetOptDefault(Regkey, StrOptName, 0);
        }

        public static int NGetOptDefault(RegistryKey Regkey, string StrOptName, int NDefault)
        {
            object Objval = (Regkey == null ? null : Regkey.GetValue(StrOptName));
            if (Objval == null) return NDefault;
            // Expects a DWORD value, which the registry returns boxed as an int.
            return (int)Objval;
        }

        public static void NSetOpt(RegistryKey Regkey, string StrOptName, int NToSet)
        {
            Regkey.SetValue(StrOptName, NToSet);        
        }

        public static DateTime DttmGetOpt(string StrOptName)
        {
            return DttmGetOpt(RegKey(), StrOptName); 
        }

        public static DateTime DttmGetOptBase(string StrOptName, DateTime DtBase)
        {
            return DttmGetOptBase(RegKey(), StrOptName, DtBase);
        }

        public static void DttmSetOpt(string StrOptName, DateTime DtToSet)
        {
            DttmSetOpt(RegKey(), StrOptName, DtToSet);
        }

        public static void DttmSetOptBase(string StrOptName, DateTime DtToSet, DateTime DtBase)
        {
            DttmSetOptBase(RegKey(), StrOptName, DtToSet, DtBase);
        }

        public static DateTime DttmGetOpt(RegistryKey Regkey, string StrOptName)
        {
            return DttmGetOptBase(Regkey, StrOptName, new DateTime(1970, 1, 1, 0, 0, 0));
        }

        public static DateTime DttmGetOptBase(RegistryKey Regkey, string StrOptName, DateTime DtBase)
        {
            int NVal = NGetOpt(Regkey, StrOptName);
            // Example: a base of 1970-01-01 and a stored 86400 give 1970-01-02 00:00; a missing
            // value gives the base itself.
            return DtBase.AddSeconds(NVal);
        }

        public static void DttmSetOpt(RegistryKey Regkey, string StrOptName, DateTime DtToSet)
        {
            DttmSetOptBase(Regkey, StrOptName, DtToSet, new DateTime(1970, 1, 1, 0, 0, 0));
        }

        public static void DttmSetOptBase(RegistryKey Regkey, string StrOptName, DateTime DtToSet, DateTime DtBase)
        {
            // The subtraction ignores DateTime.Kind, so no time zone conversion is made, and the
            // int cast drops fractional seconds.
            TimeSpan Diff = DtToSet - DtBase;
            NSetOpt(Regkey, StrOptName, (int)Diff.TotalSeconds);
        }
    }
}
