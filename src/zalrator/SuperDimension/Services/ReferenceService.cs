/*
 * Picks one reference of an element by its place among the element's lines or faces, in the
 * order its geometry holds them, family instance geometry included; a place past the end gives
 * null. Show writes a reference's type and stable form to the console.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace zalrator.SuperDimension.Services
{
    /// <summary>
    /// ReferenceService
    /// </summary>
    public class ReferenceService
    {
        private readonly GeometryService geometryService = new GeometryService();

        /// <summary>The reference of the element's line at index</summary>
        public Reference GetLinear(Element element, int index)
        {
            return geometryService.GetInstanceGeometry<Line>(element, null).ElementAtOrDefault(index)?.Reference;
        }

        /// <summary>The reference of the element's face at index</summary>
        public Reference GetSurface(Element element, int index)
        {
            return geometryService.GetInstanceGeometry<Face>(element, null).ElementAtOrDefault(index)?.Reference;
        }

        /// <summary>The reference of end 0 or 1 of the element's line at index</summary>
        public Reference GetPoint(Element element, int index, int end)
        {
            return geometryService.GetInstanceGeometry<Line>(element, null).ElementAtOrDefault(index)?.GetEndPointReference(end);
        }

        /// <summary>Show</summary>
        public void Show(Reference reference, Document document)
        {
            Console.WriteLine($"{reference?.ElementReferenceType} {reference?.ConvertToStableRepresentation(document)}");
        }
    }
}
