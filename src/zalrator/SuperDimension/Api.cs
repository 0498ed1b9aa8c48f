/*
 * Static licence gate for the add-in. Validity and full-access checks go to one shared controller,
 * except in a development case where both report true. The check properties recompute on every
 * read, with nothing cached. CheckIsNotFull reports the same value as CheckIsNotValid, not the
 * negation of IsFull. The name and version shown in the title and About box are read from this
 * assembly.
 */
using zalrator.Revit.Api;
using zalrator.Revit.Api.Revit;
using zalrator.Revit.Api.Services;
using System;

namespace zalrator.SuperDimension
{
    /// <summary>Api</summary>
    public static class Api
    {
        private static bool IsInDevelop()
        {
            // Any exception from either check counts as not in development, so the normal licence
            // check runs.
            try
            {
                // Both conditions must hold: a preview release without login, and an assembly
                // whose semantic version differs from its plain version.
                if (IsPreviewReleaseNotLoggedIn && IsAppPreReleaseVersion) return true;
            }
            catch { }
            return false;
        }
        private static bool IsPreviewReleaseNotLoggedIn => RevitApplicationPreview.IsPreviewReleaseNotLoggedIn();
        private static bool IsAppPreReleaseVersion => typeof(Api).Assembly.GetSemanticVersion() != typeof(Api).Assembly.GetVersion();

        /// <summary>CheckIsNotFull</summary>
        public static bool CheckIsNotFull => CheckIsNotValid;

        /// <summary>CheckIsNotValid</summary>
        public static bool CheckIsNotValid => !CheckIsValid;

        /// <summary>CheckIsValid</summary>
        public static bool CheckIsValid => ApiCheck();

        private static bool ApiCheck()
        {
            // Development mode skips the controller entirely, so no licence call is made.
            if (IsInDevelop()) return true;
            return Controller.Check();
        }

        /// <summary>IsNotFull</summary>
        public static bool IsNotFull => !IsFull;

        /// <summary>IsFull</summary>
        public static bool IsFull => ApiFull();

        private static bool ApiFull()
        {
            // Same development shortcut as ApiCheck, but it asks the controller about full access
            // instead of validity.
            if (IsInDevelop()) return true;
            return Controller.IsFull();
        }

        /// <summary>App Name</summary>
        public static string App => typeof(Api).Assembly.GetApp();

        /// <summary>Version</summary>
        public static string Version => typeof(Api).Assembly.GetSemanticVersion();

        /// <summary>AppVersion</summary>
        public static string AppVersion => App + " " + Version;

        /// <summary>Controller</summary>
        public static IApiController Controller { get; }= new ApiController();

        /// <summary>Show About</summary>
        public static void ShowAbout() => Controller.Show($"{App}{Environment.NewLine}{Version}");

        /// <summary>FileService</summary>
        public static IFileService FileService => Controller.GetFileService();
    }
}
