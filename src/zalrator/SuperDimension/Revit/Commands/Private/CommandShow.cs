/*
 * Collects geometry references from the selected elements, groups them under a direction vector,
 * and places one dimension per group in the active view. Within each group,
 * ValidateReferenceOnView probes every reference with a throwaway model line and dimension, and
 * drops the reference when the measured value is negative. The references that remain are
 * dimensioned at a point taken from the union of their elements' bounding boxes. Everything runs
 * in one transaction, and the probe elements are deleted inside it before the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;
using static zalrator.SuperDimension.Services.GeometryService;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandShow : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiDocument = commandData.Application.ActiveUIDocument;
            var document = uiDocument.Document;
            var view = uiDocument.ActiveView;

            var elements = uiDocument.Selection.GetElementIds()
                .Select(id => document.GetElement(id));

            GeometryService geometryService = new GeometryService();
            var geometryReferences = elements
                .SelectMany(e => geometryService.GetGeometryReferences(e, view))
                ;

            var groupGeometryReference = geometryService.GroupGeometryReferences(geometryReferences);

            using (var transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");

                DimensionService dimensionService = new DimensionService();
                CurveService curveService = new CurveService();
                foreach (var geometryKeyValue in groupGeometryReference)
                {
                    var geometryKey = geometryKeyValue.Key;
                    var geometryReferencesByDirection = geometryKeyValue.Value;

                    // A zero-length key gives no direction to measure along, so the group is
                    // skipped.
                    if (geometryKey.IsZeroLength())
                        continue;

                    var geometryCentroid = geometryService.ComputeCentroid(geometryReferencesByDirection.Select(e => e.Origin));

                    // ToArray takes a snapshot, so items can be removed from the list while this
                    // loop runs.
                    foreach (var geometry in geometryReferencesByDirection.ToArray())
                    {
                        if (ValidateReferenceOnView(document, view, dimensionService, curveService, geometry))
                            geometryReferencesByDirection.Remove(geometry);
                    }

                    // The query is lazy over the list, so the Count calls below see the list after
                    // the removals.
                    var references = geometryReferencesByDirection.Select(e => e.Reference);

                    if (references.Count() == 0)
                        continue;

                    Console.WriteLine($"{geometryReferencesByDirection.Count} {geometryKey} {references.Count()}");

                    Outline outlineGeometry = null;
                    // Builds the union of the bounding boxes of every remaining element. The first
                    // box seeds the Outline and AddPoint grows it.
                    foreach (var geometry in geometryReferencesByDirection)
                    {
                        var box = geometry.Element.get_BoundingBox(view);
                        if (outlineGeometry == null)
                            outlineGeometry = new Outline(box.Min, box.Max);
                        outlineGeometry.AddPoint(box.Min);
                        outlineGeometry.AddPoint(box.Max);
                    }

                    XYZ centerOutline = (outlineGeometry.MaximumPoint + outlineGeometry.MinimumPoint) / 2;

                    var geometryReferenceDirection = geometryReferencesByDirection.First().ReferenceDirection;

                    // predict is the cosine between the key and the direction from the outline's
                    // minimum corner to its centre. For an outline from (0,0,0) to (10,10,0), the
                    // unit half-diagonal is (0.707,0.707,0), so a BasisX key gives about 0.707.
                    double predict = centerOutline.Subtract(outlineGeometry.MinimumPoint).Normalize().DotProduct(geometryKey);

                    // The dimension line is placed from the outline's maximum corner.
                    var geometryReferenceCentroid = outlineGeometry.MaximumPoint;

                    // The X component is mirrored before the offset: a reference direction (1,0,0)
                    // becomes (-1,0,0). With predict 0.5, the corner then moves by (-1,0,0).
                    geometryReferenceDirection = new XYZ(-geometryReferenceDirection.X, geometryReferenceDirection.Y, geometryReferenceDirection.Z);

                    geometryReferenceCentroid += 2 * geometryReferenceDirection * predict;

                    try
                    {
                        // A failure in one group is logged, and the remaining groups are still
                        // dimensioned.
                        dimensionService.CreateNewDimensionReferences(document, view, geometryReferenceCentroid, geometryKey, references.ToArray());
                    } 
                    catch (Exception ex) 
                    {
                        Console.WriteLine(ex);
                    }

                }

                transaction.CommitIgnoreFailure();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Measures from a model line built at the reference origin along its reference direction
        /// to the reference itself, with the dimension placed at XYZ.Zero. A negative value marks
        /// the reference as invalid. Both temporary elements are deleted before returning, so this
        /// must run inside an open transaction and leaves nothing behind.
        /// </summary>
        static bool ValidateReferenceOnView(Document document, View view, DimensionService dimensionService, CurveService curveService, GeometryReference geometry)
        {
            bool invalid = false;
            var curveLine = curveService.NewModelLine(document, geometry.Origin, geometry.ReferenceDirection, 1);
            var dimension = dimensionService.CreateNewDimensionReferences(document, view, XYZ.Zero, geometry.ReferenceDirection, new Reference[] { new Reference(curveLine), geometry.Reference });
            if(dimension.Value < 0)
            {
                invalid = true;
            }
            document.Delete(dimension.Id);
            document.Delete(curveLine.Id);
            return invalid;
        }
    }
}
