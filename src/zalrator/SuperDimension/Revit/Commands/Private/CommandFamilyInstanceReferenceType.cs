/*
 * Writes a console line for each selected family instance and each reference it exposes for the
 * centre elevation, left-right and front-back reference types. Each line gives the reference type
 * the instance reports for that reference and its stable representation string. Nothing in the
 * document is changed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace zalrator.SuperDimension.Revit.Commands.Private
{
    [Transaction(TransactionMode.Manual)]
    public class CommandFamilyInstanceReferenceType : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document document = uidoc.Document;
            View view = uidoc.ActiveView;
            var elements = uidoc.Selection.GetElementIds().Select(id => document.GetElement(id));
            // ToList fixes the selection once, so each element is looked up a single time.
            var familyInstances = elements.OfType<FamilyInstance>().ToList();

            foreach (var familyInstance in familyInstances)
            {
                var referenceTypes = new FamilyInstanceReferenceType[] {
                    FamilyInstanceReferenceType.CenterElevation,
                    FamilyInstanceReferenceType.CenterLeftRight,
                    FamilyInstanceReferenceType.CenterFrontBack,
                };
                foreach (var referenceType in referenceTypes)
                {
                    // When an instance has no reference of a given type, the sequence is empty and
                    // nothing is printed for that type.
                    foreach (var reference in familyInstance.GetReferences(referenceType))
                    {
                        Console.WriteLine($"{familyInstance.GetReferenceType(reference)} \t{reference.ConvertToStableRepresentation(document)}");
                    }
                }
            }

            return Result.Succeeded;
        }
    }
}
