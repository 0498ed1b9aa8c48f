/*
 * Dimensions each selected element whose location is a straight line, in the active view and
 * inside one transaction. Selected ids are turned into elements, filtered to line locations, and
 * passed one by one to DimensionService.CreateNewDimensionElement. A failure on one element is
 * written to the console and the loop moves on, so the other elements still get dimensions and the
 * transaction still commits.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandLocationCurve : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiDocument = commandData.Application.ActiveUIDocument;
            var document = uiDocument.Document;
            var activeView = uiDocument.ActiveView;

            // The query is lazy and only runs when the loop enumerates it. Point-located elements
            // and arcs or other non-line curves are dropped here, so an unsuitable selection
            // commits a transaction with no changes.
            var elements = uiDocument.Selection.GetElementIds()
                .Select(id => document.GetElement(id))
                .Where(e => e.Location is LocationCurve)
                .Where(e => (e.Location as LocationCurve).Curve is Line);

            var dimensionService = new DimensionService();
            GeometryService geometryService = new GeometryService();

            using (var transaction = new Transaction(document))
            {
                transaction.Start("CreateNewDimensionElement");
                foreach (var element in elements)
                {
                    try 
                    {
                        dimensionService.CreateNewDimensionElement(document, activeView, element);
                    } 
                    catch (Exception ex) 
                    { 
                        System.Console.WriteLine(ex.Message); 
                    }
                }
                transaction.Commit();
            }

            return Result.Succeeded;
        }
    }
}
