/*
 * Turns built-in category values into element ids.
 */
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Extension BuiltInCategoryUtils
    /// </summary>
    public static class BuiltInCategoryUtils
    {
        /// <summary>
        /// Extension GetElementIds
        /// </summary>
        public static ElementId[] GetElementIds(params object[] builtInCategories)
        {
            // Arguments that are not BuiltInCategory are dropped without error, so (OST_Walls,
            // "x") yields a single id.
            return builtInCategories.OfType<BuiltInCategory>().Select(e => new ElementId(e)).ToArray();
        }
    }
}
