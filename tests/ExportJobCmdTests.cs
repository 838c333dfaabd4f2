using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace RevitFabricationExtension.Tests
{
    public class ExportJobCmdTests
    {
        const string Export = "RevitFabricationExtension.ExportJobCmd";

        [Fact]
        public void SavesTheSelectedPartsToTheChosenJobFile()
        {
            string path = Path.Combine(Revit.NewFolder(), "job.MAJ");
            Document doc = Revit.NewDocument("Job.rvt", 1, 2, 3);

            Revit.Run run = Revit.Execute(Export, doc, new[] { 1, 2 }, Revit.AcceptFile(path));

            Assert.Equal(Result.Succeeded, run.Result);
            Assert.Equal(new[] { "Export MAJ XML" }, run.Shown);
            Assert.Equal("Export Succeeded: 2 fabrication parts exported.", run.Output);
            Assert.Equal(new[] { "1", "2" }, File.ReadLines(path).Where(line => !line.StartsWith("#")).OrderBy(line => line));
        }

        [Fact]
        public void FailsWithoutAFabricationPartSelected()
        {
            Document doc = Revit.NewDocument("Job.rvt", 1, 2, 3);

            Revit.Run empty = Revit.Execute(Export, doc, new int[0]);
            Assert.Equal(Result.Failed, empty.Result);
            Assert.Empty(empty.Shown);
            Assert.Equal("Export Failed: Select the fabrication parts you want to export.", empty.Output);

            Revit.Run noPart = Revit.Execute(Export, doc, new[] { 7 }, Revit.AcceptFile(Path.Combine(Revit.NewFolder(), "job.MAJ")));
            Assert.Equal(Result.Failed, noPart.Result);
            Assert.Equal("Export Failed: Fabrication part export failed.", noPart.Output);
        }

        [Fact]
        public void CancelledSaveDialogShowsNoMessage()
        {
            Revit.Run run = Revit.Execute(Export, Revit.NewDocument("Job.rvt", 1), new[] { 1 }, Revit.Cancel);

            Assert.Equal(Result.Cancelled, run.Result);
            Assert.Single(run.Shown);
            Assert.Equal(string.Empty, run.Output);
        }

        [Fact]
        public void ReportCmdPrintsTheSelectionOrAsksForOne()
        {
            Document doc = Revit.NewDocument("Job.rvt", 1, 2, 3);

            Revit.Run print = Revit.Execute("RevitFabricationExtension.ReportCmd", doc, new[] { 2, 3 });
            Assert.Equal(Result.Succeeded, print.Result);
            Assert.Equal("Printing fabrication reports for parts: 2, 3", print.Output);

            Revit.Run empty = Revit.Execute("RevitFabricationExtension.ReportCmd", doc, new int[0]);
            Assert.Equal(Result.Failed, empty.Result);
            Assert.Equal(new[] { "Select a Fabrication Part File" }, empty.Shown);
        }

        [Fact]
        public void DefaultPrinterCmdTellsWhetherPrintersWereChanged()
        {
            Document doc = Revit.NewDocument("Job.rvt", 1);

            Assert.Equal(Result.Succeeded, Revit.Execute("RevitFabricationExtension.PrinterCmd", doc, new int[0]).Result);
            Assert.Equal(new[] { "Printers set to default" }, Revit.Execute("RevitFabricationExtension.DefPrinterCmd", doc, new int[0]).Shown);
            Assert.Equal(new[] { "All printers were already default" }, Revit.Execute("RevitFabricationExtension.DefPrinterCmd", doc, new int[0]).Shown);
        }
    }
}
