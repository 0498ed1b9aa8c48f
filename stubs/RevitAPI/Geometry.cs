/*
 * Stand-in for Revit's API (geometry): Revit can't run here. It holds only the members that the
 * add-in, its example host and its tests call. Lines and planar faces carry the reference that a
 * dimension measures, and each reference keeps the point that the dimension projects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public bool IsZeroLength() => GetLength() < 1e-9;
        public XYZ Normalize() => IsZeroLength() ? Zero : this / GetLength();
        public double DotProduct(XYZ other) => X * other.X + Y * other.Y + Z * other.Z;
        public XYZ CrossProduct(XYZ other) => new XYZ(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        public XYZ Subtract(XYZ other) => this - other;
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double value) => new XYZ(a.X * value, a.Y * value, a.Z * value);
        public static XYZ operator *(double value, XYZ a) => a * value;
        public static XYZ operator /(XYZ a, double value) => new XYZ(a.X / value, a.Y / value, a.Z / value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", X + 0.0, Y + 0.0, Z + 0.0);
    }

    public class Plane
    {
        Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XVec = Math.Abs(Normal.Z) > 1 - 1e-9 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);
        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        internal bool Contains(XYZ point) => Math.Abs((point - Origin).DotProduct(Normal)) < 1e-9;
    }

    public abstract class GeometryObject { }

    public abstract class Curve : GeometryObject
    {
        public Reference Reference { get; internal set; }
        public abstract XYZ GetEndPoint(int index);
        public Reference GetEndPointReference(int index) => Reference == null ? null
            : new Reference(Reference.ElementId, ElementReferenceType.REFERENCE_TYPE_NONE, GetEndPoint(index), Reference.Stable + "/" + index);
    }

    public class Line : Curve
    {
        readonly double? length;
        internal Line(XYZ origin, XYZ direction, double? length) { Origin = origin; Direction = direction; this.length = length; }
        public XYZ Origin { get; }
        public XYZ Direction { get; }
        /// <summary>
        /// Only a vector shorter than 1e-9 is rejected. Revit also rejects lines shorter than the
        /// application's short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            var vector = endpoint2 - endpoint1;
            if (vector.IsZeroLength()) throw new ArgumentException("The curve is too short.");
            return new Line(endpoint1, vector.Normalize(), vector.GetLength());
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength()) throw new ArgumentException("The direction is zero length.");
            return new Line(origin, direction.Normalize(), null);
        }
        public override XYZ GetEndPoint(int index)
        {
            if (length == null) throw new InvalidOperationException("The line is unbound.");
            return index == 0 ? Origin : Origin + Direction * length.Value;
        }
        internal bool IsBound => length != null;
    }

    public abstract class Face : GeometryObject
    {
        public Reference Reference { get; internal set; }
    }

    public class PlanarFace : Face
    {
        /// <summary>
        /// Revit gives PlanarFace no public constructor; its faces come only from element geometry.
        /// </summary>
        public PlanarFace(XYZ origin, XYZ faceNormal) { Origin = origin; FaceNormal = faceNormal.Normalize(); }
        public XYZ Origin { get; }
        public XYZ FaceNormal { get; }
    }

    public class Solid : GeometryObject
    {
        public Solid(params Face[] faces) { Faces = faces; }
        public IEnumerable<Face> Faces { get; }
    }

    /// <summary>The host gives the instance's geometry already placed in the model.</summary>
    public class GeometryInstance : GeometryObject
    {
        readonly GeometryObject[] objects;
        public GeometryInstance(params GeometryObject[] objects) { this.objects = objects; }
        public GeometryElement GetInstanceGeometry() => new GeometryElement(objects);
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        readonly IEnumerable<GeometryObject> objects;
        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects; }
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Options
    {
        public View View { get; set; }
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }
    }

    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_LINEAR, REFERENCE_TYPE_SURFACE }

    public class Reference
    {
        internal Reference(ElementId elementId, ElementReferenceType type, XYZ point, string stable)
        {
            ElementId = elementId;
            ElementReferenceType = type;
            Point = point;
            Stable = stable;
        }
        /// <summary>A reference to the whole element, measured at the start of its location curve or else at its box centre.</summary>
        public Reference(Element element) : this(element.Id, ElementReferenceType.REFERENCE_TYPE_NONE, Anchor(element), element.Id.ToString()) { }
        static XYZ Anchor(Element element)
        {
            if (element.Location is LocationCurve locationCurve) return locationCurve.Curve.GetEndPoint(0);
            var box = element.get_BoundingBox(null);
            return box == null ? XYZ.Zero : (box.Min + box.Max) / 2;
        }
        public ElementId ElementId { get; }
        public ElementReferenceType ElementReferenceType { get; }
        internal XYZ Point { get; }
        internal string Stable { get; }
        /// <summary>
        /// The document is ignored and the string is built from element ids. Revit builds its
        /// stable representations from the elements' unique ids.
        /// </summary>
        public string ConvertToStableRepresentation(Document document) => Stable;
    }

    public class ReferenceArray : IEnumerable
    {
        internal readonly List<Reference> Items = new List<Reference>();
        public int Size => Items.Count;
        public void Append(Reference reference) => Items.Add(reference);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
