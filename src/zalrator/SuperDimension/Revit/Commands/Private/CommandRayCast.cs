/*
 * For each selected element that has a bounding box in the active view, casts a ray from the box
 * centre along the X axis, finds the nearest wall it hits and writes the hit distance to the
 * console. Casting needs a 3D view. SelectOrCreateView3D returns the first non-template 3D view in
 * the document, or creates an isometric one inside a SuperTransaction it starts and commits
 * itself. RayCastWithElement joins the two by running a ReferenceIntersector limited to the given
 * element class.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension.Services;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandRayCast : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiDocument = commandData.Application.ActiveUIDocument;
            var document = uiDocument.Document;
            var view = uiDocument.ActiveView;

            var elements = uiDocument.Selection.GetElementIds()
                .Select(id => document.GetElement(id))
                .Where(e => e.get_BoundingBox(view) != null);


            foreach (var element in elements)
            {
                var box = element.get_BoundingBox(view);

                // The centre is the midpoint of the box corners: Min (0,0,0) and Max (10,4,2) give
                // (5,2,1).
                var start = (box.Max + box.Min) / 2;

                var dir = XYZ.BasisX;
                var reference = RayCastWithElement<Wall>(document, start, dir);
                if (reference != null)
                {
                    // Proximity is the distance from the ray origin to the hit point, in the
                    // document's internal length units.
                    var proximity = reference.Proximity;
                    Line hit = Line.CreateUnbound(start, dir * proximity);
                    Console.WriteLine(proximity);
                }
            }

            return Result.Succeeded;
        }
        ReferenceWithContext RayCastWithElement<T>(Document document, XYZ center, XYZ direction) where T:Element
        {
            View3D view3D = SelectOrCreateView3D(document);

            // FindReferenceTarget.Element returns whole-element references rather than faces. The
            // 3D view decides which elements the ray can see.
            var referenceIntersector = new ReferenceIntersector(new ElementClassFilter(typeof(T)), FindReferenceTarget.Element, view3D);
            // FindNearest returns null when nothing is hit, and the caller checks for that.
            return referenceIntersector.FindNearest(center, direction);
        }


        View3D SelectOrCreateView3D(Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);

            var view3D = collector
                .OfClass(typeof(View3D))
                .Cast<View3D>()
                .FirstOrDefault(view => !view.IsTemplate);

            if (view3D != null)
                return view3D;


            var viewFamilyTypes = new FilteredElementCollector(document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>();

            var viewFamilyType = viewFamilyTypes
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);

            using (var transaction = new SuperTransaction(document))
            {
                transaction.Start("Create 3D View");
                view3D = View3D.CreateIsometric(document, viewFamilyType.Id);
                transaction.Commit();
            }

            return view3D;
        }
    }
}
