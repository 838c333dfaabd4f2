/*
 * Runs each report command through the Revit test host, giving no form answers, and checks the
 * command's result and the console line it writes, which names its report type and the selected
 * part ids.
 */
using Autodesk.Revit.UI;
using Xunit;

namespace RevitFabricationExtension.Tests
{
    public class SetupReportCmdTests
    {
        [Theory]
        [InlineData("RevitFabricationExtension.ItemReportCmd", "ItemReportPrint")]
        [InlineData("RevitFabricationExtension.AncReportCmd", "AncillaryReportPrint")]
        [InlineData("RevitFabricationExtension.LNReportCmd", "LinearNestReportPrint")]
        [InlineData("RevitFabricationExtension.WorkshtCmd", "ItemWorksheetPrint")]
        public void EachCommandSetsUpItsOwnReportTypeForTheSelection(string className, string reportType)
        {
            // The document holds parts 1, 2 and 3 but only 1 and 3 are selected, so part 2 must
            // not appear in the output.
            Revit.Run run = Revit.Execute(className, Revit.NewDocument("Job.rvt", 1, 2, 3), new[] { 1, 3 });

            Assert.Equal(Result.Succeeded, run.Result);
            Assert.Equal("Setting up " + reportType + " reports for parts: 1, 3", run.Output);
        }

        [Fact]
        public void AnEmptySelectionIsStillPassedOn()
        {
            Revit.Run run = Revit.Execute("RevitFabricationExtension.ItemReportCmd", Revit.NewDocument("Job.rvt", 1), new int[0]);

            Assert.Equal(Result.Succeeded, run.Result);
            // The run's output is trimmed, so with no ids the expected line ends at the colon.
            Assert.Equal("Setting up ItemReportPrint reports for parts:", run.Output);
        }
    }
}
