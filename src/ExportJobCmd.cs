/*
 * Revit external commands for fabrication parts: exporting the current selection to a job file,
 * printing reports, setting up reports and setting up or resetting printers. The four report-setup
 * commands differ only in the report type they pass to the shared static SetupReportCmd.Execute,
 * which reads the active selection and hands it to UIFabricationUtils. Each command takes the
 * document from the active UI document and turns the API's boolean or set results into a Revit
 * Result, with Failed as the starting value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;

namespace RevitFabricationExtension
{
    /// <summary>
    /// Export fabrication job command handler
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class ExportJobCmd : IExternalCommand
    {
        /// <summary>
        /// Delegates to ExportParts and maps a Revit cancellation exception escaping it to
        /// Cancelled; any other exception propagates to Revit unchanged.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result cmdResult = Result.Failed;

            Document doc = commandData.Application.ActiveUIDocument.Document;
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;                        

            try
            {
                cmdResult = ExportParts(doc, uiDoc);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                cmdResult = Result.Cancelled;
            }

            return (cmdResult);
        }

        /// <summary>
        /// Needs a non-empty selection, asks for a target path, then saves the selected ids as a
        /// job. It returns Succeeded only when at least one part was exported, Cancelled when the
        /// dialog is dismissed or a cancellation exception is thrown, and Failed otherwise.
        /// </summary>
        private Result ExportParts(Document doc, UIDocument uiDoc)
        {
            Result exportResult = Result.Failed;

            // Only the count is taken here to decide whether to prompt; the ids themselves are
            // read again after the dialog closes.
            int selectedCnt = uiDoc.Selection.GetElementIds().Count;
            string exportInfo = string.Empty;

            try
            {
                if (selectedCnt > 0)
                {
                    string filter = "Fabrication Job File (*.MAJ)|*.MAJ";

                    // The default file name is the document title without its extension, so a
                    // document titled "Plant.rvt" suggests "Plant".
                    SaveFileDialog dlgFile = new SaveFileDialog()
                    {
                        OverwritePrompt = true,
                        AddExtension = true,
                        DefaultExt = "MAJ",
                        CheckPathExists = true,
                        Filter = filter,
                        Title = Properties.Resources.ExportMAJCaption,
                        FileName = Path.GetFileNameWithoutExtension(doc.Title)
                    };

                    // Passing Revit's main window as owner keeps the save dialog modal over the
                    // host application.
                    if (dlgFile.ShowDialog(System.Windows.Forms.Control.FromHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle)) == DialogResult.OK)
                    {
                        string pathName = dlgFile.FileName;

                        // The comparison ignores case, so "job.maj" is kept as is, while "job.txt"
                        // becomes "job.MAJ" and "job" becomes "job.MAJ".
                        if (String.Compare(Path.GetExtension(pathName), ".MAJ", true) != 0)
                        {
                            pathName = Path.ChangeExtension(pathName, ".MAJ");
                        }

                        FabricationSaveJobOptions options = new FabricationSaveJobOptions(true);

                        ICollection<ElementId> selParts = uiDoc.Selection.GetElementIds();

                        if (null != selParts)
                        {
                            // The hash set drops duplicate ids, and SaveAsFabricationJob takes its
                            // ids as a set.
                            ISet<ElementId> partIds = new HashSet<ElementId>(selParts);
                            ISet<ElementId> exportedParts = FabricationPart.SaveAsFabricationJob(doc, partIds, pathName, options);

                            // Let user know that export is done
                            if (null != exportedParts && (exportedParts.Count > 0))
                            {
                                // For example, 1 gives "1 fabrication part exported." and 3 gives
                                // "3 fabrication parts exported."
                                exportInfo = string.Format("{0} fabrication {1} exported.", exportedParts.Count, (exportedParts.Count > 1) ? "parts" : "part");
                                exportResult = Result.Succeeded;
                            }
                            else
                                exportInfo = "Fabrication part export failed.";
                        }

                    }
                    else
                        exportResult = Result.Cancelled;
                }
                else
                    exportInfo = "Select the fabrication parts you want to export.";
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                exportResult = Result.Cancelled;
            }

            // Cancellation stays silent; every other outcome shows a dialog titled from the enum
            // name, e.g. "Export Succeeded" or "Export Failed".
            if (exportResult != Result.Cancelled)
                TaskDialog.Show("Export " + System.Enum.GetName(typeof(Result), exportResult), exportInfo);

            return (exportResult);
        }      
    }

    /// <summary>
    /// This class does a fabrication report print.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class ReportCmd : IExternalCommand
    {
        /// <summary>
        /// Prints fabrication reports for the selected elements. A missing application, UI document
        /// or document returns Failed with no message; an empty selection shows a prompt and also
        /// returns Failed.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result FabricationReportResult = Result.Failed;

            if (null == commandData || null == commandData.Application || null == commandData.Application.ActiveUIDocument)
            {
                return FabricationReportResult;
            }

            //Get application and document objects, make sure they are valid
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = commandData.Application.ActiveUIDocument.Document;
            if (null == doc)
            {
                return FabricationReportResult;
            }

            // The selection is copied into a list because the report calls receive an IList rather
            // than the selection's ICollection.
            IList<ElementId> selParts = new List<ElementId>();

            //Get all selected parts if parts are selected
            ICollection<ElementId> selection = null;
            if (uiDoc.Selection.GetElementIds().Count > 0)
            {
                selection = uiDoc.Selection.GetElementIds();
                if (selection != null)
                {
                    //Fill the list
                    foreach (ElementId id in selection)
                    {
                        selParts.Add(id);
                    }
                }
            }

            // The print call is skipped entirely when nothing is selected.
            if (selParts.Count > 0)
            {
                //Call print api
                if (UIFabricationUtils.PrintFabricationReports(doc, selParts))
                {
                    // A false return from the print call leaves the result at Failed without
                    // showing any message.
                    FabricationReportResult = Result.Succeeded;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.SelectFabricationParts);
            }

            return FabricationReportResult;
        }
    }

    /// <summary>
    /// This class does a fabrication report setup.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class SetupReportCmd
    {
        /// <summary>
        /// Static helper, not an IExternalCommand itself, shared by the item, ancillary, linear
        /// nest and worksheet commands. Unlike ReportCmd, an empty selection does not stop it; the
        /// empty list is still passed to the setup call.
        /// </summary>
        public static Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements,
                        Autodesk.Revit.FabricationReportType reportType)
        {
            Result FabricationReportResult = Result.Failed;

            if (null == commandData || null == commandData.Application || null == commandData.Application.ActiveUIDocument)
            {
                return FabricationReportResult;
            }

            //Get application and document objects, make sure they are valid
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = commandData.Application.ActiveUIDocument.Document;
            if (null == doc)
            {
                return FabricationReportResult;
            }

            IList<ElementId> selParts = new List<ElementId>();

            //Get all selected parts if parts are selected
            ICollection<ElementId> selection = null;
            if (uiDoc.Selection.GetElementIds().Count > 0)
            {
                selection = uiDoc.Selection.GetElementIds();
                if (selection != null)
                {
                    //Fill the list
                    foreach (ElementId id in selection)
                    {
                        selParts.Add(id);
                    }
                }
            }

            //Call the exposed api with the specified report type
            if (UIFabricationUtils.SetupFabricationReports(doc, reportType, selParts))
            {
                FabricationReportResult = Result.Succeeded;
            }

            return FabricationReportResult;
        }
    }

    /// <summary>
    /// This class sets up item reports.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class ItemReportCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Each of the four report commands forwards its arguments unchanged and only picks the
            // FabricationReportType.
            return SetupReportCmd.Execute(commandData, ref message, elements, Autodesk.Revit.FabricationReportType.ItemReportPrint);
        }
    }

    /// <summary>
    /// This class sets up ancillary reports.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class AncReportCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return SetupReportCmd.Execute(commandData, ref message, elements, Autodesk.Revit.FabricationReportType.AncillaryReportPrint);
        }
    }

    /// <summary>
    /// This class sets up linear nest reports.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class LNReportCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return SetupReportCmd.Execute(commandData, ref message, elements, Autodesk.Revit.FabricationReportType.LinearNestReportPrint);
        }
    }

    /// <summary>
    /// This class sets up worksheet reports.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class WorkshtCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return SetupReportCmd.Execute(commandData, ref message, elements, Autodesk.Revit.FabricationReportType.ItemWorksheetPrint);
        }
    }

    /// <summary>
    /// This class does a fabrication printer setup.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class PrinterCmd : IExternalCommand
    {
        /// <summary>
        /// Opens the fabrication printer setup for the document. The selection is not used, and the
        /// command returns Succeeded only when the setup call returns true.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result PrinterResult = Result.Failed;

            if (null == commandData || null == commandData.Application || null == commandData.Application.ActiveUIDocument)
            {
                return PrinterResult;
            }

            //Get application and document objects, make sure they are valid
            Document doc = commandData.Application.ActiveUIDocument.Document;
            if (null == doc)
            {
                return PrinterResult;
            }

            if (UIFabricationUtils.SetupFabricationPrinters(doc, 1))
            {
                PrinterResult = Result.Succeeded;
            }

            return PrinterResult;
        }
    }

    /// <summary>
    /// This class sets all workshop printers to default
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)] 
    class DefPrinterCmd : IExternalCommand
    {
        /// <summary>
        /// Once the document is valid, this command returns Succeeded regardless of the reset
        /// call's result; that boolean only picks which message box is shown.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result FabricationReportResult = Result.Failed;

            if (null == commandData || null == commandData.Application || null == commandData.Application.ActiveUIDocument)
            {
                return FabricationReportResult;
            }

            //Get application and document objects, make sure they are valid
            Document doc = commandData.Application.ActiveUIDocument.Document;
            if (null == doc)
            {
                return FabricationReportResult;
            }

            //Set all printers to default for the whole workshop
            if (UIFabricationUtils.SetFabricationPrinterToDefault(doc, -1))
            {
                // A true return is reported as printers having been changed to default.
                System.Windows.Forms.MessageBox.Show("Printers set to default");
            }
            else
            {
                // A false return is treated as nothing needing a change, not as an error.
                System.Windows.Forms.MessageBox.Show("All printers were already default");
            }

            FabricationReportResult = Result.Succeeded;
            return FabricationReportResult;
        }
    }
}
