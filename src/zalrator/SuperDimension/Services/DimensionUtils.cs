/*
 * Finds the direction Revit gives a dimension on a single reference. It creates temporary model
 * lines and a dimension, regenerates, reads the dimension's line direction, then rolls everything
 * back. Only linear and surface references are probed; any other reference type, an invalid
 * element id or a missing element gives XYZ.Zero. NewModelLine supplies the helper lines on sketch
 * planes that contain them.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace zalrator.SuperDimension.Services
{
    public static class DimensionUtils
    {
        public static XYZ GetReferenceDirection(Document document, Reference reference)
        {
            var direction = XYZ.Zero;
            View view = document.ActiveView;

            if (reference.ElementId == ElementId.InvalidElementId) return direction;
            var element = document.GetElement(reference.ElementId);
            if (element == null) return direction;

            switch (reference.ElementReferenceType)
            {
                case ElementReferenceType.REFERENCE_TYPE_LINEAR:
                case ElementReferenceType.REFERENCE_TYPE_SURFACE:

                    BoundingBoxXYZ boundingBox = element.get_BoundingBox(null);

                    XYZ centerPoint = (boundingBox.Max + boundingBox.Min) / 2;

                    ReferenceArray referenceArray = new ReferenceArray();
                    referenceArray.Append(reference);

                    // If starting an own transaction throws, the method carries on with the
                    // subtransaction alone inside whatever transaction is already open.
                    Transaction transaction = null;
                    try
                    {
                        transaction = new Transaction(document, "Transaction");
                        transaction.Start();
                    }
                    catch
                    {
                        transaction = null;
                    }

                    // Disposing the own transaction rolls it back when creation throws, so the
                    // document is not left with it open.
                    using (transaction)
                    using (SubTransaction subTransaction = new SubTransaction(document))
                    {
                        subTransaction.Start();

                        // This line from the centre along the view's right direction is drawn but
                        // is not referenced by the dimension.
                        NewModelLine(document, centerPoint, centerPoint + view.RightDirection);

                        // The second reference is the start of a line drawn from one unit along X
                        // past the centre back to the centre, so it sits at that offset point.
                        var modelLine = NewModelLine(document, centerPoint + XYZ.BasisX, centerPoint);
                        referenceArray.Append(modelLine.GeometryCurve.GetEndPointReference(0));

                        // The probe dimension runs along an unbound line through the model origin
                        // in the view's right direction, and Regenerate makes its final curve
                        // readable.
                        var dimension = document.Create.NewDimension(view, Line.CreateUnbound(XYZ.Zero, view.RightDirection), referenceArray);
                        document.Regenerate();
                        if (dimension.Curve is Line line)
                        {
                            direction = line.Direction;
                            Console.WriteLine(String.Format("{0} {1}", dimension.Origin, dimension.LeaderEndPosition));
                        }

                        // Rolling back the subtransaction and then the own transaction, when there
                        // is one, discards the lines and the dimension, leaving the model
                        // unchanged.
                        subTransaction.RollBack();
                        if (transaction != null) transaction.RollBack();
                    }

                    break;
            }

            return direction;
        }


        /// <summary>
        /// Same probe as GetReferenceDirection, but it always opens its own transaction, so no
        /// other transaction may be open. It also adds a reference plane in the view from the
        /// origin to the centre. The second reference is the helper line's end at the centre
        /// itself.
        /// </summary>
        public static XYZ GetReferenceDirection2(Document document, Reference reference)
        {
            var direction = XYZ.Zero;
            View view = document.ActiveView;

            if (reference.ElementId == ElementId.InvalidElementId) return direction;
            var element = document.GetElement(reference.ElementId);
            if (element == null) return direction;

            if (reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_SURFACE ||
                reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
            {
                BoundingBoxXYZ boundingBox = element.get_BoundingBox(null);
                XYZ centerPoint = (boundingBox.Max + boundingBox.Min) / 2;

                ReferenceArray referenceArray = new ReferenceArray();
                referenceArray.Append(reference);

                Dimension dimension = null;
                using (Transaction transaction = new Transaction(document, "Transaction"))
                {
                    transaction.Start();

                    using (SubTransaction subTransaction = new SubTransaction(document))
                    {
                        subTransaction.Start();

                        document.Create.NewReferencePlane(XYZ.Zero, centerPoint, centerPoint.CrossProduct(XYZ.BasisZ).Normalize(), view);

                        var modelLine = NewModelLine(document, centerPoint + XYZ.BasisX, centerPoint);

                        referenceArray.Append(modelLine.GeometryCurve.GetEndPointReference(1));

                        dimension = document.Create.NewDimension(view, Line.CreateUnbound(XYZ.Zero, view.RightDirection), referenceArray);

                        document.Regenerate();
                        if (dimension.Curve is Line line)
                        {
                            direction = line.Direction;
                            Console.WriteLine(String.Format("{0} {1}", dimension.Origin, dimension.LeaderEndPosition));
                        }

                        subTransaction.RollBack();
                    }

                    transaction.RollBack();
                }
            }

            return direction;
        }

        /// <summary>
        /// Each call creates a new SketchPlane element holding the line.
        /// </summary>
        public static ModelCurve NewModelLine(Document document, XYZ point1, XYZ point2)
        {
            var line = Line.CreateBound(point1, point2);

            XYZ lineVector = line.Direction;
            // The plane normal is the line direction crossed with Z, or with Y when the line has
            // no XY component, which keeps the cross product non-zero. For example, (1,0,0)×Z
            // gives (0,-1,0), and a vertical (0,0,1)×Y gives (-1,0,0); both planes contain the
            // line through point1.
            XYZ axis = Math.Abs(lineVector.X) + Math.Abs(lineVector.Y) > CurveService.tolerance ? XYZ.BasisZ : XYZ.BasisY;

            Plane plane = Plane.CreateByNormalAndOrigin(lineVector.CrossProduct(axis).Normalize(), point1);
            SketchPlane sketchPlane = SketchPlane.Create(document, plane);
            return document.Create.NewModelCurve(line, sketchPlane);
        }
    }
}
