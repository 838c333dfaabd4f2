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
    }
}
