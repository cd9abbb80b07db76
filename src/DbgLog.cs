/*
 * Writes a process-wide, append-only text log. Init creates the single instance once, pointing at
 * pcal.log in the given directory, and writes a header with a separator, the process ID, the
 * version and the OS version; later Init calls do nothing. Log appends one timestamped line per
 * call, opening and closing the file each time. It silently drops the line if Init has not run or
 * the write throws. LogException formats an exception, with any COM error code in hex, into one
 * Log call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Calendar
{
    public class DbgLog
    {
        public enum LogLevel : int
        {
            LoglevNormal    = 1,
            LoglevInfo      = 2,
            LoglevDbg       = 3                                    
        };

        public const LogLevel LoglevDef = LogLevel.LoglevDbg;

        protected string        MStrLogFilePath;
        protected static DbgLog SDbglog;

        private DbgLog(string StrLogFileDir)
            : this(StrLogFileDir, "pcal.log")
        {}

        private DbgLog(string StrLogFileDir, 
                       string StrLogFileName)
        {
            // Adds a backslash only when the directory is non-empty and lacks one, so "C:\Logs"
            // and "C:\Logs\" both give "C:\Logs\pcal.log"; an empty directory leaves a bare file
            // name.
            MStrLogFilePath = StrLogFileDir;
            if (MStrLogFilePath.Length > 0 && !MStrLogFilePath.EndsWith("\\")) MStrLogFilePath += "\\";
            MStrLogFilePath += StrLogFileName;
            SDbglog = this;
        }

        public static void Init(string StrLogFileDir, string StrVer)
        {
            if (SDbglog != null) return;

            SDbglog = new DbgLog(StrLogFileDir);
            Log(LogLevel.LoglevDbg, "\r\n\r\n------------------------"); 
            Log(LogLevel.LoglevDbg, "---- Process ID: " + 
                Process.GetCurrentProcess().Id + ", Ver: " + StrVer  );
            Log(LogLevel.LoglevDbg, System.Environment.OSVersion.ToString());
        }

        public string LogFilePath() 
        {
            return MStrLogFilePath;
        }  

        public static DbgLog GetDbglog()
        {
            if (SDbglog != null) return SDbglog;
            return null;
        }

        public static LogLevel LogLevelCur()
        {
            return LogLevel.LoglevDbg;
        }

        public static void Log(LogLevel Loglev, string StrLog)
        {
            try 
            {
                DbgLog Slog = GetDbglog();
                // A message is written when the current level is at least the message's level;
                // with LogLevelCur fixed at 3, every defined level passes.
                if (Slog != null && LogLevelCur() >= Loglev)
                {
                    using (System.IO.StreamWriter SwLog = new System.IO.StreamWriter(Slog.LogFilePath(), true))
                    {
                        SwLog.WriteLine(DateTime.Now.ToString("G") + " " + StrLog);
                    }
                }
            }
            catch (Exception)
            {}
        }

        public static void LogException(Exception E, string StrExtra)
        {
            string StrCode = "";
            if (E as COMException != null)
            {
                // A negative code prints as its two's-complement hex, so -1 gives "0xffffffff".
                StrCode = "0x" + (E as COMException).ErrorCode.ToString("x") ;
            }
            Log(LogLevel.LoglevDbg,
                StrExtra + (StrExtra.Length > 0 ? "\r\n" : "") +
                "Code: " + StrCode +
                ", Message: " + (E != null ? E.Message:"<none>") +
                ", Stack: " + (E != null ? E.StackTrace : "<none>"));
        }
    }
}
