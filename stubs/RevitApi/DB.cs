// A plain stand-in for the Revit API (database side), not Autodesk's code: only the members the
// add-in calls, plus what a host needs to build a document. Answers are computed from the document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }
    public enum RegenerationOption { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit
{
    public enum FabricationReportType
    {
        ItemReportPrint,
        AncillaryReportPrint,
        LinearNestReportPrint,
        ItemWorksheetPrint
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : Exception
    {
    }
}

namespace Autodesk.Revit.DB.Fabrication
{
    public class FabricationSaveJobOptions
    {
        public FabricationSaveJobOptions(bool option) { Option = option; }
        public bool Option { get; }
    }
}

namespace Autodesk.Revit.DB
{
    using Autodesk.Revit.DB.Fabrication;

    /// <summary>An integer id that compares by its value.</summary>
    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public bool Equals(ElementId other) => other != null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
    }

    public class ElementSet
    {
    }

    /// <summary>A model: its title, its fabrication parts, its configuration and printer state.</summary>
    public class Document
    {
        public Document(string title) { Title = title; }
        public string Title { get; }
        public ISet<ElementId> FabricationPartIds { get; } = new HashSet<ElementId>();
        public bool HasFabricationConfiguration { get; set; } = true;
        public bool SourceConfigurationFound { get; set; } = true;
        public bool PrintersAtDefault { get; set; } = true;
        // A closed document is no longer valid, though its callers may still hold it.
        public bool IsValidObject { get; private set; } = true;
        public bool Close(bool saveModified) { IsValidObject = false; return true; }
    }

    public class FabricationConfiguration : IDisposable
    {
        private readonly Document m_document;
        private FabricationConfiguration(Document document) { m_document = document; }

        public static FabricationConfiguration GetFabricationConfiguration(Document doc)
        {
            if (!doc.IsValidObject)
                throw new InvalidOperationException("The document is closed.");
            return doc.HasFabricationConfiguration ? new FabricationConfiguration(doc) : null;
        }

        public FabricationConfigurationInfo GetFabricationConfigurationInfo()
        {
            return new FabricationConfigurationInfo(m_document);
        }

        public void Dispose() { }
    }

    public class FabricationConfigurationInfo : IDisposable
    {
        private readonly Document m_document;
        internal FabricationConfigurationInfo(Document document) { m_document = document; }

        public static FabricationConfigurationInfo FindSourceFabricationConfiguration(FabricationConfigurationInfo info)
        {
            return info.m_document.SourceConfigurationFound ? new FabricationConfigurationInfo(info.m_document) : null;
        }

        public void Dispose() { }
    }

    public class FabricationPart
    {
        // The stand-in's own job file: this header, then one saved part id a line.
        internal const string JobFileHeader = "# Stand-in fabrication job file, not the real MAJ format: one part id a line";

        private static void RequireConfiguration(Document doc)
        {
            if (!doc.HasFabricationConfiguration)
                throw new ArgumentException("The document has no fabrication configuration.");
        }

        public static ISet<ElementId> SaveAsFabricationJob(Document doc, ISet<ElementId> ids, string filename, FabricationSaveJobOptions options)
        {
            RequireConfiguration(doc);
            ISet<ElementId> saved = new HashSet<ElementId>(ids.Where(doc.FabricationPartIds.Contains));
            File.WriteAllLines(filename, new[] { JobFileHeader }.Concat(saved.Select(id => id.ToString())));
            return saved;
        }

        /// <summary>Adds a new fabrication part for each id line of a stand-in job file.</summary>
        public static ISet<ElementId> LoadFromFabricationJob(Document doc, string filename)
        {
            RequireConfiguration(doc);
            ISet<ElementId> added = new HashSet<ElementId>();
            int nextId = doc.FabricationPartIds.Select(id => id.IntegerValue).DefaultIfEmpty(0).Max() + 1;
            foreach (string line in File.ReadLines(filename).Where(text => text.Trim().Length > 0 && !text.StartsWith("#")))
            {
                ElementId id = new ElementId(nextId++);
                doc.FabricationPartIds.Add(id);
                added.Add(id);
            }
            return added;
        }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document m_document;
        public DocumentChangedEventArgs(Document document) { m_document = document; }
        public Document GetDocument() => m_document;
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;

    public class ControlledApplication
    {
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public void RaiseDocumentChanged(Document document)
        {
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(document));
        }
    }
}
