/*
 * Tests for the dimensioning task, the dimension creator and the in-place sort of observable
 * collections, all run against documents built by the example's Model. Each Revit test builds a
 * fresh document with Fixtures and opens a Host session on the selection before calling the static
 * task methods. The calls on the task depend on that session and on the type last set with
 * SetDimensionType. The creator test reads cumulative dimension counts, so its checks depend on
 * their order.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SuperDimension.Example;
using Xunit;
using zalrator.Revit.Mvvm;
using zalrator.SuperDimension.Controllers;
using zalrator.SuperDimension.Models;
using zalrator.SuperDimension.Services;

namespace SuperDimension.Tests
{
    public class DimensionWindowTests
    {
        /// <summary>
        /// Three fixtures at x 0, 3, 7 and y 0, 2, 5 (the third a lighting fixture), a generic
        /// model at (20, 9) and a wall at x 30 make up the selection.
        /// </summary>
        static Document Fixtures(out Element[] selection)
        {
            var document = Model.New();
            selection = new Element[]
            {
                Model.Fixture(document, 0, 0), Model.Fixture(document, 3, 2), Model.Fixture(document, 7, 5, BuiltInCategory.OST_LightingFixtures),
                Model.Fixture(document, 20, 9, BuiltInCategory.OST_GenericModel), Model.Wall(document, new XYZ(30, 0, 0), new XYZ(30, 10, 0), 1, 3),
            };
            return document;
        }

        [Fact]
        public void Horizontal_and_vertical_dimension_the_selected_fixtures_with_the_chosen_type()
        {
            var document = Fixtures(out var selection);
            Model.DimensionType(document, "B", DimensionStyleType.Linear);
            Model.DimensionType(document, "A", DimensionStyleType.Linear);
            Model.DimensionType(document, "C", DimensionStyleType.Angular);
            Host.Session(document, selection);

            var types = RevitTaskDimension.SelectDimensionTypes().Result.ToList();
            // Only linear types are listed, in creation order rather than by name, so the angular
            // "C" is dropped and "B" stays first.
            Assert.Equal(new[] { "B", "A" }, types.Select(e => e.Name));
            RevitTaskDimension.SetDimensionType(new DimensionTypeModel(types[1]));

            Assert.True(RevitTaskDimension.ExecuteHorizontal().Result);
            var horizontal = Assert.Single(Host.Dimensions(document));
            // Only the first three elements are measured: x 0 to 3 to 7 gives 3 and 4, so the
            // generic model and the wall add no reference.
            Assert.Equal(new[] { 3.0, 4.0 }, Host.Segments(horizontal));
            Assert.Same(types[1], horizontal.DimensionType);
            Assert.True(((Line)horizontal.Curve).Direction.Parallel(XYZ.BasisX));

            Assert.True(RevitTaskDimension.ExecuteVertical().Result);
            var vertical = Host.Dimensions(document).Last();
            // y 0 to 2 to 5 gives 2 and 3; the sort keeps the check independent of segment order.
            Assert.Equal(new[] { 2.0, 3.0 }, Host.Segments(vertical).OrderBy(e => e));
            Assert.True(((Line)vertical.Curve).Direction.Parallel(XYZ.BasisY));

            // The types are listed when the task runs, not when the caller reads them.
            var listed = RevitTaskDimension.SelectDimensionTypes().Result;
            Model.DimensionType(document, "D", DimensionStyleType.Linear);
            Assert.Equal(new[] { "B", "A" }, listed.Select(e => e.Name));
        }

        [Fact]
        public void Placement_needs_a_chosen_type_but_not_one_in_the_document()
        {
            var document = Fixtures(out var selection);
            Host.Session(document, selection);

            RevitTaskDimension.SetDimensionType(null);
            // Without a chosen type the task reports failure and places nothing.
            Assert.False(RevitTaskDimension.ExecuteHorizontal().Result);
            Assert.Empty(Host.Dimensions(document));

            // A type of another document: its id names no dimension type here.
            RevitTaskDimension.SetDimensionType(new DimensionTypeModel(Model.DimensionType(Model.New(), "Elsewhere", DimensionStyleType.Linear)));
            Assert.True(RevitTaskDimension.ExecuteHorizontal().Result);
            // The foreign type is not applied, so the placed dimension has no type.
            Assert.Null(Assert.Single(Host.Dimensions(document)).DimensionType);
        }

        [Fact]
        public void Creator_dimensions_the_directions_that_its_flags_allow_except_in_3D()
        {
            var document = Fixtures(out var selection);
            // Two parallel diagonal segments, at x 0 and 2, give the creator a direction that is
            // neither horizontal nor vertical.
            foreach (var x in new[] { 0.0, 2.0 })
            {
                var diagonal = Model.Fixture(document, 0, 0);
                diagonal.GeometryObjects.Clear();
                diagonal.GeometryObjects.Add(Line.CreateBound(new XYZ(x, 10, 0), new XYZ(x + 1, 11, 0)));
                selection = selection.Append(diagonal).ToArray();
            }
            var ids = selection.Select(e => e.Id).ToList();
            var creator = new DimensionCreator();
            // Counts are cumulative over the document, so each check below is the previous total
            // plus what one call added.
            int Count(bool up, bool right, bool others)
            {
                Host.Console(() => creator.Create(document, document.ActiveView, ids, null, up, right, others));
                return Host.Dimensions(document).Count;
            }

            Assert.Equal(0, Count(false, false, false));
            Assert.Equal(1, Count(false, false, true));
            // Both axis flags add two dimensions to the one already placed.
            Assert.Equal(3, Count(true, true, false));
            Host.View3D(document);
            // In a 3D view three dimensions are added even with every flag off.
            Assert.Equal(6, Count(false, false, false));
            Host.View3D(document).SketchPlane = null;
            // Clearing the sketch plane still adds three more.
            Assert.Equal(9, Count(false, false, false));
        }

        [Fact]
        public void Window_items_are_sorted_in_place_by_moves()
        {
            var items = new ObservableCollection<string> { "C", "A", "B" };
            var actions = new List<NotifyCollectionChangedAction>();
            items.CollectionChanged += (s, e) => actions.Add(e.Action);
            items.OrderBy(e => e);
            Assert.Equal(new[] { "A", "B", "C" }, items);
            // Every notification is a Move, so bound views see no reset or re-add while sorting.
            Assert.All(actions, e => Assert.Equal(NotifyCollectionChangedAction.Move, e));

            var repeated = new ObservableCollection<string> { "A", "C", "A", "B" };
            repeated.OrderBy(e => e);
            // Equal items are all kept when sorted.
            Assert.Equal(new[] { "A", "A", "B", "C" }, repeated);
        }
    }
}
