/*
 * Dimensions the faces of the selected family instances and walls in the active view. Faces from
 * both are grouped by GeometryService.GroupGeometryBase, and each group's references become one
 * dimension. The dimension is placed at a point taken from the outline around the group's origins,
 * plus the group key. All dimensions share one transaction, which commits even when some groups
 * fail; each failure is written to the console.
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
    public class CommandFaceReferences : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View view = uidoc.ActiveView;
            // The query is deferred, so every later enumeration of elements or its OfType filters
            // looks the elements up again.
            var elements = uidoc.Selection.GetElementIds().Select(id => document.GetElement(id));
            var familyInstances = elements.OfType<FamilyInstance>();
            var walls = elements.OfType<Wall>();
            var mepCurves = elements.OfType<MEPCurve>();

            DimensionService dimensionService = new DimensionService();
            ReferenceService referenceService = new ReferenceService();
            GeometryService geometryService = new GeometryService();

            // With nothing selected the command ends before a transaction is started.
            if (!elements.Any())
            {
                return Result.Succeeded;
            }

            XYZ dimensionPoint = XYZ.Zero;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");

                // Family instances are read with asFamilyInstance true and walls with false; both
                // sequences are lazy, so GetGeometryFaces runs only when they are enumerated.
                IEnumerable<GeometryService.GeometryFace> familyInstanceFaces = familyInstances.SelectMany(g => geometryService.GetGeometryFaces(g, view, asFamilyInstance: true));
                IEnumerable<GeometryService.GeometryFace> wallFaces = walls.SelectMany(g => geometryService.GetGeometryFaces(g, view, asFamilyInstance: false));

                var groups = geometryService.GroupGeometryBase(familyInstanceFaces, wallFaces);
                foreach (var group in groups)
                {

                    var points = group.Value.Select(e => e.Origin).ToList();
                    // The outline starts as a zero-size box at the first origin and grows to hold
                    // every origin; an empty group would make First throw outside the try, ending
                    // the command with the uncommitted transaction rolled back on dispose.
                    Outline outline = new Outline(points.First(), points.First());
                    foreach (var p in points)
                    {
                        outline.AddPoint(p);
                    }

                    Console.WriteLine($"{group.Key} {group.Value.Count}");

                    dimensionPoint = (outline.MinimumPoint + outline.MaximumPoint) / 2;
                    dimensionPoint = outline.MaximumPoint + outline.MaximumPoint.Normalize() * 2;
                    // The value kept is the corner with minimum X and maximum Y and Z, so origins
                    // (0,0,0) and (4,2,1) give (0,2,1), and the key is added next.
                    dimensionPoint = new XYZ(outline.MinimumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z);

                    var direction = group.Key;
                    dimensionPoint = dimensionPoint + direction;

                    var references = group.Value.Select(e => e.Reference);
                    try
                    {
                        // Failures are caught per group, so the remaining groups are still
                        // dimensioned and committed.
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

        /// <summary>
        /// Returns the picked point, or XYZ.Zero when PickPoint throws, as it does when the pick is
        /// cancelled.
        /// </summary>
        public XYZ GetPoint(Autodesk.Revit.UI.Selection.Selection selection)
        {
            try
            {
                return selection.PickPoint();
            }
            catch (Exception)
            {
                return XYZ.Zero;
            }
        }
    }
}
