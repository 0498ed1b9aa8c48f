/*
 * Creates model lines on sketch planes that contain them. These calls change the document, so they
 * need an open transaction.
 */
using Autodesk.Revit.DB;
using System;

namespace zalrator.SuperDimension.Services
{
    /// <summary>
    /// CurveService
    /// </summary>
    public class CurveService
    {
        /// <summary>tolerance</summary>
        public const double tolerance = 0.000000001;
        /// <summary>NewModelLine</summary>
        public ModelCurve NewModelLine(Document document, XYZ point1, XYZ point2)
        {
            var line = Line.CreateBound(point1, point2);
            var direction = line.Direction;
            // A vertical line crossed with Z would give a zero normal, so it uses Y instead.
            // Example: direction (1,0,0) × Z = (0,-1,0), a vertical plane through the line.
            var axis = Math.Abs(direction.X) + Math.Abs(direction.Y) > tolerance ? XYZ.BasisZ : XYZ.BasisY;
            var plane = Plane.CreateByNormalAndOrigin(direction.CrossProduct(axis).Normalize(), point1);
            var sketchPlane = SketchPlane.Create(document, plane);
            return document.Create.NewModelCurve(line, sketchPlane);
        }

        /// <summary>
        /// NewModelLine
        /// </summary>
        public ModelCurve NewModelLine(Document document, XYZ origin, XYZ direction, double length)
        {
            // The line spans 2 × length centred on origin: origin (0,0,0), direction (1,0,0) and
            // length 5 give (5,0,0) to (-5,0,0).
            var point1 = origin + direction * length;
            var point2 = origin - direction * length;
            return NewModelLine(document, point1, point2);
        }
    }
}
