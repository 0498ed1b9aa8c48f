/*
 * Test host: runs the add-in's code the way Revit does, on documents that the example's Model
 * builds. The add-in keeps state in statics and the console, so tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SuperDimension.Tests
{
    static class Host
    {
        public static UIApplication Session(Document document, params Element[] selected)
        {
            var uiapp = new UIApplication(new UIDocument(document));
            uiapp.ActiveUIDocument.Selection.SetElementIds(selected.Select(e => e.Id).ToList());
            return uiapp;
        }

        /// <summary>Runs the command on the selection and returns what it wrote.</summary>
        public static string Run<TCommand>(Document document, params Element[] selected) where TCommand : IExternalCommand, new()
        {
            var data = new ExternalCommandData { Application = Session(document, selected) };
            string message = null;
            return Console(() => Xunit.Assert.Equal(Result.Succeeded, new TCommand().Execute(data, ref message, new ElementSet())));
        }

        public static string Console(Action action)
        {
            var output = new StringWriter();
            var standard = System.Console.Out;
            System.Console.SetOut(output);
            try { action(); }
            finally { System.Console.SetOut(standard); }
            return output.ToString();
        }

        public static List<Dimension> Dimensions(Document document) => new FilteredElementCollector(document).OfClass(typeof(Dimension)).Cast<Dimension>().ToList();

        public static double[] Segments(Dimension dimension) => dimension.Segments.Select(e => e.Value.Value).ToArray();

        /// <summary>Makes a 3D view with a level sketch plane the active view.</summary>
        public static View3D View3D(Document document)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start();
                var type = new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).First();
                var view = Autodesk.Revit.DB.View3D.CreateIsometric(document, type.Id);
                view.SketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
                transaction.Commit();
                return (View3D)(document.ActiveView = view);
            }
        }
    }
}
