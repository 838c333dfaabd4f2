// A plain stand-in for the Revit API (user interface side), not Autodesk's code: only the members
// the add-in calls, plus what a host needs to build and raise them. Revit's own dialogs are not
// rebuilt: they write what they would show to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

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
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument) { ActiveUIDocument = activeUIDocument; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> m_panels = new List<RibbonPanel>();

        public ControlledApplication ControlledApplication { get; } = new ControlledApplication();
        public event EventHandler<Events.IdlingEventArgs> Idling;
        public event EventHandler<Events.ViewActivatedEventArgs> ViewActivated;

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            RibbonPanel panel = new RibbonPanel(panelName);
            m_panels.Add(panel);
            return panel;
        }

        public IList<RibbonPanel> GetRibbonPanels() => m_panels;

        public void RaiseIdling() => Idling?.Invoke(this, new Events.IdlingEventArgs());

        public void RaiseViewActivated(Document document) => ViewActivated?.Invoke(this, new Events.ViewActivatedEventArgs(document));
    }

    public static class TaskDialog
    {
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
        }
    }

    /// <summary>Revit's report and printer UI, answered from the document's state.</summary>
    public static class UIFabricationUtils
    {
        private static string Parts(Document doc, IEnumerable<ElementId> ids) =>
            string.Join(", ", ids.Where(doc.FabricationPartIds.Contains));

        public static bool PrintFabricationReports(Document doc, IList<ElementId> ids)
        {
            Console.WriteLine("Printing fabrication reports for parts: " + Parts(doc, ids));
            return ids.Any(doc.FabricationPartIds.Contains);
        }

        public static bool SetupFabricationReports(Document doc, FabricationReportType reportType, IList<ElementId> ids)
        {
            Console.WriteLine("Setting up " + reportType + " reports for parts: " + Parts(doc, ids));
            return doc.HasFabricationConfiguration && doc.SourceConfigurationFound;
        }

        public static bool SetupFabricationPrinters(Document doc, int workshop)
        {
            if (!doc.HasFabricationConfiguration)
                return false;
            doc.PrintersAtDefault = false;
            return true;
        }

        public static bool SetFabricationPrinterToDefault(Document doc, int workshop)
        {
            bool changed = !doc.PrintersAtDefault;
            doc.PrintersAtDefault = true;
            return changed;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private ICollection<ElementId> m_ids = new List<ElementId>();
        public ICollection<ElementId> GetElementIds() => new List<ElementId>(m_ids);
        public void SetElementIds(ICollection<ElementId> ids) { m_ids = new List<ElementId>(ids); }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
}
