namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Windows;
    using Lantedor.Platform.Interfaces.ContextualActions;


    #endregion

    /// <summary>
    /// Defines the context in which a contextual action is being used.
    /// </summary>
    public abstract class ContextualActionContext : IContextualActionContext
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="ContextualActionContext"/> class.
        /// </summary>
        /// <param name="target">The target element.</param>
        protected ContextualActionContext(UIElement target)
        {
            // The target is kept for the context's lifetime and may be null, since it is not
            // checked.
            Target = target;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the unique identifier of the context.
        /// </summary>
        public abstract Guid Id { get; }

        /// <summary>
        /// Gets the target UI element.
        /// </summary>
        public UIElement Target { get; private set; }

        #endregion
    }
}
