// Written from its subclass in 048 (TileLayout).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Windows.Data.Layouts
{
    /// <summary>A page laid out in fields (the tiles of a monitoring page), with its selector pane; it reports changes.</summary>
    public abstract class FieldLayout : PageLayoutBase
    {
        public static readonly DependencyProperty SelectorPaneWidthProperty =
            DependencyProperty.Register("SelectorPaneWidth", typeof(double), typeof(FieldLayout), new PropertyMetadata(250d));

        /// <summary>Raised when a command that ran on the page is to be repeated on the workstations that follow it.</summary>
        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

        /// <summary>Raised when a field of the page changed (its content, selection, tracking).</summary>
        public event EventHandler<ModifiedEventArgs> Modified;

        public double SelectorPaneWidth
        {
            get { return (double)GetValue(SelectorPaneWidthProperty); }
            set { SetValue(SelectorPaneWidthProperty, value); }
        }

        /// <summary>The result columns the page was last laid out with, in their order and visibility (039's management pages); null until set.</summary>
        public IList<IField> ResultFields { get; private set; }

        /// <summary>The sort of the page's result, with <see cref="ResultFields"/>.</summary>
        public IList<SortDescription> ResultSortDescriptions { get; private set; }

        /// <summary>Keeps the result columns and sort the user set, for the page to be saved with.</summary>
        public void UpdateFields(IEnumerable<IField> fields, IEnumerable<SortDescription> sortDescriptions)
        {
            ResultFields = fields == null ? null : new List<IField>(fields);
            ResultSortDescriptions = sortDescriptions == null ? null : new List<SortDescription>(sortDescriptions);
            IsDirty = true;
        }

        /// <summary>The entities the page's fields will show, to load ahead.</summary>
        public virtual ICollection<PrefetchQueryData> Prefetch()
        {
            return new List<PrefetchQueryData>();
        }

        protected void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            CommandExecuted?.Invoke(sender, e);
        }

        protected void OnModified(object sender, ModifiedEventArgs e)
        {
            Modified?.Invoke(sender, e);
        }

        /// <summary>The page itself in a content control: the application's data template for the page's type draws it.</summary>
        protected override UIElement CreateView()
        {
            return new System.Windows.Controls.ContentControl { Content = this };
        }
    }
}
