using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RevitFabricationExtension.Tests
{
    /// <summary>
    /// Plays Revit's part for a test: creates a command from the add-in assembly by the class name
    /// that its ribbon button gives, runs it on a document and its selection, and answers the modal
    /// forms it opens, newest first.
    /// </summary>
    static class Revit
    {
        public static readonly Assembly AddIn = typeof(Application).Assembly;

        public class Run
        {
            public Result Result;
            public string Output;
            // The caption of each form answered, or a message box's text.
            public List<string> Shown = new List<string>();
        }

        public static Document NewDocument(string title, params int[] partIds)
        {
            Document doc = new Document(title);
            foreach (int id in partIds)
                doc.FabricationPartIds.Add(new ElementId(id));
            return doc;
        }

        public static Run Execute(string className, Document doc, int[] selection, params Action<Form>[] answers)
        {
            IExternalCommand command = (IExternalCommand)Activator.CreateInstance(AddIn.GetType(className, true));
            UIDocument uiDoc = new UIDocument(doc);
            uiDoc.Selection.SetElementIds(selection.Select(id => new ElementId(id)).ToList());

            Run run = new Run();
            HashSet<Form> answered = new HashSet<Form>();
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, args) =>
            {
                if (System.Windows.Forms.Application.OpenForms.Count == 0)
                    return;
                Form form = System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1];
                if (!answered.Add(form))
                    return;
                FieldInfo messageText = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                run.Shown.Add(messageText != null ? (string)messageText.GetValue(form) : form.Text);
                // A form that the test did not expect is accepted, so the run ends and the test sees it.
                (run.Shown.Count <= answers.Length ? answers[run.Shown.Count - 1] : Accept)(form);
            };

            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            timer.Start();
            try
            {
                string message = string.Empty;
                run.Result = command.Execute(new ExternalCommandData(new UIApplication(uiDoc)), ref message, new ElementSet());
            }
            finally
            {
                timer.Dispose();
                Console.SetOut(stdout);
            }
            run.Output = output.ToString().Trim();
            return run;
        }

        public static void Accept(Form form) => form.AcceptButton.PerformClick();

        public static void Cancel(Form form) => form.CancelButton.PerformClick();

        /// <summary>Types a full path into a file dialog's file name box and accepts it.</summary>
        public static Action<Form> AcceptFile(string path) => form =>
        {
            form.Controls.OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            Accept(form);
        };

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
