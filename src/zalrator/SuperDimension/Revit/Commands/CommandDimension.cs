/*
 * Opens the dimension window, or brings the open one forward.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.ViewModels;

namespace zalrator.SuperDimension.Revit.Commands
{
    /// <summary>
    /// Makes no change to the model itself: it only asks the shared view model to show its window,
    /// and it always reports success.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CommandDimension : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            MainViewModel.ViewModel.Show();
            return Result.Succeeded;
        }
    }
}
