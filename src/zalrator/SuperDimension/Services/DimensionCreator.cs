/*
 * Creates one linear dimension per edge direction for the electrical elements among the given ids
 * in a view. The ids are resolved to elements and narrowed to the listed electrical categories.
 * Their straight-line geometry references are then gathered and grouped by direction through
 * GeometryService. Each direction group that passes the up/right/others flags is placed beside the
 * union of its elements' view bounding boxes and handed to DimensionService, all inside one
 * transaction, and the created dimensions are returned.
 */
using zalrator.Revit.Mvvm;
using System.Linq;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace zalrator.SuperDimension.Services
{
    public class DimensionCreator
    {
        /// <summary>
        /// A null id list is treated as empty, which leaves nothing to dimension and returns an
        /// empty list.
        /// </summary>
        public List<Dimension> Create(Document document, View view, IEnumerable<ElementId> elementIds = null, DimensionType dimensionType = null, bool up = true, bool right = false, bool others = false)
        {
            if (elementIds == null) elementIds = new List<ElementId>();
            var elements = elementIds.Select(id => document.GetElement(id)).ToList();

            GeometryService geometryService = new GeometryService();
            DimensionService dimensionService = new DimensionService();
            CurveService curveService = new CurveService();

            var filters = BuiltInCategoryUtils.GetElementIds(
                BuiltInCategory.OST_ElectricalFixtures,
                BuiltInCategory.OST_LightingFixtures,
                BuiltInCategory.OST_ElectricalEquipment,
                BuiltInCategory.OST_CommunicationDevices,
                BuiltInCategory.OST_DataDevices,
                BuiltInCategory.OST_FireAlarmDevices,
                BuiltInCategory.OST_LightingDevices,
                BuiltInCategory.OST_NurseCallDevices,
                BuiltInCategory.OST_SecurityDevices,
                BuiltInCategory.OST_TelephoneDevices);
            // When the category list comes back empty, no filtering happens and every resolved
            // element is kept.
            if (filters.Any())
            {
                elements = elements.Where(e => filters.Contains(e.Category.Id)).ToList();
            }

            var geometryReferences = elements.
                SelectMany(e => geometryService.GetGeometryReferences(e, view, a => a.GeometryObject is Line)).
                ToList();

            var geometryReferenceDirections = geometryService.GroupGeometryReferences(geometryReferences);

            if (geometryReferenceDirections.Count == 0)
            {
                Console.WriteLine("No References in View " + view.Name);
            }

            List<Dimension> dimensions = new List<Dimension>();

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("SuperDimension");

                // Each entry maps one direction to the geometry references sharing it, and that
                // direction becomes the dimension line's direction.
                foreach (var geometryReferenceDirectionKey in geometryReferenceDirections)
                {
                    var geometryReferenceDirection = geometryReferenceDirectionKey.Key;
                    var geometryReferencesByDirection = geometryReferenceDirectionKey.Value;

                    XYZ viewUpDirection = view.UpDirection;
                    XYZ viewRightDirection = view.RightDirection;

                    // 3D views take their up and right axes from the sketch plane, when one is set,
                    // and skip the flag checks below, so in a View3D every direction group is
                    // dimensioned.
                    if (view is View3D)
                    {
                        Plane plane = view.SketchPlane?.GetPlane();
                        viewUpDirection = plane?.YVec ?? viewUpDirection;
                        viewRightDirection = plane?.XVec ?? viewRightDirection;
                    }
                    else
                    {
                        // A direction parallel to the view's up axis is governed by up, one
                        // parallel to its right axis by right, and any other by others; a false
                        // flag skips the group.
                        if (MathUtils.Parallel(geometryReferenceDirection, viewUpDirection))
                        {
                            if (!up) continue;
                        }
                        else if (MathUtils.Parallel(geometryReferenceDirection, viewRightDirection))
                        {
                            if (!right) continue;
                        }
                        else
                        {
                            if (!others) continue;
                        }
                    }

                    var origin = geometryService.ComputeCentroid(geometryReferencesByDirection.Select(e => e.Origin));

                    var references = geometryReferencesByDirection.Select(e => e.Reference);

                    if(references.Count() != 0)
                    {
                        // Unites the view bounding boxes of every element in the group, with the
                        // first box seeding the outline.
                        Outline outline = null;
                        foreach (var geometryRef in geometryReferencesByDirection)
                        {
                            var box = geometryRef.Element.get_BoundingBox(view);
                            if (outline == null)
                                outline = new Outline(box.Min, box.Max);
                            outline.AddPoint(box.Min);
                            outline.AddPoint(box.Max);
                        }
                        var centerPoint = (outline.MaximumPoint + outline.MinimumPoint) / 2;
                        var direction = geometryReferencesByDirection.First().ReferenceDirection;

                        // d is the cosine between the min-to-centre diagonal and the group
                        // direction; e.g. min (0,0,0), max (4,2,0), direction (1,0,0) gives a
                        // diagonal unit vector (0.894,0.447,0), so d is about 0.894.
                        var d = centerPoint.Subtract(outline.MinimumPoint).Normalize().DotProduct(geometryReferenceDirection);

                        // The line passes through the outline's maximum corner shifted by d along
                        // the first reference direction with its X negated; continuing the example
                        // with reference direction (1,0,0), origin becomes (3.106,2,0).
                        origin = outline.MaximumPoint;
                        direction = new XYZ(-direction.X, direction.Y, direction.Z);
                        origin = origin + direction * d;

                        // An exception while creating or styling one dimension is swallowed, so
                        // the remaining direction groups are still processed.
                        try
                        {
                            var dimension = dimensionService.CreateNewDimensionReferences(document, view, origin, geometryReferenceDirection, references.ToArray());
                            
                            if (dimensionType != null) dimension.DimensionType = dimensionType;
                            dimensions.Add(dimension);
                        }
                        catch (Exception)
                        {
                        }
                    }

                }

                transaction.CommitIgnoreFailure();
            }

            return dimensions;
        }
    }
}
