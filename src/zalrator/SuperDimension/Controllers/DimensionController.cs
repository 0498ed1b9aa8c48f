/*
 * Runs DimensionCreator on the current selection of the active document and view. Execute reads
 * these from the UIApplication at call time, so it acts on whatever document is active at that
 * moment. It passes the dimension type and the up, right and others flags through unchanged,
 * including a null type.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.SuperDimension.Services;

namespace zalrator.SuperDimension.Controllers
{
    internal class DimensionController
    {
        private readonly UIApplication uiapp;

        public DimensionController(UIApplication uiapp)
        {
            this.uiapp = uiapp;
        }

        public void Execute(DimensionType dimensionType = null, bool up = true, bool right = false, bool others = false)
        {
            var uiDocument = uiapp.ActiveUIDocument;
            var document = uiDocument.Document;
            var view = uiDocument.ActiveView;

            var selection = uiDocument.Selection;

            new DimensionCreator().Create(document, view, selection.GetElementIds(), dimensionType, up, right, others);
        }

    }
}
