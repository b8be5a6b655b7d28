using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace.Engine.Settings;

namespace Lantedor.Platform.Windows.Controls.Tools.Categories
{
    /// <summary>
    /// Use this class to organize tools in your designer.
    /// </summary>
    [ContentProperty("Tools")]
    public class DesignerToolCategory : ContentControl
    {
        /// <summary>
        /// Identifies the Title property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DesignerToolCategory));

        /// <summary>
        /// Makes the theme style keyed to this type apply instead of the ContentControl style.
        /// </summary>
        static DesignerToolCategory()
        {
            // Set the theme key for the control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerToolCategory), new FrameworkPropertyMetadata(typeof(DesignerToolCategory)));
        }

        /// <summary>
        /// Title of the category.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Tools in the category.
        /// </summary>
        public ObservableCollection<DesignerTool> Tools
        {
            // Read-only collection. Because of ContentProperty, tools written as XAML children are
            // added here.
            get { return m_tools; }
        }

        /// <summary>
        /// The designer.
        /// </summary>
        protected Designer Designer { get; private set; }

        /// <summary>
        /// The workspace.
        /// </summary>
        protected IWorkspace Workspace { get; private set; }

        private readonly ObservableCollection<DesignerTool> m_tools = new ObservableCollection<DesignerTool>();

        private readonly List<object> m_logicalTools = new List<object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerToolCategory"/> class.
        /// </summary>
        public DesignerToolCategory()
        {
            // Tools are kept as logical children so inherited values and resource lookups reach
            // them.
            Tools.CollectionChanged += OnToolsCollectionChanged;
        }

        /// <summary>
        /// Dispose the state of this item.
        /// </summary>
        public void Dispose()
        {
            // Do nothing
        }

        private void OnToolsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset change the logical children.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object o in e.NewItems)
                {
                    AddLogicalChild(o);
                    m_logicalTools.Add(o);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object o in e.OldItems)
                {
                    RemoveLogicalChild(o);
                    m_logicalTools.Remove(o);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset from Clear carries no OldItems, so the items to remove are taken from
                // the tools added as logical children instead.
                foreach (object o in m_logicalTools)
                {
                    RemoveLogicalChild(o);
                }
                m_logicalTools.Clear();
            }
        }

        /// <summary>
        /// Initializes this category.
        /// </summary>
        /// <param name="workspace">The Security Center workspace.</param>
        /// <param name="designer">The designer using this tool.</param>
        public void Initialize(IWorkspace workspace, Designer designer)
        {
            // Only stores the values. Designer and Workspace stay null until this is called.
            Workspace = workspace;
            Designer = designer;
        }
    }
}
