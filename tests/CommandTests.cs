/*
 * Runs each add-in command through the example host on models built with Model, some of them given
 * a 3D view by Host.View3D. It then checks the dimensions left in the document, their values and
 * segments, and the text that each run returns. The last two tests open their own transactions and
 * call DimensionService and SuperTransaction directly. Lengths are compared to nine decimal places
 * because they come from projecting points on a normalized direction, which can leave rounding in
 * the last digits.
 */
using System.Linq;
using Autodesk.Revit.DB;
using SuperDimension.Example;
using Xunit;
using zalrator.SuperDimension.Revit.Commands.Private;
using zalrator.SuperDimension.Services;

namespace SuperDimension.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// The face test expects dimensions of 1, 3 and 10 from this wall: its 10-long line along X
        /// and the two other numbers given here.
        /// </summary>
        static Wall Wall(Document document) => Model.Wall(document, XYZ.Zero, new XYZ(10, 0, 0), 1, 3);

        /// <summary>
        /// Each grid is a 10-long line parallel to Y at its x, so a dimension across the grids at 0
        /// and 6 measures 6.
        /// </summary>
        static Element[] Grids(Document document, params double[] xs) => xs.Select(x => Model.Grid(document, new XYZ(x, -5, 0), new XYZ(x, 5, 0))).ToArray();

        [Fact]
        public void Surface_reference_dimensions_a_wall_then_pools_selected_dimensions()
        {
            var document = Model.New();
            Host.Run<CommandSurfaceReference>(document, Wall(document));
            var first = Assert.Single(Host.Dimensions(document));
            // Two segments of 5 on the 10-long wall mean three references whose points project to
            // positions such as 0, 5 and 10 on the dimension line, giving differences of 5 and 5.
            Assert.Equal(new[] { 5.0, 5.0 }, Host.Segments(first));

            // Running the command again with that dimension selected reports its three references
            // and adds a second dimension with the same segments.
            Assert.Contains("References: 3", Host.Run<CommandSurfaceReference>(document, first));
            Assert.Equal(new[] { 5.0, 5.0 }, Host.Segments(Host.Dimensions(document).Last()));
        }

        [Fact]
        public void Face_references_dimension_each_face_direction_in_3D()
        {
            var document = Model.New();
            var sketchPlane = Host.View3D(document).SketchPlane;
            Host.Run<CommandFaceReferences>(document, Wall(document));
            // Each dimension here has exactly two references, so Value is set. The values are
            // sorted because the test fixes no order of creation.
            Assert.Equal(new[] { 1.0, 3.0, 10.0 }, Host.Dimensions(document).Select(e => e.Value.Value).OrderBy(e => e));
            // The command must leave the 3D view with the same sketch plane object it had before
            // the run.
            Assert.Same(sketchPlane, document.ActiveView.SketchPlane);
        }

        [Fact]
        public void Line_references_dimension_grids_in_3D_with_or_without_a_work_plane()
        {
            foreach (var workPlane in new[] { true, false })
            {
                var document = Model.New();
                var view = Host.View3D(document);
                // The second pass removes the view's work plane, so the command must also work
                // with a null SketchPlane.
                if (!workPlane) view.SketchPlane = null;
                Host.Run<CommandLineReferences>(document, Grids(document, 0, 6));
                Assert.Equal(6, Assert.Single(Host.Dimensions(document)).Value.Value, 9);
            }
        }

        [Fact]
        public void Line_curve_reference_dimensions_pipes_in_3D()
        {
            var document = Model.New();
            Host.View3D(document);
            Host.Run<CommandLineCurveReference>(document, Model.Pipe(document, XYZ.Zero, new XYZ(0, 6, 0)), Model.Pipe(document, new XYZ(4, 0, 0), new XYZ(4, 6, 0)));
            Assert.Equal(4, Assert.Single(Host.Dimensions(document)).Value.Value, 9);
        }

        [Fact]
        public void Show_dimensions_grids_and_leaves_no_probe_lines()
        {
            var document = Model.New();
            Host.Run<CommandShow>(document, Grids(document, 0, 6));
            Assert.Equal(6, Assert.Single(Host.Dimensions(document)).Value.Value, 9);
            // No ModelCurve is left, so any probe lines the command draws are removed before it
            // ends.
            Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(ModelCurve)));

            // A probe that throws, here for want of an active view, leaves no transaction open.
            document.ActiveView = null;
            // A grid at x = 9 serves only to supply a linear reference for the probe.
            var reference = new ReferenceService().GetLinear(Grids(document, 9)[0], 0);
            Assert.ThrowsAny<System.Exception>(() => DimensionUtils.GetReferenceDirection(document, reference));
            using (var transaction = new Transaction(document)) transaction.Start();
        }

        [Fact]
        public void Location_curve_dimensions_walls_along_their_line_only()
        {
            var document = Model.New();
            Host.Run<CommandLocationCurve>(document, Wall(document), Grids(document, 0)[0]);
            // A grid is passed in as well, yet only one dimension is made, of the wall's 10-long
            // line.
            Assert.Equal(10, Assert.Single(Host.Dimensions(document)).Value.Value, 9);
        }

        [Fact]
        public void Grid_dimensions_grids_along_the_view()
        {
            var document = Model.New();
            var output = Host.Run<CommandGrid>(document, Grids(document, 0, 6));
            Assert.Equal(6, Assert.Single(Host.Dimensions(document)).Value.Value, 9);
            Assert.Contains("REFERENCE_TYPE_LINEAR", output);
        }

        [Fact]
        public void Family_instance_reference_types_are_listed()
        {
            var document = Model.New();
            var output = Host.Run<CommandFamilyInstanceReferenceType>(document, Model.Fixture(document, 0, 0), Wall(document));
            // Only the fixture's three centre types are listed, one per line and in this order;
            // the wall adds no line. Trim drops any trailing carriage return before the
            // comparison.
            Assert.Equal(new[] { "CenterElevation", "CenterLeftRight", "CenterFrontBack" }, output.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('\t')[0].Trim()));
        }

        [Fact]
        public void Ray_cast_finds_the_nearest_wall_in_a_new_3D_view()
        {
            var document = Model.New();
            Model.Wall(document, new XYZ(9, -1, 0), new XYZ(9, 1, 0), 1, 3);
            Model.Wall(document, new XYZ(5, -1, 0), new XYZ(5, 1, 0), 1, 3);
            // The expected 4.5 is short of the nearer wall's line at x = 5, so it cannot come from
            // the wall at x = 9. The check that follows requires exactly one View3D in the
            // document afterwards.
            Assert.Equal("4.5", Host.Run<CommandRayCast>(document, Model.Fixture(document, 0, 0)).Trim());
            Assert.Single(new FilteredElementCollector(document).OfClass(typeof(View3D)));
        }

        [Fact]
        public void Dimension_along_the_view_blanks_zero_segments_and_drops_a_zero_dimension()
        {
            var document = Model.New();
            // Grids at 0, 0 and 4 project to positions 0, 0 and 4, so the dimension has a zero
            // segment followed by one of 4.
            var references = Grids(document, 0, 0, 4).Select(e => new ReferenceService().GetLinear(e, 0)).ToArray();
            var service = new DimensionService();
            using (var transaction = new Transaction(document))
            {
                transaction.Start();
                var dimension = service.CreateNewDimensionReferences(document, document.ActiveView, references);
                // The zero segment gets a carriage-return override that blanks its text; the
                // segment of 4 keeps no override.
                Assert.Equal(new[] { "\r", null }, dimension.Segments.Select(e => e.ValueOverride));
                // The first two references coincide, so their single dimension would measure 0,
                // and null comes back with no dimension made.
                Assert.Null(service.CreateNewDimensionReferences(document, document.ActiveView, references.Take(2).ToArray()));
                // The overload that also takes two XYZ values gives null for a single reference,
                // and also when XYZ.Zero is passed as both values.
                Assert.Null(service.CreateNewDimensionReferences(document, document.ActiveView, XYZ.Zero, XYZ.BasisX, references.Take(1).ToArray()));
                Assert.Null(service.CreateNewDimensionReferences(document, document.ActiveView, XYZ.Zero, XYZ.Zero, references));
                transaction.Commit();
            }
            // Only the dimension from the first call remains after the commit.
            Assert.Single(Host.Dimensions(document));
        }

        [Fact]
        public void Super_transaction_falls_back_to_a_sub_transaction_inside_an_open_one()
        {
            var document = Model.New();
            using (var outer = new Transaction(document))
            {
                outer.Start();
                // This plane is created under the outer transaction, before the inner one starts.
                var kept = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
                using (var inner = new SuperTransaction(document))
                {
                    // It starts while the outer transaction is still open, so its rollback must
                    // remove only what was created after this Start.
                    inner.Start("inner");
                    var dropped = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
                    inner.RollBack();
                    Assert.Null(document.GetElement(dropped.Id));
                }
                // The outer transaction's element survives the inner rollback.
                Assert.Same(kept, document.GetElement(kept.Id));
                outer.Commit();
            }
        }
    }
}
