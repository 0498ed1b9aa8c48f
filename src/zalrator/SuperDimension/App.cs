/*
 * Loader external application. Its constructor resets the log file and creates one instance of
 * every other non-obsolete IExternalApplication type in this assembly. Its startup and shutdown
 * then forward to each of them in list order. Forwarding happens only when the active add-in name
 * passes IsValidLoader, and a failure in one application is shown to the user without stopping the
 * rest. Logger writes timestamped lines to a file beside the assembly, but only when that file
 * already exists.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;

namespace zalrator.SuperDimension
{
    /// <summary>
    /// App
    /// </summary>
    [AppLoader]
    public class App : IExternalApplication
    {
        /// <summary>
        /// Static, so the instances created in the constructor are the same ones that later receive
        /// startup and shutdown.
        /// </summary>
        static IList<IExternalApplication> externalApplications;

        /// <summary>
        /// Constructor (run first)
        /// </summary>
        public App()
        {
            // Runs before anything is logged, so each session starts with a fresh log when a log
            // file is present.
            Logger.Initialize();
            Logger.WriteLine("OnStartup", $"{this.GetType()}");
            LoadExternalApplications();
        }

        private void LoadExternalApplications()
        {
            var type = typeof(IExternalApplication);
            // Excluding GetType() keeps the loader from creating itself; each matched type needs a
            // public parameterless constructor, or CreateInstance throws out of this constructor
            // and no application is loaded.
            externalApplications = Assembly.GetExecutingAssembly().GetTypes()
                .Where(p => type.IsAssignableFrom(p))
                .Where(p => p != this.GetType())
                .Where(IgnoreObsoleteAttribute)
                .Select(p => Activator.CreateInstance(p) as IExternalApplication)
                .ToList();
        }

        /// <summary>
        /// App OnStartup
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            // When the name check fails nothing is forwarded, yet success is still reported.
            if (IsValidLoader(application))
            {
                foreach (var app in externalApplications)
                {
                    try
                    {
                        Logger.WriteLine("OnStartup", $"{app} \t{app.GetHashCode()}");
                        application.ControlledApplication.WriteJournalComment($"API_SUCCESS {{ OnStartup {app} }}", false);
                        // The returned Result is ignored; only an exception counts as a failure
                        // here.
                        app.OnStartup(application);
                    }
                    catch (Exception ex)
                    {
                        // Catching per application lets the remaining ones still start.
                        Show(ex.ToString());
                    }
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// App OnShutdown
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            if (IsValidLoader(application))
            {
                foreach (var app in externalApplications)
                {
                    try
                    {
                        Logger.WriteLine("OnShutdown", $"{app} \t{app.GetHashCode()}");
                        application.ControlledApplication.WriteJournalComment($"API_SUCCESS {{ OnShutdown {app} }}", false);
                        app.OnShutdown(application);
                    }
                    catch (Exception ex)
                    {
                        Show(ex.ToString());
                    }
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Compares the attribute's exact type, so types marked [Obsolete] are never created.
        /// </summary>
        private bool IgnoreObsoleteAttribute(Type type)
        {
            return !type.GetCustomAttributes().Any(e => e.GetType().Equals(typeof(ObsoleteAttribute)));
        }

        private bool IsValidLoader(UIControlledApplication application)
        {
            // The prefixes are checked before the suffix, so "zalrator.AppLoader" passes though it
            // ends in "Loader", a name such as "Sample.Loader" returns false, and any other name
            // returns true.
            var addInName = application.ActiveAddInId.GetAddInName();
            Logger.WriteLine("ActiveAddInId", "" + addInName);

            // Allow console
            if (addInName.StartsWith("zalrator.Console"))
                return true;

            // Allow Loader
            if (addInName.StartsWith("zalrator.AppLoader"))
                return true;

            // Ignore .loader
            if (addInName.EndsWith("Loader"))
                return false;

            return true;
        }

        private void Show(string text)
        {
            try
            {
                // Uses Revit's main window as the owner so the box appears over it; if the lookup
                // or display throws, the text goes to the log instead.
                var window = HwndSource.FromHwnd(ComponentManager.ApplicationWindow).RootVisual as Window;
                MessageBox.Show(window, text);
            }
            catch
            {
                Logger.WriteLine(text);
            }
        }

        /// <summary>
        /// Logger
        /// </summary>
        public static class Logger
        {
            const string FileExt = ".log";
            /// <summary>
            /// The namespace gives the file name, so the log is zalrator.SuperDimension.log in the
            /// assembly's folder.
            /// </summary>
            static string FileName => typeof(Logger).Namespace;

            /// <summary>
            /// Location add-ins folder
            /// </summary>
            public static string Location => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            /// <summary>
            /// FilePath
            /// </summary>
            public static string FilePath => Path.Combine(Location, FileName + FileExt);

            /// <summary>
            /// WriteLine
            /// </summary>
            public static void WriteLine(Exception ex) => WriteLine("Exception", $"{ex}");
            /// <summary>
            /// WriteLine
            /// </summary>
            public static void WriteLine(string type, string text) => WriteLine(type + " " + text);
            /// <summary>
            /// WriteLine
            /// </summary>
            public static void WriteLine(string text)
            {
                // Logging is opt-in: with no log file present, every write is dropped.
                if (File.Exists(FilePath))
                    AppendText(FilePath, text);
            }

            /// <summary>
            /// Initialize
            /// </summary>
            public static void Initialize(bool createFile = false)
            {
                try
                {
                    // An existing log is replaced by one holding only an Initialize line; with
                    // createFile true a missing log is created. Errors are swallowed, so
                    // Initialize never throws.
                    if (File.Exists(FilePath) || createFile)
                    {
                        File.Delete(FilePath);
                        AppendText(FilePath, "Initialize");
                    }
                }
                catch { }
            }

            private static void AppendText(string path, string message)
            {
                // File.AppendText creates the file if missing, and the using block closes it after
                // every line.
                using (StreamWriter writer = File.AppendText(path))
                {
                    // Each line gets the local time as a prefix, formatted by the current culture.
                    message = $"{DateTime.Now}: {message}";
                    writer.WriteLine(message);
                }
            }
        }
    }
}
