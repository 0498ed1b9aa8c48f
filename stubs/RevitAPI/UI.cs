/*
 * Stand-in for Revit's API (user interface, add-in loading, application): Revit can't run here.
 * The host builds one UIApplication for the session; an external event runs its handler with it
 * as soon as it is raised, and journal comments go to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        internal static UIApplication Session { get; private set; }
        public UIApplication(UIDocument activeUIDocument) { ActiveUIDocument = activeUIDocument; Session = this; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public View ActiveView { get => Document.ActiveView; set => Document.ActiveView = value; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class AddInId
    {
        readonly string name;
        public AddInId(string name) { this.name = name; }
        public string GetAddInName() => name;
    }

    /// <summary>Built by the host with the name that the add-in's manifest gives.</summary>
    public class UIControlledApplication
    {
        public UIControlledApplication(string addInName) { ActiveAddInId = new AddInId(addInName); }
        public AddInId ActiveAddInId { get; }
        public ControlledApplication ControlledApplication { get; } = new ControlledApplication();
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class ExternalEvent
    {
        readonly IExternalEventHandler handler;
        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public void Raise() => handler.Execute(UIApplication.Session);
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        List<ElementId> elementIds = new List<ElementId>();
        public ICollection<ElementId> GetElementIds() => elementIds.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => this.elementIds = elementIds.ToList();
        /// <summary>No one is here to pick, so the pick is cancelled.</summary>
        public XYZ PickPoint() => throw new OperationCanceledException("The pick was cancelled.");
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public static double MinimumThickness => 1e-6;
    }

    public class ControlledApplication
    {
        public void WriteJournalComment(string comment, bool timeStamp) => Console.WriteLine("' " + comment);
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>There is no main window here.</summary>
        public static IntPtr ApplicationWindow => IntPtr.Zero;
    }
}
