/*
 * Registers a Revit add-in that builds one ribbon panel with two pulldown menus, one for job
 * import and export and one for report printing. It keeps the print-related buttons enabled only
 * while the current document has a fabrication configuration whose source configuration can be
 * found. OnStartup subscribes three event handlers and then builds the ribbon, and OnShutdown
 * removes the same handlers. DocumentChanged and ViewActivated store the document they see in a
 * shared field and re-check it at once. Idling re-checks that stored document again and again.
 * Only buttons collected in the print-button list during ribbon creation are switched on or off,
 * so the transfer and About buttons keep the state set at creation.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RevitFabricationExtension.Properties;

namespace RevitFabricationExtension
{
    /// <summary>
    /// Manual transaction and regeneration modes; the application changes nothing in the model.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class Application : IExternalApplication
    {
        /// <summary>
        /// Last document reported by DocumentChanged or ViewActivated; Idling reuses it. It stays
        /// null until one of those events fires, so Idling does nothing before then.
        /// </summary>
        private Document m_document;
        /// <summary>
        /// Filled by CreateRibbon with the seven buttons that depend on a fabrication
        /// configuration; EnableOrDisablePrintReportButtons loops over exactly this list.
        /// </summary>
        List<PushButton> m_printButtons = new List<PushButton>();

        /// <summary>
        /// The three handlers subscribed here must match the three removed in OnShutdown, or a
        /// handler would stay attached after the add-in shuts down.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            // DocumentChanged is raised by the controlled application, while Idling and
            // ViewActivated are raised by the UI-level application object.
            application.ControlledApplication.DocumentChanged += AppDocumentChanged;
            application.Idling += AppIdling;
            application.ViewActivated += AppViewActivated;

            // create the ribbon
            CreateRibbon(application);

            // return success so the rest of Revit will load
            return Result.Succeeded;
        }

        /// <summary>
        /// Detaches the handlers in the same set that OnStartup attached.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            application.ControlledApplication.DocumentChanged -= AppDocumentChanged;
            application.Idling -= AppIdling;
            application.ViewActivated -= AppViewActivated;
            // return success so Revit will close
            return Result.Succeeded;
        }

        /// <summary>
        /// Builds the panel with two pulldowns. Buttons are added in display order, and
        /// AddSeparator calls split each menu into groups. The transfer pulldown holds import and
        /// export; the print pulldown holds the report buttons, printer setup and About.
        /// </summary>
        private void CreateRibbon(UIControlledApplication application)
        {
            RibbonPanel ribbonPanel = application.CreateRibbonPanel(Resources.RibbonPanelName);

            // Passing false asks getBitmapSource for the 32x32 frame, and that one image serves as
            // both the large and the small pulldown icon.
            BitmapSource mainImage = getBitmapSource("RevitFabricationExtension.Resources.maj.png", false);

            PulldownButtonData xferPullDownButtonData = new PulldownButtonData("RFEPulldownGroupXfer", Resources.PullDownButtonNameXfer);

            xferPullDownButtonData.LargeImage = mainImage;
            xferPullDownButtonData.Image = mainImage;

            ContextualHelp helpPullDownContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_IMPORT_EXPORT_FAB_MAJ");

            xferPullDownButtonData.SetContextualHelp(helpPullDownContextualHelp);

            // AddItem returns a general ribbon item, so it is cast to PulldownButton to reach
            // AddPushButton and AddSeparator.
            PulldownButton pullDownButtonXfer = ribbonPanel.AddItem(xferPullDownButtonData) as PulldownButton;

            // Name and text both use the caption. The assembly location and the full class name
            // tell Revit which command class to load when the button is clicked.
            PushButtonData importJobButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.ImportMAJCaption,
                        RevitFabricationExtension.Properties.Resources.ImportMAJCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.ImportJobCmd");
            PushButton importJobButton = pullDownButtonXfer.AddPushButton(importJobButtonData);
            BitmapSource importMAJImage = getBitmapSource("RevitFabricationExtension.Resources.maj_import.png", false);
            importJobButton.Image = importMAJImage;
            importJobButton.LargeImage = importMAJImage;
            // Import and export are never added to m_printButtons, so the event handlers never
            // change this enabled state.
            importJobButton.Enabled = true;
            importJobButton.ToolTip = Resources.ImportMAJTooltip;
            importJobButton.LongDescription = Resources.ImportMAJLongDesc;

            ContextualHelp helpImportJobButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_IMPORT_FAB_MAJ");
            importJobButton.SetContextualHelp(helpImportJobButtonContextualHelp);

            pullDownButtonXfer.AddSeparator();

            PushButtonData exportJobButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.ExportMAJCaption,
                        RevitFabricationExtension.Properties.Resources.ExportMAJCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.ExportJobCmd");
            PushButton exportJobButton = pullDownButtonXfer.AddPushButton(exportJobButtonData);
            BitmapSource exportMAJImage = getBitmapSource("RevitFabricationExtension.Resources.maj_export.png", false);
            exportJobButton.Image = exportMAJImage;
            exportJobButton.LargeImage = exportMAJImage;
            exportJobButton.Enabled = true;
            exportJobButton.ToolTip = Resources.ExportMAJTooltip;
            exportJobButton.LongDescription = Resources.ExportMAJLongDesc;

            ContextualHelp helpExportJobButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_EXPORT_FAB_MAJ");
            exportJobButton.SetContextualHelp(helpExportJobButtonContextualHelp);

            BitmapSource mainPrintImage = getBitmapSource("RevitFabricationExtension.Resources.PrintReports.ico", false);

            PulldownButtonData printPullDownButtonData = new PulldownButtonData("RFEPulldownGroupPrint", Resources.PullDownButtonNamePrint);

            printPullDownButtonData.LargeImage = mainPrintImage;
            printPullDownButtonData.Image = mainPrintImage;

            ContextualHelp helpPrintPullDownContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_PRINT_REPORTS");

            printPullDownButtonData.SetContextualHelp(helpPrintPullDownContextualHelp);

            PulldownButton pullDownButtonPrint = ribbonPanel.AddItem(printPullDownButtonData) as PulldownButton;

            // This tooltip belongs to the print pulldown itself, separate from the tooltips on its
            // child buttons.
            pullDownButtonPrint.ToolTip = Resources.PrintReportsDropdownTooltip;

            PushButtonData reportButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.PrintCaption,
                        RevitFabricationExtension.Properties.Resources.PrintCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.ReportCmd");
            PushButton reportButton = pullDownButtonPrint.AddPushButton(reportButtonData);
            reportButton.Image = getBitmapSource("RevitFabricationExtension.Resources.PrintReports.ico", false);
            reportButton.LargeImage = getBitmapSource("RevitFabricationExtension.Resources.PrintReports.ico", false);
            // Print buttons start disabled and are enabled only once a handler finds a document
            // with a source fabrication configuration.
            reportButton.Enabled = false;

            ContextualHelp helpReportButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_PRINT");
            reportButton.SetContextualHelp(helpReportButtonContextualHelp);
            reportButton.ToolTip = Resources.PrintReportsTooltip;
            // Registering the button here is what lets the document events enable or disable it
            // later.
            m_printButtons.Add(reportButton);

            pullDownButtonPrint.AddSeparator();

            PushButtonData itemReportButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.ItemReportCaption,
                        RevitFabricationExtension.Properties.Resources.ItemReportCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.ItemReportCmd");
            PushButton itemReportButton = pullDownButtonPrint.AddPushButton(itemReportButtonData);
            // Passing true asks for the 16x16 frame, used for both Image and LargeImage. If the
            // icon has no 16x16 frame, the first frame is used instead.
            itemReportButton.Image = getBitmapSource("RevitFabricationExtension.Resources.SetupReports.ico", true);
            itemReportButton.LargeImage = getBitmapSource("RevitFabricationExtension.Resources.SetupReports.ico", true);
            itemReportButton.Enabled = false;

            ContextualHelp helpItemReportButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_ITEM_REPORT");
            itemReportButton.SetContextualHelp(helpItemReportButtonContextualHelp);
            itemReportButton.ToolTip = Resources.SetupItemReportsTooltip;
            m_printButtons.Add(itemReportButton);

            PushButtonData ancReportButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.AncillaryReportCaption,
                        RevitFabricationExtension.Properties.Resources.AncillaryReportCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.AncReportCmd");
            PushButton ancReportButton = pullDownButtonPrint.AddPushButton(ancReportButtonData);
            ancReportButton.Image = getBitmapSource("RevitFabricationExtension.Resources.SetupReports.ico", true);
            ancReportButton.LargeImage = getBitmapSource("RevitFabricationExtension.Resources.SetupReports.ico", true);
            ancReportButton.Enabled = false;

            ContextualHelp helpAncReportButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_ANCILLARY_REPORT");
            ancReportButton.SetContextualHelp(helpAncReportButtonContextualHelp);
            ancReportButton.ToolTip = Resources.SetupAncillaryReportsTooltip;
            m_printButtons.Add(ancReportButton);

            PushButtonData nestReportButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.LinearNestReportCaption,
                        RevitFabricationExtension.Properties.Resources.LinearNestReportCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.LNReportCmd");
            PushButton nestReportButton = pullDownButtonPrint.AddPushButton(nestReportButtonData);
            nestReportButton.Image = getBitmapSource("RevitFabricationExtension.Resources.SetupReports.ico", true);
            nestReportButton.LargeImage = getBitmapSource("RevitFabricationExtension.Resources.SetupReports.ico", true);
            nestReportButton.Enabled = false;

            ContextualHelp helpNestReportButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_LINEAR_NEST_REPORT");
            nestReportButton.SetContextualHelp(helpNestReportButtonContextualHelp);
            nestReportButton.ToolTip = Resources.SetupLinearNestReportsTooltip;
            m_printButtons.Add(nestReportButton);

            PushButtonData worksheetButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.WorksheetCaption,
                        RevitFabricationExtension.Properties.Resources.WorksheetCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.WorkshtCmd");
            PushButton worksheetButton = pullDownButtonPrint.AddPushButton(worksheetButtonData);
            worksheetButton.Image = getBitmapSource("RevitFabricationExtension.Resources.sheet.ico", true);
            worksheetButton.LargeImage = getBitmapSource("RevitFabricationExtension.Resources.sheet.ico", true);
            worksheetButton.Enabled = false;

            ContextualHelp helpWorksheetButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_WORKSHEET");
            worksheetButton.SetContextualHelp(helpWorksheetButtonContextualHelp);
            worksheetButton.ToolTip = Resources.SetupWorksheetsReportsTooltip;
            m_printButtons.Add(worksheetButton);

            pullDownButtonPrint.AddSeparator();

            PushButtonData printerSetupButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.PrinterSetupCaption,
                        RevitFabricationExtension.Properties.Resources.PrinterSetupCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.PrinterCmd");
            PushButton printerSetupButton = pullDownButtonPrint.AddPushButton(printerSetupButtonData);
            // The manifest resource name includes spaces and must match the embedded resource name
            // exactly, or getBitmapSource returns null and the button gets no image.
            printerSetupButton.Image = getBitmapSource("RevitFabricationExtension.Resources.Printer Setup - File Browser 32x32.ico", true);
            printerSetupButton.LargeImage = getBitmapSource("RevitFabricationExtension.Resources.Printer Setup - File Browser 32x32.ico", true);
            printerSetupButton.Enabled = false;

            ContextualHelp helpPrinterSetupButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_PRINTER_SETUP");
            printerSetupButton.SetContextualHelp(helpPrinterSetupButtonContextualHelp);
            printerSetupButton.ToolTip = Resources.PinterSetupTooltip;
            m_printButtons.Add(printerSetupButton);

            PushButtonData useDefPrinterSetupButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.UseDefaultPrinterSetupCaption,
                        RevitFabricationExtension.Properties.Resources.UseDefaultPrinterSetupCaption, typeof(Application).Assembly.Location, "RevitFabricationExtension.DefPrinterCmd");
            PushButton useDefPrinterSetupButton = pullDownButtonPrint.AddPushButton(useDefPrinterSetupButtonData);
            useDefPrinterSetupButton.Image = getBitmapSource("RevitFabricationExtension.Resources.Printer Setup - File Browser 32x32.ico", true);
            useDefPrinterSetupButton.LargeImage = getBitmapSource("RevitFabricationExtension.Resources.Printer Setup - File Browser 32x32.ico", true);
            useDefPrinterSetupButton.Enabled = false;

            ContextualHelp helpUseDefPrinterSetupButtonContextualHelp = new ContextualHelp(ContextualHelpType.Url, "HID_FABRICATION_USE_DEFAULT_PRINTER_SETUP");
            useDefPrinterSetupButton.SetContextualHelp(helpUseDefPrinterSetupButtonContextualHelp);
            useDefPrinterSetupButton.ToolTip = Resources.UseDefaultPrinterSetupTooltip;
            m_printButtons.Add(useDefPrinterSetupButton);

            pullDownButtonPrint.AddSeparator();

            // About is not added to m_printButtons, so it stays enabled whether or not a document
            // is open.
            PushButtonData aboutButtonData = new PushButtonData(RevitFabricationExtension.Properties.Resources.AboutText,
                        RevitFabricationExtension.Properties.Resources.AboutText, typeof(Application).Assembly.Location, "RevitFabricationExtension.AboutBoxCmd");
            PushButton aboutButton = pullDownButtonPrint.AddPushButton(aboutButtonData);
            aboutButton.Enabled = true;
        }

        /// <summary>
        /// Loads an embedded image and picks one frame by exact size: 16x16 when small is true,
        /// 32x32 otherwise. For example, an .ico with 48, 32 and 16 pixel frames returns the 16
        /// frame for small and the 32 frame for large. An icon holding only a 24 pixel frame
        /// returns frame 0 in both cases. A missing resource returns null.
        /// </summary>
        private BitmapSource getBitmapSource(string filePath, bool small)
        {
            Stream imgStream = this.GetType().Assembly.GetManifestResourceStream(filePath);

            if (imgStream != null)
            {
                // For a multi-size .ico, the decoder exposes one frame per stored size; for a
                // .png, it exposes a single frame.
                BitmapDecoder decoder = BitmapDecoder.Create(imgStream, BitmapCreateOptions.None, BitmapCacheOption.None);
                for (int index = 0; index < decoder.Frames.Count; index++)
                {
                    // Width and height must both match; a 32x16 frame satisfies neither branch.
                    if ((small && decoder.Frames[index].PixelWidth == 16 && decoder.Frames[index].PixelHeight == 16)
                        || (!small && decoder.Frames[index].PixelWidth == 32 && decoder.Frames[index].PixelHeight == 32))
                    {
                        // The first matching frame wins when an image holds several frames of the
                        // same size.
                        return decoder.Frames[index];
                    }
                }
                //use the first one as it wasn't found
                return decoder.Frames[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs after each change to a document. It stores that document for Idling and re-checks
        /// it, so adding or removing a fabrication configuration updates the buttons.
        /// </summary>
        public void AppDocumentChanged(object sender, DocumentChangedEventArgs args)
        {
            m_document = args.GetDocument();
            bool bHasSourceConfig = HasSourceConfig(m_document);
            EnableOrDisablePrintReportButtons(bHasSourceConfig);
        }

        /// <summary>
        /// Switching to a view of another document changes which document is checked, so the
        /// buttons follow the active document.
        /// </summary>
        public void AppViewActivated(object sender, ViewActivatedEventArgs args)
        {
            m_document = args.Document;
            bool bHasSourceConfig = HasSourceConfig(m_document);
            EnableOrDisablePrintReportButtons(bHasSourceConfig);
        }

        /// <summary>
        /// Re-checks the stored document on each idle call. This covers cases no other handler
        /// reports: if the stored document has been closed, HasSourceConfig sees an invalid object
        /// and the print buttons are disabled. Because Idling fires often, this check runs
        /// frequently.
        /// </summary>
        public void AppIdling(object sender, IdlingEventArgs args)
        {
            if (null == m_document)
            {
                return;
            }

            bool bHasSourceConfig = HasSourceConfig(m_document);
            EnableOrDisablePrintReportButtons(bHasSourceConfig);
        }
        
        /// <summary>
        /// Gives every button in m_printButtons the same state; with an empty list, nothing
        /// changes.
        /// </summary>
        private void EnableOrDisablePrintReportButtons(bool enable)
        {
            m_printButtons.ForEach(x =>
            {
                x.Enabled = enable;
            });
        }

        /// <summary>
        /// Walks a chain of lookups: valid document, then its fabrication configuration, then that
        /// configuration's info, then the source configuration found from that info. Any null link
        /// returns false. Each object is wrapped in using, so it is disposed even when the method
        /// returns from inside the block.
        /// </summary>
        private bool HasSourceConfig(Document doc)
        {
            // A missing or closed document counts as having no source configuration, which
            // disables the print buttons.
            if(null == doc || !doc.IsValidObject)
            {
                return false;
            }

            // get the fabrication config
            using (FabricationConfiguration fabConfig = FabricationConfiguration.GetFabricationConfiguration(doc))
            {
                // A document without a fabrication configuration disables the print buttons.
                if(null == fabConfig)
                {
                    return false;
                }
                // The configuration info is what FindSourceFabricationConfiguration needs as its
                // input.
                using (FabricationConfigurationInfo fabConfigInfo = fabConfig.GetFabricationConfigurationInfo())
                {
                    if (null == fabConfigInfo)
                    {
                        return false;
                    }
                    // Looks up the source configuration matching the document's configuration
                    // info. The result is used only to test for null, then disposed.
                    using (FabricationConfigurationInfo fabSourceConfigInfo =
                        FabricationConfigurationInfo.FindSourceFabricationConfiguration(fabConfigInfo))
                    {
                        if (null == fabSourceConfigInfo)
                        {
                            return false;
                        }
                    }
                }
            }
            // Reached only when the configuration, its info and the source configuration info were
            // all non-null.
            return true;
        }
    }
}
