using Autodesk.Revit.UI;
using Xunit;

namespace RevitFabricationExtension.Tests
{
    public class AboutBoxCmdTests
    {
        [Fact]
        public void ShowsTheAboutBoxUntilOk()
        {
            Revit.Run run = Revit.Execute("RevitFabricationExtension.AboutBoxCmd", Revit.NewDocument("Job.rvt"), new int[0], Revit.Accept);

            Assert.Equal(Result.Succeeded, run.Result);
            Assert.Equal(new[] { "About" }, run.Shown);
        }
    }
}
