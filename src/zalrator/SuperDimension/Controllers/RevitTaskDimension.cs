/*
 * Wraps the dimension commands as tasks run through RevitTask.RunAsync, which supplies the
 * UIApplication. SetDimensionType stores the chosen type in a static model. ExecuteHorizontal and
 * ExecuteVertical look that type up in the active document before calling DimensionController, and
 * return false when the lookup throws. SelectDimensionTypes lists the linear dimension types that
 * can be offered for that choice.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.Revit.Async;
using zalrator.SuperDimension.Extensions;
using zalrator.SuperDimension.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.SuperDimension.Controllers
{
    public class RevitTaskDimension
    {
        /// <summary>
        /// Shared by all callers. It holds the last model given to SetDimensionType and is null
        /// until that method is called.
        /// </summary>
        static DimensionTypeModel DimensionTypeModel;

        internal static Task<bool> ExecuteHorizontal()
        {
            return RevitTask.RunAsync((UIApplication uiapp) =>
            {
                if (IsDimensionTypeValid(uiapp.ActiveUIDocument.Document, out var dimensionType))
                {
                    new DimensionController(uiapp).Execute(dimensionType, up: false, right: true);
                    return true;
                }
                return false;

            });
        }

        internal static Task<bool> ExecuteVertical()
        {
            return RevitTask.RunAsync((UIApplication uiapp) =>
            {
                if (IsDimensionTypeValid(uiapp.ActiveUIDocument.Document, out var dimensionType))
                {
                    new DimensionController(uiapp).Execute(dimensionType, up: true, right: false);
                    return true;
                }
                return false;
            });
        }

        internal static Task<IEnumerable<DimensionType>> SelectDimensionTypes()
        {
            return RevitTask.RunAsync((UIApplication uiapp) =>
            {
                var document = uiapp?.ActiveUIDocument?.Document;

                // With no active document an empty list is returned. The cast gives both branches
                // of the lambda the same return type.
                if (document == null)
                    return (IEnumerable<DimensionType>)new List<DimensionType>();

                // The list is built here, inside the API context, so the caller reads no document
                // after the task ends.
                return new FilteredElementCollector(document)
                    .WhereElementIsElementType()
                    .OfClass(typeof(DimensionType))
                    .OfType<DimensionType>()
                    .Where(e => e.StyleType == DimensionStyleType.Linear)
                    .Where(e => e.GetSimilarTypes().Any())
                    .ToList();
            });
        }

        private static bool IsDimensionTypeValid(Document document, out DimensionType dimensionType)
        {
            dimensionType = null;
            // With no stored model, reading its Id throws, and the catch then clears the model and
            // returns false. An id that is missing from the document makes GetElement return null
            // instead of throwing, so true is returned with a null type.
            try
            {
                dimensionType = document.GetElement(DimensionTypeModel.Id) as DimensionType;
                return true;
            }
            catch { }

            DimensionTypeModel = null;
            return false;
        }

        internal static void SetDimensionType(DimensionTypeModel dimensionTypeModel)
        {
            DimensionTypeModel = dimensionTypeModel;
        }
    }
}
