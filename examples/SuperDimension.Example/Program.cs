/*
 * Example host: does Revit's part on the stand-in in stubs/ and no more. It builds a document from
 * document.txt (or the file given), loads the add-in as its manifest registers it, runs each
 * command in Revit/Commands/Private with every element selected, then the dimension window's
 * tasks on the fixtures, and prints what each step writes and the dimensions it creates.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.SuperDimension;
using zalrator.SuperDimension.Controllers;
using zalrator.SuperDimension.Models;

namespace SuperDimension.Example
{
    /// <summary>
    /// Stands in for Revit's host: it loads the add-in from its manifest, runs its commands and the
    /// dimension tasks, and reports the dimensions each step adds.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var document = Model.Load(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "document.txt"));
            var uiapp = new UIApplication(new UIDocument(document));
            var selection = uiapp.ActiveUIDocument.Selection;
            // Collected once, before any command runs, so dimensions created later never join the
            // selection. Elements without a category are left out.
            var elements = new FilteredElementCollector(document).WhereElementIsNotElementType().Where(e => e.Category != null).ToList();

            var addIns = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "SuperDimension.addin")).Root.Elements("AddIn").ToList();
            // Exactly one AddIn entry must have Type "Application", or Single throws. Its class is
            // looked up by full name in the assembly that holds App.
            var loader = addIns.Single(e => (string)e.Attribute("Type") == "Application");
            var application = new UIControlledApplication(loader.Element("Name").Value);
            var app = (IExternalApplication)Activator.CreateInstance(typeof(App).Assembly.GetType(loader.Element("FullClassName").Value));
            app.OnStartup(application);

            // Only the manifest's commands whose class name contains ".Private." run. Each starts
            // with every collected element selected again, whatever the command before it left
            // selected.
            foreach (var command in addIns.Select(e => e.Element("FullClassName").Value).Where(e => e.Contains(".Private.")))
            {
                selection.SetElementIds(elements.Select(e => e.Id).ToList());
                Run(document, command.Split('.').Last(), () =>
                {
                    string message = null;
                    var externalCommand = (IExternalCommand)Activator.CreateInstance(typeof(App).Assembly.GetType(command));
                    Console.WriteLine(externalCommand.Execute(new ExternalCommandData { Application = uiapp }, ref message, new ElementSet()));
                });
            }

            // The last dimension type listed is the one used for both tasks below.
            var dimensionTypes = RevitTaskDimension.SelectDimensionTypes().Result.ToList();
            Console.WriteLine("Linear dimension types: " + string.Join(", ", dimensionTypes.Select(e => e.Name)));
            RevitTaskDimension.SetDimensionType(new DimensionTypeModel(dimensionTypes.Last()));
            // The selection narrows to family instances, which here are both the fixtures and the
            // generic model boxes.
            selection.SetElementIds(elements.OfType<FamilyInstance>().Select(e => e.Id).ToList());
            Run(document, "ExecuteHorizontal", () => Console.WriteLine(RevitTaskDimension.ExecuteHorizontal().Result));
            Run(document, "ExecuteVertical", () => Console.WriteLine(RevitTaskDimension.ExecuteVertical().Result));

            app.OnShutdown(application);
            Console.WriteLine($"Dimensions in the document: {new FilteredElementCollector(document).OfClass(typeof(Dimension)).Count()}");
        }

        /// <summary>
        /// Lists the dimensions before and after the action. Any dimension not in the earlier list
        /// counts as created by this step.
        /// </summary>
        static void Run(Document document, string name, Action action)
        {
            var before = new FilteredElementCollector(document).OfClass(typeof(Dimension)).ToList();
            Console.WriteLine($"== {name}");
            action();
            var created = new FilteredElementCollector(document).OfClass(typeof(Dimension)).Except(before).Cast<Dimension>().ToList();
            Console.WriteLine($"{name}: {created.Count} dimension(s) {string.Join(", ", created.Select(Model.Describe))}");
        }
    }
}
