/*
 * Creates one dimension in the active view from the selection, in one of two ways. If any selected
 * element is a dimension, the references of all selected dimensions are pooled into a single new
 * dimension and the command returns. Otherwise each selected element is queried through
 * ReferenceService.GetSurface for indices 0, 1 and 2. The non-null results are printed in stable
 * form and all go into one new dimension. In both paths an error is written to the console and the
 * transaction still commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSurfaceReference : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiDocument = commandData.Application.ActiveUIDocument;
            var document = uiDocument.Document;
            var view = uiDocument.ActiveView;

            var elements = uiDocument.Selection.GetElementIds()
                .Select(id => document.GetElement(id));

            var dimensionService = new DimensionService();
            var referenceService = new ReferenceService();

            var dimensions = elements.OfType<Dimension>();
            if(dimensions.Any())
            {
                // OfType turns each ReferenceArray into a typed sequence. References from several
                // dimensions are merged as they are, with no removal of duplicates.
                var references = dimensions.SelectMany(e => e.References.OfType<Reference>());
                using(var transaction = new Transaction(document))
                {
                    transaction.Start("CommandSurfaceReference");
                    try
                    {
                        Console.WriteLine($"References: {references.Count()}");
                        // This overload takes no placement point or direction, so choosing those
                        // is left to DimensionService.
                        dimensionService.CreateNewDimensionReferences(document, view, references.ToArray());
                    } catch (Exception ex) { Console.WriteLine("Error: " + ex.Message); }
                    transaction.Commit();
                }


                return Result.Succeeded;
            }


            // surfaceReferences is lazy, so GetSurface runs again on every enumeration. The print
            // loop, Count and ToArray below run it three times in all.
            var surfaceReferences = elements.SelectMany(e =>
            {
                var references = new List<Reference>();
                // A null result means the element gives no surface for that index, and it is
                // skipped.
                for (int i = 0; i < 3; i++)
                {
                    var reference = referenceService.GetSurface(e, i);
                    if (reference != null)
                    {
                        references.Add(reference);
                    }
                }
                return references;
            });

            foreach (var reference in surfaceReferences)
            {
                // The stable representation is a string form of the reference that can be logged
                // and later parsed back.
                Console.WriteLine(reference.ConvertToStableRepresentation(document));
            }

            using (var transaction = new Transaction(document))
            {
                transaction.Start("CommandSurfaceReference");
                try
                {
                    Console.WriteLine($"References: {surfaceReferences.Count()}");
                    dimensionService.CreateNewDimensionReferences(document, view, surfaceReferences.ToArray());
                } 
                catch(Exception ex) { Console.WriteLine("Error: " + ex.Message); }
                transaction.Commit();
            }


            return Result.Succeeded;
        }
    }
}
