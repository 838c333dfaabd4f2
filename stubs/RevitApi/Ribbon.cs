// A plain stand-in for the Revit API's ribbon types, not Autodesk's code: each keeps what it is
// given so that a host can list the panel. Nothing is drawn.
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType { Url }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; }
        public string Text { get; }
        public ContextualHelp ContextualHelp { get; private set; }
        public void SetContextualHelp(ContextualHelp help) { ContextualHelp = help; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        // Images are kept untyped, so that the ribbon types load where WPF is missing (Mono).
        internal object m_image, m_largeImage;
        protected ButtonData(string name, string text) : base(name, text) { }
        public ImageSource Image { get => (ImageSource)m_image; set => m_image = value; }
        public ImageSource LargeImage { get => (ImageSource)m_largeImage; set => m_largeImage = value; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data) { Name = data.Name; ItemText = data.Text; ContextualHelp = data.ContextualHelp; }
        public string Name { get; }
        public string ItemText { get; set; }
        public bool Enabled { get; set; } = true;
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ContextualHelp ContextualHelp { get; private set; }
        public void SetContextualHelp(ContextualHelp help) { ContextualHelp = help; }
    }

    public abstract class RibbonButton : RibbonItem
    {
        private object m_image, m_largeImage;
        protected RibbonButton(ButtonData data) : base(data) { m_image = data.m_image; m_largeImage = data.m_largeImage; }
        public ImageSource Image { get => (ImageSource)m_image; set => m_image = value; }
        public ImageSource LargeImage { get => (ImageSource)m_largeImage; set => m_largeImage = value; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data) { AssemblyName = data.AssemblyName; ClassName = data.ClassName; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> m_items = new List<PushButton>();
        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData data)
        {
            PushButton button = new PushButton(data);
            m_items.Add(button);
            return button;
        }

        /// <summary>A separator only divides the drawn list; nothing is kept for it.</summary>
        public void AddSeparator() { }

        public IList<PushButton> GetItems() => m_items;
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> m_items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData data)
        {
            RibbonItem item = data is PulldownButtonData pulldown ? new PulldownButton(pulldown)
                : (RibbonItem)new PushButton((PushButtonData)data);
            m_items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => m_items;
    }
}
