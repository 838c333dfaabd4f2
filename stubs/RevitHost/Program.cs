// Plays Revit's part for the add-in here, and nothing more: it reads the .addin manifests beside it,
// loads the assembly each names, builds one document from its options and runs each word on it,
// as Revit runs the add-in's start-up and its buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string title = "Untitled";
            List<int> parts = new List<int>(), selection = new List<int>();
            bool hasConfig = true, sourceFound = true;
            List<string> words = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--title": title = args[++i]; break;
                    case "--parts": parts = Ids(args[++i]); break;
                    case "--select": selection = Ids(args[++i]); break;
                    case "--no-config": hasConfig = false; break;
                    case "--no-source": sourceFound = false; break;
                    default: words.Add(args[i]); break;
                }
            }

            Document doc = new Document(title) { HasFabricationConfiguration = hasConfig, SourceConfigurationFound = sourceFound };
            parts.ForEach(id => doc.FabricationPartIds.Add(new ElementId(id)));
            UIDocument uiDoc = new UIDocument(doc);
            uiDoc.Selection.SetElementIds(selection.Select(id => new ElementId(id)).ToList());

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string manifest in Directory.GetFiles(folder, "*.addin"))
            {
                foreach (XElement addIn in XDocument.Load(manifest).Root.Elements("AddIn").Where(a => (string)a.Attribute("Type") == "Application"))
                {
                    Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(manifest), (string)addIn.Element("Assembly")));
                    foreach (string word in words)
                    {
                        if (word == "startup")
                            StartUp(assembly, (string)addIn.Element("FullClassName"), doc);
                        else
                            RunCommand(assembly, word, uiDoc);
                    }
                }
            }
            return 0;
        }

        static List<int> Ids(string list) => list.Split(',').Select(int.Parse).ToList();

        static void StartUp(Assembly assembly, string fullClassName, Document doc)
        {
            UIControlledApplication application = new UIControlledApplication();
            IExternalApplication addIn = (IExternalApplication)Activator.CreateInstance(assembly.GetType(fullClassName, true));
            try
            {
                Console.WriteLine(fullClassName + ".OnStartup: " + addIn.OnStartup(application));
            }
            catch (Exception e)
            {
                Console.WriteLine(fullClassName + " failed to start: " + e.GetType().Name + ": " + e.Message);
            }
            ListRibbon(application);
            Console.WriteLine("View activated for " + doc.Title);
            application.RaiseViewActivated(doc);
            ListRibbon(application);
            Console.WriteLine(fullClassName + ".OnShutdown: " + addIn.OnShutdown(application));
        }

        static void ListRibbon(UIControlledApplication application)
        {
            foreach (RibbonPanel panel in application.GetRibbonPanels())
            {
                Console.WriteLine("Panel: " + panel.Name);
                foreach (PulldownButton pulldown in panel.GetItems().OfType<PulldownButton>())
                {
                    Console.WriteLine("  Pulldown: " + pulldown.ItemText);
                    foreach (PushButton button in pulldown.GetItems())
                        Console.WriteLine("    " + button.ItemText + " (" + button.ClassName + ") Enabled=" + button.Enabled);
                }
            }
        }

        static void RunCommand(Assembly assembly, string className, UIDocument uiDoc)
        {
            try
            {
                IExternalCommand command = (IExternalCommand)Activator.CreateInstance(assembly.GetType(className, true));
                string message = string.Empty;
                Result result = command.Execute(new ExternalCommandData(new UIApplication(uiDoc)), ref message, new ElementSet());
                Console.WriteLine(className + ": " + result + (message.Length > 0 ? " (" + message + ")" : ""));
            }
            catch (Exception e)
            {
                Console.WriteLine(className + " failed: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
