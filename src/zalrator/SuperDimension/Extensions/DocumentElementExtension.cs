/*
 * Adds extension helpers that query a document's elements by CLR type. The SelectElements
 * overloads all funnel into the one that takes an ElementFilter. That overload restricts the
 * collector to types or instances depending on whether TElement derives from ElementType, applies
 * the optional filter, and then narrows by class. ToElementId maps a sequence of elements to their
 * ids.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.SuperDimension.Extensions
{
    public static class DocumentElementExtension
    {
        public static IEnumerable<ElementId> ToElementId<TElement>(this IEnumerable<TElement> elements) where TElement : Element
        {
            return elements.Select(e => e.Id);
        }

        public static IEnumerable<TElement> SelectElements<TElement>(this Document document) where TElement : Element
        {
            // A null filter means no extra filtering beyond type and class.
            return SelectElements<TElement>(document, (ElementFilter)null);
        }

        public static IEnumerable<TElement> SelectElements<TElement>(this Document document, BuiltInCategory builtInCategory) where TElement : Element
        {
            return SelectElements<TElement>(document, new ElementCategoryFilter(builtInCategory));
        }

        public static IEnumerable<TElement> SelectElements<TElement>(this Document document, ElementFilter elementFilter) where TElement : Element
        {
            var filteredCollector = new FilteredElementCollector(document);

            // TElement DimensionType, for example, collects element types, while Wall collects
            // placed instances.
            if (typeof(ElementType).IsAssignableFrom(typeof(TElement)))
            {
                filteredCollector = filteredCollector.WhereElementIsElementType();
            }
            else
            {
                filteredCollector = filteredCollector.WhereElementIsNotElementType();
            }

            if (elementFilter != null)
                filteredCollector = filteredCollector.WherePasses(elementFilter);

            // OfType casts the collected elements to TElement. The result is lazy and runs the
            // collector only when it is enumerated.
            return filteredCollector.OfClass(typeof(TElement)).OfType<TElement>();
        }

    }
}
