using System;
using System.IO;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Controls.SurfaceEditor.Badge
{
    /// <summary>
    /// The surface a badge design is drawn on and printed from: it loads the badge's elements, saves them back into
    /// the badge, and prints them (for the cardholder and credential given) on a page of the badge's size.
    /// </summary>
    public class BadgeDesigner : Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor, IDisposable
    {
        private bool m_isDirty;

        public BadgeDesigner()
        {
            Width = 324;
            Height = 204;
        }

        public event EventHandler IsDirtyChanged;

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The badge design shown; <see cref="Load"/> shows its elements.</summary>
        public IBOBadge Badge { get; set; }

        /// <summary>The credential (and through it the cardholder) the badge is printed for; null for a blank badge.</summary>
        public object Credential { get; set; }

        public bool IsEditable { get; set; } = true;

        public bool IsDirty
        {
            get { return m_isDirty; }
            private set
            {
                if (m_isDirty == value)
                    return;
                m_isDirty = value;
                IsDirtyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Prints for this credential and its cardholder.</summary>
        public void SetCardholderAndCredential(object credential)
        {
            Credential = credential;
        }

        /// <summary>Shows the badge's elements (none for a blank badge).</summary>
        public void Load()
        {
            Children.Clear();
            string design = Badge?.Design;
            if (!string.IsNullOrEmpty(design) && XamlReader.Parse(design) is Panel saved)
            {
                while (saved.Children.Count > 0)
                {
                    UIElement element = saved.Children[0];
                    saved.Children.RemoveAt(0);
                    Children.Add(element);
                }
            }
            IsDirty = false;
        }

        /// <summary>Writes the elements into the badge (saved to the directory by the page that holds the badge).</summary>
        public void Save()
        {
            if (Badge == null)
                return;
            Badge.Design = SaveElements();
            IsDirty = false;
        }

        /// <summary>A one-page document of the badge's size holding a copy of its elements.</summary>
        public FixedDocument GetDocument()
        {
            var page = new FixedPage { Width = Width, Height = Height };
            if (XamlReader.Parse(SaveElements()) is Panel copy)
                page.Children.Add(copy);
            var content = new PageContent();
            ((IAddChild)content).AddChild(page);
            var document = new FixedDocument();
            document.DocumentPaginator.PageSize = new Size(Width, Height);
            document.Pages.Add(content);
            return document;
        }

        /// <summary>Prints the badge on the queue given.</summary>
        public void Print(PrintDialog printDialog, PrintQueue printQueue)
        {
            if (printQueue != null)
                printDialog.PrintQueue = printQueue;
            printDialog.PrintDocument(GetDocument().DocumentPaginator, Badge?.Name ?? "Badge");
        }

        public void Dispose()
        {
            Children.Clear();
            Workspace = null;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            IsDirty = true;
        }

        private string SaveElements()
        {
            var panel = new Canvas { Width = Width, Height = Height };
            foreach (UIElement element in Children)
            {
                string xaml = XamlWriter.Save(element);
                panel.Children.Add((UIElement)XamlReader.Parse(xaml));
            }
            return XamlWriter.Save(panel);
        }
    }
}
