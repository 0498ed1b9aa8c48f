/*
 * Stand-in for Revit's API (document, transactions, collectors, ray casts): Revit can't run here.
 * A change needs an open transaction; one transaction at a time, sub-transactions only inside
 * one, and a rollback puts back the elements the document had when its scope started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        readonly List<Element> elements = new List<Element>();
        long lastId;

        public Document() { Create = new Creation.Document(this); }
        public Creation.Document Create { get; }
        public View ActiveView { get; set; }
        internal Transaction Transaction { get; set; }
        internal IEnumerable<Element> Elements => elements.ToList();

        public Element GetElement(ElementId id) => elements.FirstOrDefault(e => e.Id == id);

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            CheckModifiable();
            // Only the given id is returned; Revit also returns the ids of dependent elements it
            // deletes along with it.
            if (!elements.Remove(GetElement(elementId))) throw new ArgumentException("The element is not in the document.");
            return new List<ElementId> { elementId };
        }

        /// <summary>
        /// Here this only checks for an open transaction; Revit regenerates the model's geometry.
        /// </summary>
        public void Regenerate() => CheckModifiable();

        internal ElementId Add(Element element)
        {
            elements.Add(element);
            return new ElementId(++lastId);
        }
        internal List<Element> Save() => elements.ToList();
        internal void Restore(List<Element> saved)
        {
            elements.Clear();
            elements.AddRange(saved);
        }
        internal void CheckModifiable()
        {
            if (Transaction == null) throw new InvalidOperationException("The document can't be changed outside a transaction.");
        }
    }

    public class Transaction : IDisposable
    {
        readonly Document document;
        List<Element> saved;
        FailureHandlingOptions options = new FailureHandlingOptions();

        public Transaction(Document document) { this.document = document; }
        /// <summary>
        /// The name is ignored here, as it is in Start(string); Revit keeps it as the transaction's
        /// name.
        /// </summary>
        public Transaction(Document document, string name) : this(document) { }
        public void Start() => Start(null);
        public void Start(string name)
        {
            if (document.Transaction != null) throw new InvalidOperationException("Another transaction is open in the document.");
            saved = document.Save();
            document.Transaction = this;
        }
        public void Commit() => Commit(options);
        /// <summary>
        /// Returns nothing here, where Revit returns a TransactionStatus. The preprocessor is
        /// handed an accessor that holds no failures.
        /// </summary>
        public void Commit(FailureHandlingOptions options)
        {
            options.Preprocessor?.PreprocessFailures(new FailuresAccessor());
            End();
        }
        public void RollBack()
        {
            End();
            // Only the list of elements is put back. Changes made to an element in place, such as
            // a move by MoveElement, stay, unlike in Revit, which undoes them.
            document.Restore(saved);
        }
        public void RollBack(FailureHandlingOptions options) => RollBack();
        public FailureHandlingOptions GetFailureHandlingOptions() => options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => this.options = options;
        public void Dispose()
        {
            if (document.Transaction == this) RollBack();
        }
        void End()
        {
            if (document.Transaction != this) throw new InvalidOperationException("The transaction has not been started.");
            document.Transaction = null;
        }
    }

    /// <summary>What a sub-transaction and a transaction group share: a saved state to go back to.</summary>
    public abstract class TransactionScope : IDisposable
    {
        readonly Document document;
        List<Element> saved;

        protected TransactionScope(Document document) { this.document = document; }
        protected void Start(bool insideTransaction)
        {
            if (saved != null || (document.Transaction != null) != insideTransaction)
                throw new InvalidOperationException(insideTransaction ? "No transaction is open." : "A transaction is open.");
            saved = document.Save();
        }
        public void Commit() => End();
        public void RollBack() => document.Restore(End());
        public void Dispose()
        {
            if (saved != null) RollBack();
        }
        List<Element> End()
        {
            if (saved == null) throw new InvalidOperationException("It has not been started.");
            var state = saved;
            saved = null;
            return state;
        }
    }

    public class SubTransaction : TransactionScope
    {
        public SubTransaction(Document document) : base(document) { }
        public void Start() => Start(insideTransaction: true);
    }

    public class TransactionGroup : TransactionScope
    {
        public TransactionGroup(Document document) : base(document) { }
        public void Start(string name) => Start(insideTransaction: false);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        public void SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) => Preprocessor = preprocessor;
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult { Continue }

    /// <summary>The stand-in raises no warnings, so there are none to delete.</summary>
    public class FailuresAccessor
    {
        public void DeleteAllWarnings() { }
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            document.CheckModifiable();
            document.GetElement(elementId).Move(translation);
        }
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        readonly ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory builtInCategory) { categoryId = new ElementId(builtInCategory); }
        public override bool PassesFilter(Element element) => element.Category?.Id == categoryId;
    }

    public class ElementClassFilter : ElementFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        public override bool PassesFilter(Element element) => type.IsInstanceOfType(element);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        readonly Document document;
        readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document) { this.document = document; }
        public FilteredElementCollector WhereElementIsElementType() => Add(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Add(e => !(e is ElementType));
        public FilteredElementCollector OfClass(Type type) => Add(type.IsInstanceOfType);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Add(filter.PassesFilter);
        public IEnumerator<Element> GetEnumerator() => document.Elements.Where(e => filters.All(filter => filter(e))).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        FilteredElementCollector Add(Func<Element, bool> filter)
        {
            filters.Add(filter);
            return this;
        }
    }

    public enum FindReferenceTarget { Element }

    public class ReferenceWithContext
    {
        internal ReferenceWithContext(double proximity) { Proximity = proximity; }
        public double Proximity { get; }
    }

    /// <summary>Casts a ray against the boxes of the elements that pass the filter.</summary>
    public class ReferenceIntersector
    {
        readonly ElementFilter filter;
        readonly View3D view;

        /// <summary>
        /// The target argument is ignored. Unlike in Revit, the result carries only the proximity
        /// and no reference to the face hit.
        /// </summary>
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget target, View3D view) { this.filter = filter; this.view = view; }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction)
        {
            ReferenceWithContext nearest = null;
            foreach (var element in new FilteredElementCollector(view.Document).WherePasses(filter))
            {
                var box = element.get_BoundingBox(view);
                if (box == null) continue;
                double[] start = { origin.X, origin.Y, origin.Z }, step = { direction.X, direction.Y, direction.Z };
                double[] min = { box.Min.X, box.Min.Y, box.Min.Z }, max = { box.Max.X, box.Max.Y, box.Max.Z };
                double enter = double.NegativeInfinity, leave = double.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(step[i]) < 1e-12)
                    {
                        if (start[i] < min[i] || start[i] > max[i]) leave = -1;
                        continue;
                    }
                    double t0 = (min[i] - start[i]) / step[i], t1 = (max[i] - start[i]) / step[i];
                    enter = Math.Max(enter, Math.Min(t0, t1));
                    leave = Math.Min(leave, Math.Max(t0, t1));
                }
                // From inside the box the ray meets the face it leaves by.
                var hit = enter >= 0 ? enter : leave;
                if (enter > leave || hit < 0) continue;
                var proximity = hit * direction.GetLength();
                if (nearest == null || proximity < nearest.Proximity)
                    nearest = new ReferenceWithContext(proximity);
            }
            return nearest;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        readonly DB.Document document;
        internal Document(DB.Document document) { this.document = document; }

        public Dimension NewDimension(View view, Line line, ReferenceArray references) => NewDimension(view, line, references, null);

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            document.CheckModifiable();
            if (references.Size < 2) throw new ArgumentException("A dimension needs two references or more.");
            if (references.Items.Contains(null)) throw new ArgumentException("A reference is null.");
            return new Dimension(document, line, references, dimensionType);
        }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            document.CheckModifiable();
            var plane = sketchPlane.GetPlane();
            if (!plane.Contains(curve.GetEndPoint(0)) || !plane.Contains(curve.GetEndPoint(1)))
                throw new ArgumentException("The curve is not in the sketch plane.");
            return new ModelCurve(document, curve);
        }

        /// <summary>
        /// The stub ignores the points, the cut vector and the view. Revit places the plane through
        /// bubbleEnd and freeEnd.
        /// </summary>
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View view)
        {
            document.CheckModifiable();
            return new ReferencePlane(document);
        }
    }
}
