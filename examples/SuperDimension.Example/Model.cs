/*
 * Builds a document on the Revit stand-in, doing the part of Revit and its user: a plan view, a
 * 3D view type, and the elements that each line of the input names with its numbers. Fixtures
 * are crosses of lines in a geometry instance, walls and generic models are boxes of planar
 * faces, and grids and pipes are lines. A wall's faces come in the order: one side, start end,
 * far end, other side, bottom, top.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace SuperDimension.Example
{
    /// <summary>
    /// Builds the example document element by element; each method returns the element it creates,
    /// so a caller can also build a document by hand, starting from New.
    /// </summary>
    public static class Model
    {
        /// <summary>
        /// Reads the file line by line, skipping blank lines and lines that begin with '#'. The
        /// first word picks the element and the rest are numbers: "wall 0 0 10 0 0.5 8" makes a
        /// wall from (0,0,0) to (10,0,0), 0.5 thick and 8 high. An unknown first word throws
        /// FormatException.
        /// </summary>
        public static Document Load(string path)
        {
            var document = New();
            foreach (var line in File.ReadAllLines(path).Where(e => e.Trim().Length > 0 && !e.StartsWith("#")))
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Parses word i with the invariant culture, so "0.5" reads the same in any locale.
                // A missing word throws IndexOutOfRangeException and a word that is not a number
                // throws FormatException.
                Func<int, double> n = i => double.Parse(words[i], CultureInfo.InvariantCulture);
                switch (words[0])
                {
                    // Here words[1] is the style, parsed by name into DimensionStyleType, and
                    // words[2] is the type's name, the reverse of the method's parameter order.
                    case "dimensiontype": DimensionType(document, words[2], Enum.Parse<DimensionStyleType>(words[1])); break;
                    case "fixture": Fixture(document, n(1), n(2)); break;
                    case "instance": Instance(document, n(1), n(2)); break;
                    case "wall": Wall(document, new XYZ(n(1), n(2), 0), new XYZ(n(3), n(4), 0), n(5), n(6)); break;
                    case "grid": Grid(document, new XYZ(n(1), n(2), 0), new XYZ(n(3), n(4), 0)); break;
                    case "pipe": Pipe(document, new XYZ(n(1), n(2), 0), new XYZ(n(3), n(4), 0)); break;
                    default: throw new FormatException("Unknown element: " + line);
                }
            }
            return document;
        }

        /// <summary>
        /// The plan view becomes the active view. The 3D view family type is only constructed, and
        /// nothing here keeps a reference to it.
        /// </summary>
        public static Document New()
        {
            var document = new Document();
            document.ActiveView = new View(document) { Name = "Level 1" };
            new ViewFamilyType(document) { Name = "3D View", ViewFamily = ViewFamily.ThreeDimensional };
            return document;
        }

        public static DimensionType DimensionType(Document document, string name, DimensionStyleType styleType)
        {
            return new DimensionType(document) { Name = name, StyleType = styleType };
        }

        /// <summary>
        /// Two lines of length 1 cross at (x, y, 0). For (2, 3) they run from (2, 2.5) to (2, 3.5)
        /// and from (1.5, 3) to (2.5, 3). They sit inside a geometry instance, so GeometryService
        /// reads them only when asked for family instance geometry.
        /// </summary>
        public static FamilyInstance Fixture(Document document, double x, double y, BuiltInCategory category = BuiltInCategory.OST_ElectricalFixtures)
        {
            var fixture = new FamilyInstance(document) { Name = "Fixture", Category = new Category(category) };
            fixture.GeometryObjects.Add(new GeometryInstance(
                Line.CreateBound(new XYZ(x, y - 0.5, 0), new XYZ(x, y + 0.5, 0)),
                Line.CreateBound(new XYZ(x - 0.5, y, 0), new XYZ(x + 0.5, y, 0))));
            return fixture;
        }

        /// <summary>
        /// A unit cube centred at (x, y, 0.5), so it spans x-0.5 to x+0.5, y-0.5 to y+0.5 and 0 to
        /// 1 in z.
        /// </summary>
        public static FamilyInstance Instance(Document document, double x, double y)
        {
            var instance = new FamilyInstance(document) { Name = "Box", Category = new Category(BuiltInCategory.OST_GenericModel) };
            instance.GeometryObjects.Add(new GeometryInstance(Box(new XYZ(x, y, 0.5), XYZ.BasisX * 0.5, XYZ.BasisY * 0.5, XYZ.BasisZ * 0.5)));
            return instance;
        }

        public static Wall Wall(Document document, XYZ start, XYZ end, double thickness, double height)
        {
            var wall = new Wall(document) { Name = "Wall", Category = new Category(BuiltInCategory.OST_Walls), Location = new LocationCurve(Line.CreateBound(start, end)) };
            // along is half the start-to-end vector, so the box's second and third faces fall on
            // the wall's two ends.
            var along = (end - start) / 2;
            // For a wall from (0,0) to (10,0) with thickness 0.5, along is (5,0,0) and side is
            // (1,0,0)×Z scaled to (0,-0.25,0). The box is then centred at (5,0,4) for height 8.
            var side = along.Normalize().CrossProduct(XYZ.BasisZ) * (thickness / 2);
            wall.GeometryObjects.Add(Box((start + end) / 2 + XYZ.BasisZ * (height / 2), side, along, XYZ.BasisZ * (height / 2)));
            return wall;
        }

        public static Grid Grid(Document document, XYZ start, XYZ end)
        {
            var grid = new Grid(document) { Name = "Grid", Category = new Category(BuiltInCategory.OST_Grids) };
            grid.GeometryObjects.Add(Line.CreateBound(start, end));
            return grid;
        }

        public static MEPCurve Pipe(Document document, XYZ start, XYZ end)
        {
            var pipe = new MEPCurve(document) { Name = "Pipe", Category = new Category(BuiltInCategory.OST_PipeCurves), Location = new LocationCurve(Line.CreateBound(start, end)) };
            pipe.GeometryObjects.Add(Line.CreateBound(start, end));
            return pipe;
        }

        /// <summary>Faces at centre - a, - b, + b, + a, - c, + c.</summary>
        static Solid Box(XYZ centre, XYZ a, XYZ b, XYZ c)
        {
            // Each face's origin is the centre plus its offset, and the offset itself is passed as
            // the normal. Its length is therefore the half extent, not 1.
            return new Solid(new[] { -a, -b, b, a, -c, c }.Select(e => new PlanarFace(centre + e, e)).ToArray());
        }

        /// <summary>
        /// A dimension with one value gives that value. Otherwise it gives each segment's value in
        /// brackets, such as "[1 2.5]". The type's name follows when a type is set.
        /// </summary>
        public static string Describe(Dimension dimension)
        {
            var value = dimension.Value is double single ? Format(single) : "[" + string.Join(" ", dimension.Segments.Select(e => Format(e.Value.Value))) + "]";
            return dimension.DimensionType == null ? value : $"{value} {dimension.DimensionType.Name}";
        }

        /// <summary>
        /// Keeps at most three decimals and drops trailing zeros: 2.5 gives "2.5" and 1/3 gives
        /// "0.333".
        /// </summary>
        static string Format(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
