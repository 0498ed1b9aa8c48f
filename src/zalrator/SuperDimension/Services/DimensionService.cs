/*
 * Builds Revit dimensions from several kinds of input: the two endpoints of a line, two planar
 * faces, two lines, an element's surfaces along its location curve, or any set of references along
 * a given direction. Every builder ends in Document.Create.NewDimension, so callers must have a
 * transaction open. DimensionCreator uses the origin-and-direction overload of
 * CreateNewDimensionReferences. Several builders write reference details to the console for
 * inspection, and Select and Where look up dimension types in the document.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Services
{
    public class DimensionService
    {
        /// <summary>
        /// Dimensions a line between its own two endpoint references, using the line itself as the
        /// dimension line.
        /// </summary>
        public Dimension CreateNewDimensionLinear(Document document, View view, Line line)
        {
            ReferenceArray referenceArray = new ReferenceArray();
            referenceArray.Append(line.GetEndPointReference(0));
            referenceArray.Append(line.GetEndPointReference(1));
            Console.WriteLine(String.Format("R {0} {1}", line.Reference, line.GetHashCode()));
            Console.WriteLine(String.Format("0 {0} {1} {2}", line.GetEndPointReference(0).ElementReferenceType, line.GetEndPointReference(0).ElementId, line.GetEndPointReference(0).ConvertToStableRepresentation(document)));
            Console.WriteLine(String.Format("1 {0} {1} {2}", line.GetEndPointReference(1).ElementReferenceType, line.GetEndPointReference(1).ElementId, line.GetEndPointReference(1).ConvertToStableRepresentation(document)));

            var dimensionType = Where(document, DimensionStyleType.Linear);

            var dimension = document.Create.NewDimension(view, line, referenceArray);
            return dimension;
        }

        /// <summary>
        /// Measures between two planar faces along a dimension line running from one face's origin
        /// to the other's.
        /// </summary>
        public Dimension CreateNewDimension(Document document, View view, PlanarFace p1, PlanarFace p2)
        {
            // Create a reference array with faces
            ReferenceArray referenceArray = new ReferenceArray();
            referenceArray.Append(p1.Reference);
            referenceArray.Append(p2.Reference);
            // Create a line between the faces
            Line line = Line.CreateBound(p1.Origin, p2.Origin);

            var dimensionType = Where(document, DimensionStyleType.Linear);

            var dimension = document.Create.NewDimension(view, line, referenceArray);
            return dimension;
        }

        /// <summary>
        /// Only two Line curves are dimensioned; any other curve type gives null, as the other
        /// builders do for what they cannot dimension.
        /// </summary>
        public Dimension CreateNewDimensionCurves(Document document, View view, Curve curve1, Curve curve2)
        {
            if (!(curve1 is Line) || !(curve2 is Line)) return null;
            return CreateNewDimensionLines(document, view, curve1 as Line, curve2 as Line);
        }


        /// <summary>
        /// Dimensions between two line references along a line from the start of line1 to the start
        /// of line2. It is styled with the document's first linear dimension type, or with null
        /// when Where finds none.
        /// </summary>
        public Dimension CreateNewDimensionLines(Document document, View view, Line line1, Line line2)
        {
            Console.WriteLine(line1.Reference.ConvertToStableRepresentation(document));
            Console.WriteLine(line2.Reference.ConvertToStableRepresentation(document));

            var referenceArray = new ReferenceArray();
            referenceArray.Append(line1.Reference);
            referenceArray.Append(line2.Reference);

            Line line = Line.CreateBound(line1.GetEndPoint(0), line2.GetEndPoint(0));

            var dimensionType = Where(document, DimensionStyleType.Linear);

            var dimension = document.Create.NewDimension(view, line, referenceArray, dimensionType);
            return dimension;
        }

        /// <summary>
        /// Only elements located by a curve are dimensioned, between the references
        /// ReferenceService returns for surfaces 1 and 2, along the location curve; every other
        /// element gives null.
        /// </summary>
        public Dimension CreateNewDimensionElement(Document document, View view, Element element)
        {
            var referenceArray = new ReferenceArray();
            ReferenceService referenceService = new ReferenceService();

            var locationCurve = element.Location as LocationCurve;
            if (locationCurve != null)
            {
                var r0 = referenceService.GetSurface(element, 1);
                var r1 = referenceService.GetSurface(element, 2);

                var curve = locationCurve.Curve;
                var p0 = curve.GetEndPoint(0);
                var p1 = curve.GetEndPoint(1);
                Line line = Line.CreateBound(p0, p1);

                referenceArray.Append(r0);
                referenceArray.Append(r1);

                return document.Create.NewDimension(view, line, referenceArray);
            }

            return null;
        }

        /// <summary>
        /// Lays an unbound dimension line through origin along direction. Fewer than two references
        /// or a zero-length direction give null instead of a dimension.
        /// </summary>
        public Dimension CreateNewDimensionReferences(Document document, View view, XYZ origin, XYZ direction, params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references) referenceArray.Append(reference);
            if (referenceArray.Size < 2) return null;

            if (direction.IsZeroLength()) return null;
            Line line = Line.CreateUnbound(origin, direction);

            return document.Create.NewDimension(view, line, referenceArray);
        }


        /// <summary>
        /// Behaves exactly like the origin-and-direction CreateNewDimensionReferences overload
        /// above.
        /// </summary>
        public Dimension CreateNewDimensionReferencesNew2(Document document, View view, XYZ origin, XYZ direction,params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references) referenceArray.Append(reference);
            if (referenceArray.Size < 2) return null;

            if (direction.IsZeroLength()) return null;
            Line line = Line.CreateUnbound(origin, direction);

            return document.Create.NewDimension(view, line, referenceArray);
        }

        public Dimension CreateNewDimensionReferencesOld(Document document, View view, XYZ origin, XYZ direction, params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references) referenceArray.Append(reference);
            if (referenceArray.Size < 2) return null;

            if (direction.IsZeroLength()) return null;


            // In a 3D view whose sketch plane normal is parallel to direction, the line cannot lie
            // in that plane. A temporary sketch plane with a Y-axis normal through origin is set
            // on the view, and the previous one is restored after creation. A 3D view without a
            // sketch plane keeps none.
            SketchPlane cachedSketchPlane = null;
            if (view is View3D && view.SketchPlane != null && direction.CrossProduct(view.SketchPlane.GetPlane().Normal).IsZeroLength())
            {
                cachedSketchPlane = view.SketchPlane;
                Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisY, origin);
                SketchPlane sketchPlane = SketchPlane.Create(document, plane);
                view.SketchPlane = sketchPlane;
            }

            // Outside 3D views the direction is turned within the view plane; for direction
            // (1,0,0) and view direction (0,0,1) the cross product gives (0,-1,0).
            if (view is View3D == false)
                direction = direction.CrossProduct(view.ViewDirection);

            Line line = Line.CreateUnbound(origin, direction);
            Dimension dimension = document.Create.NewDimension(view, line, referenceArray);
            // Moving along the view direction and straight back leaves the dimension's net
            // position unchanged.
            ElementTransformUtils.MoveElement(document, dimension.Id, view.ViewDirection);
            ElementTransformUtils.MoveElement(document, dimension.Id, -view.ViewDirection);

            if (cachedSketchPlane != null) view.SketchPlane = cachedSketchPlane;

            // Segments measuring zero, within CurveService.tolerance, get their displayed text
            // overridden.
            if (dimension.NumberOfSegments > 0)
            {
                foreach (DimensionSegment segment in dimension.Segments)
                {
                    var relative = segment?.Value;
                    if (relative != null)
                    {
                        var value = relative.GetValueOrDefault();
                        if (Math.Abs(value) < CurveService.tolerance) segment.ValueOverride = "\r";
                    }
                }
            }

            // Dimension.Value is null when there are several segments, so only a single-segment
            // dimension of zero length is deleted, and null is returned.
            var absoluteValue = dimension.Value;
            if (absoluteValue != null)
            {
                var value = absoluteValue.GetValueOrDefault();
                if (Math.Abs(value) < CurveService.tolerance)
                {
                    document.Delete(dimension.Id);
                    dimension = null;
                }
            }

            return dimension;
        }

        /// <summary>
        /// Without an origin or direction, the dimension line passes through the model origin along
        /// the view's right direction, and the new dimension is then moved one unit up in Z. Unlike
        /// the other overload, this one has no minimum reference count and no zero-direction check.
        /// </summary>
        public Dimension CreateNewDimensionReferences(Document document, View view, params Reference[] references)
        {
            var referenceArray = new ReferenceArray();
            foreach (var reference in references) referenceArray.Append(reference);

            XYZ origin = XYZ.Zero;
            XYZ direction = view.RightDirection;
            Line line = Line.CreateUnbound(origin, direction);
            Dimension dimension = document.Create.NewDimension(view, line, referenceArray);
            
            ElementTransformUtils.MoveElement(document, dimension.Id, new XYZ(0, 0, 1));

            if (dimension.NumberOfSegments > 0)
            {
                foreach (DimensionSegment segment in dimension.Segments)
                {
                    var relative = segment?.Value;
                    if (relative != null)
                    {
                        var value = relative.GetValueOrDefault();
                        if (Math.Abs(value) < CurveService.tolerance) segment.ValueOverride = "\r";
                    }
                }
            }

            var absoluteValue = dimension.Value;
            if (absoluteValue != null)
            {
                var value = absoluteValue.GetValueOrDefault();
                if (Math.Abs(value) < CurveService.tolerance)
                {
                    document.Delete(dimension.Id);
                    dimension = null;
                }
            }

            return dimension;
        }

        /// <summary>
        /// Dimensions between surfaces 1 and 2 along the location curve, like
        /// CreateNewDimensionElement. The endpoint references gathered alongside are only written
        /// to the console. GetInstanceGeometry must yield at least one Line, or First throws.
        /// </summary>
        public Dimension CreateNewDimensionElementOld(Document document, View view, Element element)
        {
            var referenceArray = new ReferenceArray();
            ReferenceService referenceService = new ReferenceService();

            var p0 = referenceService.GetPoint(element, 0, 0);
            var p1 = referenceService.GetPoint(element, 0, 1);
            var r0 = referenceService.GetSurface(element, 1);
            var r1 = referenceService.GetSurface(element, 2);

            var locationCurve = element.Location as LocationCurve;
            if (locationCurve != null)
            {
                var curve = locationCurve.Curve;
                var curveStart = curve.GetEndPoint(0);
                var curveEnd = curve.GetEndPoint(1);
                Line line = Line.CreateBound(curveStart, curveEnd);

                GeometryService geometryService = new GeometryService();
                var g0 = geometryService.GetInstanceGeometry<Line>(element, view).First();
                var rx0 = g0.GetEndPointReference(0);
                var rx1 = g0.GetEndPointReference(1);

                referenceArray.Append(r0);
                referenceArray.Append(r1);

                List<Reference> references = new List<Reference>();
                references.Add(p0);
                references.Add(p1);
                references.Add(rx0);
                references.Add(rx1);
                references.Add(r0);
                references.Add(r1);

                foreach (var reference in references)
                {
                    Console.WriteLine(String.Format("{0} {1}", reference, reference.ConvertToStableRepresentation(document)));
                }

                var dimensionType = Where(document, DimensionStyleType.Linear);
                return document.Create.NewDimension(view, line, referenceArray);
            }

            return null;
        }

        /// <summary>
        /// Lazily enumerates every dimension type element in the document, and each enumeration
        /// reruns the collector.
        /// </summary>
        public IEnumerable<DimensionType> Select(Document document)
        {
            return new FilteredElementCollector(document).WhereElementIsElementType().OfClass(typeof(DimensionType)).Cast<DimensionType>();
        }

        /// <summary>
        /// Returns the first dimension type of the requested style, or null when the document has
        /// none of that style.
        /// </summary>
        public DimensionType Where(Document document, DimensionStyleType dimensionStyleType)
        {
            return Select(document).FirstOrDefault(d => d.StyleType == dimensionStyleType);
        }
    }
}
