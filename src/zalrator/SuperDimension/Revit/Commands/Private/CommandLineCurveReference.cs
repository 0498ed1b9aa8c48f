/*
 * Dimensions the selected family instances against the selected MEP curves in the active view.
 * Lines from the MEP curves and faces from the family instances are grouped by
 * GeometryService.GroupGeometryBase. Each group becomes one dimension, placed at the centre of the
 * outline around the group's origins. All dimensions share one transaction, which commits even
 * when some groups fail.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandLineCurveReference : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View view = uidoc.ActiveView;
            var elements = uidoc.Selection.GetElementIds().Select(id => document.GetElement(id));
            var familyInstances = elements.OfType<FamilyInstance>();
            var walls = elements.OfType<Wall>();
            var mepCurves = elements.OfType<MEPCurve>();

            DimensionService dimensionService = new DimensionService();
            ReferenceService referenceService = new ReferenceService();
            GeometryService geometryService = new GeometryService();

            // With nothing selected the command returns before a transaction is opened.
            if (!elements.Any())
            {
                return Result.Succeeded;
            }

            XYZ dimensionPoint = XYZ.Zero;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");

                IEnumerable<GeometryService.GeometryFace> familyInstanceFaces = familyInstances.SelectMany(g => geometryService.GetGeometryFaces(g, view, asFamilyInstance: true));
                IEnumerable<GeometryService.GeometryLine> mepCurveLines = mepCurves.SelectMany(g => geometryService.GetGeometryLines(g, view, asFamilyInstance: false));

                // The MEP curve lines are passed ahead of the family instance faces, and both
                // sequences are enumerated lazily from here.
                var groups = geometryService.GroupGeometryBase(mepCurveLines, familyInstanceFaces);
                foreach (var group in groups)
                {

                    Console.WriteLine($"{group.Key} {group.Value.Count}");
                    var direction = group.Key;
                    var references = group.Value.Select(e => e.Reference);
                    var points = group.Value.Select(e => e.Origin).ToList();
                    // Each group needs at least one item: First throws on an empty one, and
                    // because this is outside the try the command ends, with the transaction
                    // rolled back on dispose.
                    Outline outline = new Outline(points.First(), points.First());
                    foreach (var p in points)
                    {
                        outline.AddPoint(p);
                    }


                    // This is the midpoint of the outline corners, so origins (0,0,0) and (4,2,1)
                    // give (2,1,0.5); it is passed along with the group key.
                    dimensionPoint = (outline.MinimumPoint + outline.MaximumPoint) / 2;

                    try
                    {
                        // Exceptions are caught per group, so later groups are still dimensioned.
                        dimensionService.CreateNewDimensionReferencesOld(document, view, dimensionPoint, direction, references.ToArray());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }


    }
}
