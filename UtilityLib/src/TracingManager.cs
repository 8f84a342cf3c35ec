/*
 * Routes level-filtered messages into System.Diagnostics.Trace and manages the named listeners
 * that receive them. Callers register listeners with one of the Add overloads, set Settings, and
 * then use the Write and WriteLine overloads, which all pass through Output. Output drops
 * everything while Settings is null or its Level is Off; otherwise it prefixes a timestamp and
 * level tag before the message. Remove flushes, closes and unregisters a listener by the same name
 * that was given to Add.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UtilityLib
{
    public class TracingManager
    {
        public static TracingSettings Settings { get; set; }

        /// <summary>
        /// The default log folder is a Tracing subfolder beside the entry assembly; Folder adds a
        /// trailing backslash when needed.
        /// </summary>
        private static string _folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\Tracing";

        public static string Folder { get { return _folder + (_folder[_folder.Length - 1] == '\\' ? "" : "\\"); } set { _folder = value; } }

        public static bool Add(string file)
        {
            // The name is also the listener's lookup key, so a second Add with an existing name
            // returns false and leaves the first listener in place.
            if (Trace.Listeners[file] != null)
            {
                return false;
            }

            try
            {
                if (!System.IO.Directory.Exists(Folder))
                {
                    System.IO.Directory.CreateDirectory(Folder);
                }

                TextWriterTraceListener w =
                    new TextWriterTraceListener(File.Create(Folder + file), file);
                w.TraceOutputOptions = TraceOptions.Timestamp | TraceOptions.ThreadId;
                Trace.Listeners.Add(w);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static bool Add(string name, Stream stream)
        {
            if (Trace.Listeners[name] != null)
            {
                return false;
            }

            try
            {
                TextWriterTraceListener w = new TextWriterTraceListener(stream, name);
                w.TraceOutputOptions = TraceOptions.Timestamp | TraceOptions.ThreadId;
                Trace.Listeners.Add(w);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static bool Add(string name, TextWriter writer)
        {
            if (Trace.Listeners[name] != null)
            {
                return false;
            }

            try
            {
                TextWriterTraceListener w = new TextWriterTraceListener(writer, name);
                w.TraceOutputOptions = TraceOptions.Timestamp | TraceOptions.ThreadId;
                Trace.Listeners.Add(w);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static void Remove(string key)
        {
            if (Trace.Listeners[key] == null)
            {
                return;
            }

            // Closing a TextWriterTraceListener closes its writer, so a stream or writer handed to
            // Add can no longer be used after this.
            Trace.Listeners[key].Flush();
            Trace.Listeners[key].Close();
            Trace.Listeners.Remove(key);
        }

        public static void Write(TraceLevel level, object value)
        {
            Output(level, () => Trace.Write(value));
        }

        public static void Write(TraceLevel level, string message)
        {
            Output(level, () => Trace.Write(message));
        }

        public static void Write(TraceLevel level, object value, string category)
        {
            Output(level, () => Trace.Write(value, category));
        }

        public static void Write(TraceLevel level, string message, string category)
        {
            Output(level, () => Trace.Write(message, category));
        }

        public static void WriteLine(TraceLevel level, object value)
        {
            Output(level, () => Trace.WriteLine(value));
        }

        public static void WriteLine(TraceLevel level, string message)
        {
            Output(level, () => Trace.WriteLine(message));
        }

        public static void WriteLine(TraceLevel level, object value, string category)
        {
            Output(level, () => Trace.WriteLine(value, category));
        }

        public static void WriteLine(TraceLevel level, string message, string category)
        {
            Output(level, () => Trace.WriteLine(message, category));
        }

        public static void Flush()
        {
            System.Diagnostics.Trace.Flush();
        }

        private static void Output(TraceLevel level, Action action)
        {
            if (TracingManager.Settings == null || TracingManager.Settings.Level == TraceLevel.Off)
            {
                return;
            }

            // TraceLevel values rise from Off to Verbose, so a message passes when its level is at
            // or below the configured one. With Settings.Level at Warning, Error and Warning are
            // written while Info and Verbose are dropped; a message tagged Off passes whenever
            // tracing is on.
            if (level <= Settings.Level)
            {
                Trace.Write(string.Format("{0}|{1}] ", DateTime.Now.ToString("yyyy/MM/dd-HH:mm:ss.ffff"), level.ToString().ToUpper()));
                action();

                // Flushes only when Trace does not already flush on every write and the settings
                // ask for it.
                if (Trace.AutoFlush == false && TracingManager.Settings.AutoFlush)
                {
                    TracingManager.Flush();
                }
            }
        }
    }
}
