using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;

namespace RevitFabricationExtension
{
    /// <summary>
    /// Import fabrication job command handler
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class ImportJobCmd : IExternalCommand
    {
        /// <summary>
        /// Entry point for importing a job file into the active document. A cancel raised anywhere
        /// during the import becomes Result.Cancelled instead of escaping to the host.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Result cmdResult = Result.Failed;

            Document doc = commandData.Application.ActiveUIDocument.Document;

            try
            {
                cmdResult = ImportParts(doc);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                cmdResult = Result.Cancelled;
            }

            return (cmdResult);
        }

        /// <summary>
        /// Loads the chosen job file into the document and reports the outcome in a task dialog.
        /// The dialog is shown for success and failure but never after a cancel.
        /// </summary>
        private Result ImportParts(Document doc)
        {
            Result importResult = Result.Failed;
            string importInfo = string.Empty;

            try
            {
                string filter = "Fabrication Job File (*.MAJ)|*.MAJ";

                OpenFileDialog dlgFile = new OpenFileDialog()
                {
                    Multiselect = false,
                    CheckFileExists = true,
                    Filter = filter,
                    Title = Properties.Resources.ImportMAJCaption
                };

                if (dlgFile.ShowDialog(System.Windows.Forms.Control.FromHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle)) == DialogResult.OK)
                {
                    // Only the returned set counts as imported.
                    ISet<ElementId> importedParts = FabricationPart.LoadFromFabricationJob(doc, dlgFile.FileName);

                    if (null != importedParts && (importedParts.Count > 0))
                    {
                        importInfo = string.Format("{0} fabrication {1} imported.", importedParts.Count, (importedParts.Count > 1) ? "parts" : "part");
                        importResult = Result.Succeeded;
                    }
                    else
                        importInfo = "Fabrication part import failed.";
                }
                else
                    importResult = Result.Cancelled;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                importResult = Result.Cancelled;
            }

            if (importResult != Result.Cancelled)
                TaskDialog.Show("Import " + System.Enum.GetName(typeof(Result), importResult), importInfo);

            return (importResult);
        }
    }
}
