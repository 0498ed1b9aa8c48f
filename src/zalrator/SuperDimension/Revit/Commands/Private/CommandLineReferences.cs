/*
 * Dimensions the selected grids, family instances and walls together in the active view. Grid
 * lines, family instance lines and wall faces go through one call to
 * GeometryService.GroupGeometryBase. Each group becomes one dimension, placed at a point taken
 * from the outline of its origins plus the group key, and all dimensions share one transaction
 * that commits even if some groups fail. GroupLinesByDirection sorts lines into sets of parallel
 * lines, and GetPoint asks the user for a point; Execute calls neither.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = Autodesk.Revit.DB.Line;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandLineReferences : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View view = uidoc.ActiveView;
            var elements = uidoc.Selection.GetElementIds().Select(id => document.GetElement(id));
            var familyInstances = elements.OfType<FamilyInstance>();
            var grids = elements.OfType<Grid>();
            var walls = elements.OfType<Wall>();

            DimensionService dimensionService = new DimensionService();
            ReferenceService referenceService = new ReferenceService();
            GeometryService geometryService = new GeometryService();

            if (!elements.Any())
            {
                return Result.Succeeded;
            }

            XYZ dimensionPoint = XYZ.Zero;

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("TransactionName");

                IEnumerable<GeometryService.GeometryLine> gridLines = grids.SelectMany(g => geometryService.GetGeometryLines(g, view, asFamilyInstance: false));
                IEnumerable<GeometryService.GeometryLine> familyLines = familyInstances.SelectMany(g => geometryService.GetGeometryLines(g, view, asFamilyInstance: true));
                IEnumerable<GeometryService.GeometryFace> wallFaces = walls.SelectMany(g => geometryService.GetGeometryFaces(g, view, asFamilyInstance: false));
                // Counting enumerates the deferred wall query, so GetGeometryFaces runs once here
                // and again at each later enumeration.
                Console.WriteLine(wallFaces.Count());


                var groups = geometryService.GroupGeometryBase(gridLines, familyLines, wallFaces);
                foreach (var group in groups)
                {

                    var points = group.Value.Select(e => e.Origin).ToList();
                    // An empty group would make First throw outside the try, ending the command
                    // with the transaction rolled back on dispose.
                    Outline outline = new Outline(points.First(), points.First());
                    foreach (var p in points)
                    {
                        outline.AddPoint(p);
                    }

                    Console.WriteLine($"{group.Key} {group.Value.Count}");

                    dimensionPoint = (outline.MinimumPoint + outline.MaximumPoint) / 2;
                    dimensionPoint = outline.MaximumPoint + outline.MaximumPoint.Normalize() * 2;
                    // The value kept is the corner with minimum X and maximum Y and Z, for example
                    // (0,2,1) for origins (0,0,0) and (4,2,1); the key is then added to it.
                    dimensionPoint = new XYZ(outline.MinimumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z);

                    var direction = group.Key;
                    dimensionPoint = dimensionPoint + direction;

                    var references = group.Value.Select(e => e.Reference);
                    try
                    {
                        dimensionService.CreateNewDimensionReferencesOld(document, view, dimensionPoint, direction, references.ToArray());
                    }
                    catch (Exception e)
                    {
                        // On failure every item of the group is printed before the message,
                        // showing which items the failed dimension was built from.
                        foreach (var g in group.Value)
                        {
                            Console.WriteLine(g);
                        }
                        Console.WriteLine(e.Message);
                    }
                }

                transaction.Commit();
            }

            foreach (FamilyInstance familyInstance in familyInstances)
            {
                foreach (Line line in geometryService.GetGeometry<Line>(familyInstance, view))
                {
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Groups lines greedily by direction. Each pass takes the first remaining line and moves
        /// into its group every other line whose direction has a zero-length cross product with it,
        /// so parallel and opposite lines share a group. For example, directions (1,0,0), (0,1,0)
        /// and (-1,0,0) give the groups [first, third] and [second]. The input list ends empty and
        /// must allow Remove.
        /// </summary>
        public IList<List<Line>> GroupLinesByDirection(IList<Line> lines)
        {
            List<List<Line>> listLines = new List<List<Line>>();

            while (lines.Any())
            {
                var group = new List<Line>();
                var firstLine = lines.First();

                group.Add(firstLine);
                lines.Remove(firstLine);
                listLines.Add(group);

                // The loop iterates a copy so that lines can be removed from the list inside it;
                // removing from the list being iterated would throw.
                foreach (var line in lines.ToArray())
                {
                    // Lines are compared only with the group's first line, and IsZeroLength allows
                    // Revit's geometric tolerance.
                    if (firstLine.Direction.CrossProduct(line.Direction).IsZeroLength())
                    {
                        group.Add(line);
                        lines.Remove(line);
                    }
                }
            }

            return listLines;
        }

        /// <summary>
        /// Returns the picked point, or XYZ.Zero on any exception from PickPoint, including a
        /// cancelled pick.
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
