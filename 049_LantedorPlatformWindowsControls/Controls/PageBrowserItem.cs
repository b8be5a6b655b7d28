// Written from its callers in 049 (CardholderViewPartitionItem).
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Browser item whose children are fetched one page at a time; the next page is asked for
    /// while <see cref="CanShowMore"/> is true.
    /// </summary>
    public class PageBrowserItem : BrowserItem
    {
        /// <summary>
        /// The number of children fetched per page.
        /// </summary>
        public const int DefaultPageSize = 100;

        /// <summary>
        /// Identifies the <see cref="CanShowMore"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanShowMoreProperty =
            DependencyProperty.Register("CanShowMore", typeof(bool), typeof(PageBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="PageBrowserItem"/> class.
        /// </summary>
        public PageBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity)
            : base(workspace, presenter, boEntity)
        {
            CurrentPage = 1;
            PageSize = DefaultPageSize;
            Children.Add(Empty);
        }

        /// <summary>
        /// Gets or sets the 1-based number of the page to fetch next.
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Gets or sets the number of children per page.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether more pages remain to be fetched.
        /// </summary>
        public bool CanShowMore
        {
            get => (bool)GetValue(CanShowMoreProperty);
            set => SetValue(CanShowMoreProperty, value);
        }

        /// <summary>
        /// Fetches the first page.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            CurrentPage = 1;
            return QueryCurrentPageAsync();
        }

        /// <summary>
        /// Fetches the page <see cref="CurrentPage"/> and returns the ids it holds; sets
        /// <see cref="CanShowMore"/>. The base item has no paged source and returns the entity's
        /// children at once.
        /// </summary>
        protected virtual IEnumerator<IContinuation> QueryCurrentPageAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var children = new List<Guid>();
            if (m_boEntity != null && Presenter?.Provider != null)
            {
                children.AddRange(Presenter.Provider.GetChildren(m_boEntity));
            }

            yield return DispatcherContinuation.Switch(Dispatcher);
            CanShowMore = false;

            yield return new CallFlowReturn(children);
        }
    }
}
