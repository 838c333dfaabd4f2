using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Xunit;

namespace RevitFabricationExtension.Tests
{
    public class ApplicationTests
    {
        // Application.OnStartup cannot run under Mono (it needs WPF), so what CreateRibbon loads is
        // checked against the built assembly.
        [Theory]
        [InlineData("maj.png")]
        [InlineData("maj_import.png")]
        [InlineData("maj_export.png")]
        [InlineData("PrintReports.ico")]
        [InlineData("SetupReports.ico")]
        [InlineData("sheet.ico")]
        [InlineData("Printer Setup - File Browser 32x32.ico")]
        public void EveryRibbonImageIsEmbedded(string fileName)
        {
            Assert.NotNull(Revit.AddIn.GetManifestResourceStream("RevitFabricationExtension.Resources." + fileName));
        }

        [Theory]
        [InlineData("RevitFabricationExtension.ImportJobCmd")]
        [InlineData("RevitFabricationExtension.ExportJobCmd")]
        [InlineData("RevitFabricationExtension.ReportCmd")]
        [InlineData("RevitFabricationExtension.ItemReportCmd")]
        [InlineData("RevitFabricationExtension.AncReportCmd")]
        [InlineData("RevitFabricationExtension.LNReportCmd")]
        [InlineData("RevitFabricationExtension.WorkshtCmd")]
        [InlineData("RevitFabricationExtension.PrinterCmd")]
        [InlineData("RevitFabricationExtension.DefPrinterCmd")]
        [InlineData("RevitFabricationExtension.AboutBoxCmd")]
        public void EveryRibbonButtonNamesACommandClass(string className)
        {
            Assert.IsAssignableFrom<IExternalCommand>(System.Activator.CreateInstance(Revit.AddIn.GetType(className, true)));
        }

        // The ribbon cannot be built here, so a print button is put in the list that CreateRibbon fills.
        [Fact]
        public void PrintButtonsTurnOffWhenTheSeenDocumentIsClosed()
        {
            UIControlledApplication host = new UIControlledApplication();
            PushButton print = (PushButton)host.CreateRibbonPanel("Panel").AddItem(new PushButtonData("Print", "Print", "", "RevitFabricationExtension.ReportCmd"));
            Application addIn = new Application();
            ((List<PushButton>)typeof(Application).GetField("m_printButtons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addIn)).Add(print);
            Document doc = Revit.NewDocument("Model");

            addIn.AppViewActivated(host, new ViewActivatedEventArgs(doc));
            Assert.True(print.Enabled);
            doc.Close(false);
            addIn.AppIdling(host, new IdlingEventArgs());
            Assert.False(print.Enabled);
        }
    }
}
