/*
 * Revit external command that opens the About dialog modally and returns Succeeded once the dialog
 * closes, whatever the user did in it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitFabricationExtension
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class AboutBoxCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Dialogs.AboutBox dlgDescription = new Dialogs.AboutBox();
            dlgDescription.ShowDialog();
            return (Result.Succeeded);
        }
    }
}
