using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Text.RegularExpressions;

namespace Utils
{
    /// <summary>
    /// Appends timestamped lines to a log file in isolated storage while the log switch is on. The
    /// switch is the setting under isWriteLog; a stored null, or a missing key with the default
    /// null, counts as on.
    /// </summary>
    public static class Logger
    {
        public const string isWriteLog = "isWriteLog";
        private const string LogFile = "Log/log.txt";
        private static readonly object sync = new object();

        public static bool? getDefaultIsWriteLog()
        {
            return null;
        }

        private static bool IsEnabled
        {
            get
            {
                bool? isWrite = PersistData.GetValueOrDefault<bool?>(isWriteLog, getDefaultIsWriteLog());
                return isWrite == null || isWrite.Value;
            }
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Info(Func<string> message)
        {
            if (IsEnabled)
            {
                Write("INFO", message());
            }
        }

        public static void Warn(string message)
        {
            Write("WARN", message);
        }

        public static void Fatal(string message)
        {
            Write("FATAL", message);
        }

        public static void LogException(Exception ex)
        {
            Write("FATAL", ex.ToString());
        }

        /// <summary>
        /// The last maxChars characters of the log, or "" when nothing was written.
        /// </summary>
        public static string ReadLog(int maxChars)
        {
            lock (sync)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(LogFile))
                    {
                        return string.Empty;
                    }
                    using (StreamReader reader = new StreamReader(store.OpenFile(LogFile, FileMode.Open, FileAccess.Read)))
                    {
                        string text = reader.ReadToEnd();
                        return text.Length > maxChars ? text.Substring(text.Length - maxChars) : text;
                    }
                }
            }
        }

        /// <summary>
        /// The last error entries (FATAL, as Fatal and LogException write them, each with its following
        /// lines) that fit in maxChars together, or "" when there are none.
        /// </summary>
        public static string ReadErrorLog(int maxChars)
        {
            string errors = string.Empty;
            string[] entries = Regex.Split(ReadLog(int.MaxValue), @"(?m)^(?=\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[)");
            for (int i = entries.Length - 1; i >= 0; i--)
            {
                if (Regex.IsMatch(entries[i], @"^\S+ \S+ \[FATAL\] "))
                {
                    if (errors.Length + entries[i].Length > maxChars)
                    {
                        break;
                    }
                    errors = entries[i] + errors;
                }
            }
            return errors;
        }

        private static void Write(string level, string message)
        {
            if (!IsEnabled)
            {
                return;
            }
            lock (sync)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.DirectoryExists("Log"))
                    {
                        store.CreateDirectory("Log");
                    }
                    using (StreamWriter writer = new StreamWriter(store.OpenFile(LogFile, FileMode.Append, FileAccess.Write), new UTF8Encoding(false)))
                    {
                        writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message);
                    }
                }
            }
        }
    }
}
