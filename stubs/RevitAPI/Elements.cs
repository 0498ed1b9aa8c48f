/*
 * Stand-in for Revit's API (elements): Revit can't run here. The host builds elements by giving
 * them a category, a location and geometry; the add-in's calls create the rest. A dimension
 * projects each reference's point on its line: two references give Value, more give segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(long value) { Value = value; }
        public ElementId(BuiltInCategory builtInCategory) : this((long)builtInCategory) { }
        public long Value { get; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public override bool Equals(object obj) => obj is ElementId other && other.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ElementId a, ElementId b) => a?.Value == b?.Value;
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override string ToString() => Value.ToString();
    }

    public enum BuiltInCategory
    {
        OST_Walls = -2000, OST_Grids, OST_PipeCurves, OST_GenericModel,
        OST_ElectricalFixtures, OST_LightingFixtures, OST_ElectricalEquipment, OST_CommunicationDevices, OST_DataDevices,
        OST_FireAlarmDevices, OST_LightingDevices, OST_NurseCallDevices, OST_SecurityDevices, OST_TelephoneDevices,
    }

    public class Category
    {
        public Category(BuiltInCategory builtInCategory) { Id = new ElementId(builtInCategory); }
        public ElementId Id { get; }
    }

    public class Location { }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
    }

    public class ElementSet { }

    public class Element
    {
        /// <summary>
        /// Revit's elements have no public constructor; here any element takes its Id from its
        /// document as soon as it is built.
        /// </summary>
        public Element(Document document) { Document = document; Id = document.Add(this); }
        public ElementId Id { get; }
        public Document Document { get; }
        public string Name { get; set; } = "";
        public Category Category { get; set; }
        public Location Location { get; set; }
        /// <summary>The element's geometry, as the host builds it.</summary>
        public IList<GeometryObject> GeometryObjects { get; } = new List<GeometryObject>();

        /// <summary>
        /// The options argument is ignored, so references are assigned on every call. Revit gives
        /// geometry references only when ComputeReferences is set, and it returns the geometry seen
        /// in Options.View when a view is given.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            int index = 0;
            SetReferences(GeometryObjects, ref index);
            return new GeometryElement(GeometryObjects);
        }

        void SetReferences(IEnumerable<GeometryObject> objects, ref int index)
        {
            foreach (var geometryObject in objects)
            {
                if (geometryObject is Curve curve)
                    curve.Reference ??= new Reference(Id, ElementReferenceType.REFERENCE_TYPE_LINEAR, curve.GetEndPoint(0), $"{Id}:{index}:LINEAR");
                if (geometryObject is PlanarFace face)
                    face.Reference ??= new Reference(Id, ElementReferenceType.REFERENCE_TYPE_SURFACE, face.Origin, $"{Id}:{index}:SURFACE");
                if (geometryObject is Solid solid) SetReferences(solid.Faces, ref index);
                if (geometryObject is GeometryInstance instance) SetReferences(instance.GetInstanceGeometry(), ref index);
                index++;
            }
        }

        /// <summary>
        /// The view argument is ignored, so this is always the box of the host-built points. Revit
        /// returns the box as seen in the given view when one is passed.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var points = Points(GeometryObjects).ToList();
            if (points.Count == 0) return null;
            var outline = new Outline(points[0], points[0]);
            points.ForEach(outline.AddPoint);
            return new BoundingBoxXYZ { Min = outline.MinimumPoint, Max = outline.MaximumPoint };
        }

        static IEnumerable<XYZ> Points(IEnumerable<GeometryObject> objects) => objects.SelectMany(geometryObject => geometryObject switch
        {
            Line line when line.IsBound => new[] { line.GetEndPoint(0), line.GetEndPoint(1) },
            PlanarFace face => new[] { face.Origin },
            Solid solid => Points(solid.Faces),
            GeometryInstance instance => Points(instance.GetInstanceGeometry()),
            _ => new XYZ[0],
        });

        internal virtual void Move(XYZ translation)
        {
            if (Location is LocationCurve location)
                location.Curve = Line.CreateBound(location.Curve.GetEndPoint(0) + translation, location.Curve.GetEndPoint(1) + translation);
        }
    }

    public class ElementType : Element
    {
        public ElementType(Document document) : base(document) { }
    }

    public enum DimensionStyleType { Linear, Angular, Radial }

    public class DimensionType : ElementType
    {
        public DimensionType(Document document) : base(document) { }
        public DimensionStyleType StyleType { get; set; }
        /// <summary>The types a dimension of this type can change to: those of the same style.</summary>
        public ICollection<ElementId> GetSimilarTypes() => new FilteredElementCollector(Document).OfClass(typeof(DimensionType))
            .Cast<DimensionType>().Where(e => e.StyleType == StyleType).Select(e => e.Id).ToList();
    }

    public enum ViewFamily { FloorPlan, ThreeDimensional }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document) : base(document) { }
        public ViewFamily ViewFamily { get; set; }
    }

    /// <summary>A plan view unless the host says otherwise.</summary>
    public class View : Element
    {
        public View(Document document) : base(document) { }
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;
        public XYZ UpDirection { get; set; } = XYZ.BasisY;
        public XYZ RightDirection { get; set; } = XYZ.BasisX;
        public SketchPlane SketchPlane { get; set; }
        public bool IsTemplate { get; set; }
    }

    public class View3D : View
    {
        public View3D(Document document) : base(document) { }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            document.CheckModifiable();
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
                throw new ArgumentException("The view family type is not a 3D one.");
            var direction = new XYZ(-1, 1, -1).Normalize();
            var up = (XYZ.BasisZ - direction * direction.DotProduct(XYZ.BasisZ)).Normalize();
            return new View3D(document) { Name = "{3D}", ViewDirection = direction, UpDirection = up, RightDirection = up.CrossProduct(direction) };
        }
    }

    public class SketchPlane : Element
    {
        readonly Plane plane;
        SketchPlane(Document document, Plane plane) : base(document) { this.plane = plane; }
        public static SketchPlane Create(Document document, Plane plane)
        {
            document.CheckModifiable();
            return new SketchPlane(document, plane);
        }
        public Plane GetPlane() => plane;
    }

    public class ModelCurve : Element
    {
        internal ModelCurve(Document document, Curve curve) : base(document)
        {
            GeometryCurve = Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
            GeometryCurve.Reference = new Reference(Id, ElementReferenceType.REFERENCE_TYPE_LINEAR, curve.GetEndPoint(0), $"{Id}:0:LINEAR");
            GeometryObjects.Add(GeometryCurve);
            Location = new LocationCurve(curve);
        }
        public Curve GeometryCurve { get; }
    }

    public class ReferencePlane : Element
    {
        internal ReferencePlane(Document document) : base(document) { }
    }

    public class Wall : Element
    {
        public Wall(Document document) : base(document) { }
    }

    public class Grid : Element
    {
        public Grid(Document document) : base(document) { }
    }

    public class MEPCurve : Element
    {
        public MEPCurve(Document document) : base(document) { }
    }

    public enum FamilyInstanceReferenceType { CenterLeftRight, CenterFrontBack, CenterElevation, NotAReference }

    /// <summary>Its centre references are the planes through the centre of its box.</summary>
    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document) : base(document) { }
        /// <summary>
        /// Every reference type except NotAReference gives the same single reference at the box
        /// centre, whatever the instance. In Revit the result depends on the reference planes that
        /// the family marks with that type, and it may be empty.
        /// </summary>
        public IList<Reference> GetReferences(FamilyInstanceReferenceType referenceType)
        {
            var box = get_BoundingBox(null);
            if (box == null || referenceType == FamilyInstanceReferenceType.NotAReference) return new List<Reference>();
            return new List<Reference> { new Reference(Id, ElementReferenceType.REFERENCE_TYPE_SURFACE, (box.Min + box.Max) / 2, $"{Id}:{referenceType}") };
        }
        public FamilyInstanceReferenceType GetReferenceType(Reference reference) => Enum.GetValues<FamilyInstanceReferenceType>()
            .FirstOrDefault(type => GetReferences(type).Any(e => e.Stable == reference.Stable), FamilyInstanceReferenceType.NotAReference);
    }

    public class DimensionSegment
    {
        internal DimensionSegment(double value) { Value = value; }
        public double? Value { get; }
        public string ValueOverride { get; set; }
    }

    public class Dimension : Element
    {
        readonly Line line;
        readonly double[] positions;
        XYZ offset = XYZ.Zero;

        internal Dimension(Document document, Line line, ReferenceArray references, DimensionType dimensionType) : base(document)
        {
            this.line = line;
            References = references;
            DimensionType = dimensionType;
            positions = references.Items.Select(e => (e.Point - line.Origin).DotProduct(line.Direction)).OrderBy(e => e).ToArray();
            Segments = Enumerable.Range(1, positions.Length - 1).Select(i => new DimensionSegment(positions[i] - positions[i - 1])).ToList();
        }
        public ReferenceArray References { get; }
        public DimensionType DimensionType { get; set; }
        /// <summary>Segments are counted only when there are more than one.</summary>
        public int NumberOfSegments => positions.Length > 2 ? Segments.Count : 0;
        public IList<DimensionSegment> Segments { get; }
        public double? Value => positions.Length == 2 ? positions[1] - positions[0] : (double?)null;
        public Curve Curve => new Line(line.Origin + offset, line.Direction, null);
        public XYZ Origin => line.Origin + offset + line.Direction * ((positions[0] + positions[positions.Length - 1]) / 2);
        public XYZ LeaderEndPosition => Origin;
        internal override void Move(XYZ translation) => offset += translation;
    }
}
