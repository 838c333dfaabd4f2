using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace RevitFabricationExtension.Tests
{
    public class ImportJobCmdTests
    {
        const string Import = "RevitFabricationExtension.ImportJobCmd";

        [Fact]
        public void ImportsAJobExportedFromAnotherDocument()
        {
            string path = Path.Combine(Revit.NewFolder(), "job.MAJ");
            Revit.Execute("RevitFabricationExtension.ExportJobCmd", Revit.NewDocument("A.rvt", 1, 2, 3), new[] { 1, 2 }, Revit.AcceptFile(path));
            Document target = Revit.NewDocument("B.rvt", 1);

            Revit.Run run = Revit.Execute(Import, target, new int[0], Revit.AcceptFile(path));

            Assert.Equal(Result.Succeeded, run.Result);
            Assert.Equal(new[] { "Import MAJ XML" }, run.Shown);
            Assert.Equal("Import Succeeded: 2 fabrication parts imported.", run.Output);
            Assert.Equal(3, target.FabricationPartIds.Count);
        }

        [Fact]
        public void CancelledOpenDialogShowsNoMessage()
        {
            Revit.Run run = Revit.Execute(Import, Revit.NewDocument("B.rvt"), new int[0], Revit.Cancel);

            Assert.Equal(Result.Cancelled, run.Result);
            Assert.Single(run.Shown);
            Assert.Equal(string.Empty, run.Output);
        }
    }
}
