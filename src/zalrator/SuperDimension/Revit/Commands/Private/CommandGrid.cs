/*
 * Dimensions the selected grids in the active view with one dimension through the first geometry
 * line of each grid. Both the line references and the references from referenceService.GetLinear
 * are passed to referenceService.Show before a transaction creates the dimension. If creating it
 * fails, the message is written to the console and the transaction still commits.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;
using System;
using System.Linq;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandGrid : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View view = uidoc.ActiveView;
            var elements = uidoc.Selection.GetElementIds().Select(id => document.GetElement(id));

            var grids = elements.OfType<Grid>();

            DimensionService dimensionService = new DimensionService();
            GeometryService geometryService = new GeometryService();
            ReferenceService referenceService = new ReferenceService();

            // ComputeReferences must be true, or the Line objects carry no Reference for the
            // dimension to use; non-visible objects are included as well.
            Options options = new Options
            {
                View = view,
                ComputeReferences = true,
                IncludeNonVisibleObjects = true
            };

            // A grid with no Line in its geometry contributes null. The query is deferred, so
            // get_Geometry runs again at each enumeration, in the loop below and again at ToArray.
            var lines = grids.Select(g => g.get_Geometry(options)).Select(g => g.OfType<Line>().FirstOrDefault()?.Reference);
            var references = grids.Select(e => referenceService.GetLinear(e, 0));

            foreach (var reference in lines)
            {
                referenceService.Show(reference, document);
            }
            foreach (var reference in references)
            {
                referenceService.Show(reference, document);
            }

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("CreateNewDimensionElement");

                try
                {
                    dimensionService.CreateNewDimensionReferences(document, view, lines.ToArray());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}
