/*
 * Prepares the shared licence controller on startup and finishes it on shutdown; both hooks report
 * success whatever the calls do.
 */
using Autodesk.Revit.UI;

namespace zalrator.SuperDimension
{
    /// <summary>
    /// Api
    /// </summary>
    public class AppApi : IExternalApplication
    {
        /// <summary>
        /// OnStartup
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            zalrator.Revit.Aps.Instance.Initialize();

            // Api.Controller is created once, so the address set here holds for every later
            // licence check. The SUPERDIMENSION_API_URI setting replaces it, as in test runs.
            Api.Controller.UpdateUri(System.Environment.GetEnvironmentVariable("SUPERDIMENSION_API_URI") ?? "https://app.example/SuperDimension");

            return Result.Succeeded;
        }

        /// <summary>
        /// OnShutdown
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            Api.Controller.Finish();

            return Result.Succeeded;
        }
    }
}
