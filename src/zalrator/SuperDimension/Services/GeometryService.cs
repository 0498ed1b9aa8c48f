/*
 * Reads an element's lines and planar faces, with the options a dimension needs (references
 * computed, in the given view), and wraps each with its reference, a point on it and the
 * direction along which a dimension measures it: a face's normal, or for a line the normal of the
 * plane that CurveService would draw it in, crossed with Z, or with Y for a line along Z. Family
 * instances keep their geometry in a geometry instance, which is read only when asked for. The
 * group methods gather the items whose directions are parallel, either way, under the first one.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Services
{
    /// <summary>
    /// GeometryService
    /// </summary>
    public class GeometryService
    {
        /// <summary>GeometryBase</summary>
        public class GeometryBase
        {
            public Element Element { get; set; }
            public GeometryObject GeometryObject { get; set; }
            public Reference Reference { get; set; }
            public XYZ Origin { get; set; }
            public XYZ ReferenceDirection { get; set; }
            public override string ToString() => $"{Element.Id} {GeometryObject.GetType().Name} {Origin} {ReferenceDirection}";
        }

        /// <summary>GeometryFace</summary>
        public class GeometryFace : GeometryBase { }

        /// <summary>GeometryLine</summary>
        public class GeometryLine : GeometryBase { }

        /// <summary>GeometryReference</summary>
        public class GeometryReference : GeometryBase { }

        /// <summary>GetGeometryFaces</summary>
        public IEnumerable<GeometryFace> GetGeometryFaces(Element element, View view, bool asFamilyInstance)
        {
            return Objects<PlanarFace>(element, view, asFamilyInstance).Select(e => Create<GeometryFace>(element, e));
        }

        /// <summary>GetGeometryLines</summary>
        public IEnumerable<GeometryLine> GetGeometryLines(Element element, View view, bool asFamilyInstance)
        {
            return Objects<Line>(element, view, asFamilyInstance).Select(e => Create<GeometryLine>(element, e));
        }

        /// <summary>
        /// Lines and faces, family instance geometry included, that pass the predicate when one is
        /// given.
        /// </summary>
        public IEnumerable<GeometryReference> GetGeometryReferences(Element element, View view, Func<GeometryReference, bool> predicate = null)
        {
            return GetInstanceGeometry<GeometryObject>(element, view)
                .Where(e => e is Line || e is PlanarFace)
                .Select(e => Create<GeometryReference>(element, e))
                .Where(predicate ?? (e => true));
        }

        /// <summary>GroupGeometryReferences</summary>
        public Dictionary<XYZ, List<GeometryReference>> GroupGeometryReferences(IEnumerable<GeometryReference> geometryReferences)
        {
            return Group(geometryReferences);
        }

        /// <summary>GroupGeometryBase</summary>
        public Dictionary<XYZ, List<GeometryBase>> GroupGeometryBase(params IEnumerable<GeometryBase>[] geometries)
        {
            return Group(geometries.SelectMany(e => e));
        }

        /// <summary>ComputeCentroid</summary>
        public XYZ ComputeCentroid(IEnumerable<XYZ> points)
        {
            var list = points.ToList();
            return list.Aggregate(XYZ.Zero, (sum, point) => sum + point) / list.Count;
        }

        /// <summary>Geometry of type T, with the geometry inside family instances</summary>
        public IEnumerable<T> GetInstanceGeometry<T>(Element element, View view) where T : GeometryObject
        {
            return Objects<T>(element, view, true);
        }

        /// <summary>Geometry of type T, without the geometry inside family instances</summary>
        public IEnumerable<T> GetGeometry<T>(Element element, View view) where T : GeometryObject
        {
            return Objects<T>(element, view, false);
        }

        private static IEnumerable<T> Objects<T>(Element element, View view, bool asFamilyInstance) where T : GeometryObject
        {
            var options = new Options { View = view, ComputeReferences = true };
            return Flatten(element.get_Geometry(options), asFamilyInstance).OfType<T>();
        }

        private static IEnumerable<GeometryObject> Flatten(IEnumerable<GeometryObject> geometryObjects, bool asFamilyInstance)
        {
            foreach (var geometryObject in geometryObjects)
            {
                if (geometryObject is GeometryInstance geometryInstance)
                {
                    if (!asFamilyInstance) continue;
                    foreach (var instanceObject in Flatten(geometryInstance.GetInstanceGeometry(), true))
                        yield return instanceObject;
                }
                else if (geometryObject is Solid solid)
                {
                    foreach (var face in solid.Faces)
                        yield return face;
                }
                else yield return geometryObject;
            }
        }

        private static T Create<T>(Element element, GeometryObject geometryObject) where T : GeometryBase, new()
        {
            var geometry = new T { Element = element, GeometryObject = geometryObject };
            if (geometryObject is PlanarFace face)
            {
                geometry.Reference = face.Reference;
                geometry.Origin = face.Origin;
                geometry.ReferenceDirection = face.FaceNormal;
            }
            else if (geometryObject is Line line)
            {
                var direction = line.Direction;
                var axis = Math.Abs(direction.X) + Math.Abs(direction.Y) > CurveService.tolerance ? XYZ.BasisZ : XYZ.BasisY;
                geometry.Reference = line.Reference;
                geometry.Origin = (line.GetEndPoint(0) + line.GetEndPoint(1)) / 2;
                geometry.ReferenceDirection = direction.CrossProduct(axis).Normalize();
            }
            return geometry;
        }

        private static Dictionary<XYZ, List<T>> Group<T>(IEnumerable<T> geometries) where T : GeometryBase
        {
            var groups = new Dictionary<XYZ, List<T>>();
            foreach (var geometry in geometries)
            {
                var key = groups.Keys.FirstOrDefault(e => e.Parallel(geometry.ReferenceDirection)) ?? geometry.ReferenceDirection;
                if (!groups.TryGetValue(key, out var group))
                    groups[key] = group = new List<T>();
                group.Add(geometry);
            }
            return groups;
        }
    }
}
