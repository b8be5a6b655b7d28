#region

using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Sentinel.Common.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;

#endregion

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    #region

    // ReSharper disable UnusedMember.Global

    #endregion

    /// <summary>
    /// Object of category tree.
    /// </summary>
    public class CategoryDrillDownTreeNode : DrillDownTreeNode
    {
        #region Static constructor

        /// <summary>
        /// Initializes static members of the <see cref="CategoryDrillDownTreeNode"/> class.
        /// </summary>
        static CategoryDrillDownTreeNode()
        {
            var defaultStyle = Application.Current.Resources[typeof(TreeViewItem)] as Style;

            if (defaultStyle != null)
            {
                // This Add has no Contains guard, so it throws if the key is already registered.
                Style containerStyle = new Style(typeof(CategoryDrillDownTreeNode), defaultStyle);
                Application.Current.Resources.Add(typeof(CategoryDrillDownTreeNode), containerStyle);
            }
        }

        #endregion

        #region Fields

        private readonly EntityType m_eEntityType;
        private readonly bool m_fCanInsertChildren;
        private readonly Guid m_guidCategory;
        /// <summary>
        /// Starts empty, and callers fill it through EntityTypeFilter.
        /// </summary>
        private readonly ObservableCollection<EntityType> m_colEntityTypeFilter = new ObservableCollection<EntityType>();
        private bool m_fCategoryPopulated;
        private WaitCallback m_threadCallback;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets a value indicating whether can insert children.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can insert children; otherwise, <c>false</c>.
        /// </value>
        public bool CanInsertChildren
        {
            get
            {
                return m_fCanInsertChildren;
            }
        }

        /// <summary>
        /// Gets the category id.
        /// </summary>
        /// <value>The category id.</value>
        public Guid Category
        {
            get
            {
                return m_guidCategory;
            }
        }

        /// <summary>
        /// Gets the type of the category.
        /// </summary>
        /// <value>The type of the category.</value>
        public EntityType CategoryType
        {
            get
            {
                return m_eEntityType;
            }
        }

        /// <summary>
        /// Gets the entity type filter.
        /// </summary>
        /// <value>The entity type filter.</value>
        public Collection<EntityType> EntityTypeFilter
        {
            get
            {
                return m_colEntityTypeFilter;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [category populated].
        /// </summary>
        /// <value><c>true</c> if [category populated]; otherwise, <c>false</c>.</value>
        public bool IsCategoryPopulated
        {
            get
            {
                return m_fCategoryPopulated;
            }
            set
            {
                // Once set to true it cannot be reset, because assigning false leaves the flag as
                // it is.
                m_fCategoryPopulated |= value;
            }
        }

        /// <summary>
        /// Gets or sets the thread proc.
        /// </summary>
        /// <value>The thread proc.</value>
        public WaitCallback ThreadProc
        {
            get
            {
                return m_threadCallback;
            }
            set
            {
                m_threadCallback = value;
            }
        }

        #endregion

        #region Constructor

        private CategoryDrillDownTreeNode(string sText, bool fCanInsertChildren)
            : base(false)
        {
            Text = sText;
            m_fCategoryPopulated = false;
            m_fCanInsertChildren = fCanInsertChildren;
            // Each node gets a fresh random identifier, so Category is unique per instance and is
            // not stable across runs.
            m_guidCategory = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryDrillDownTreeNode"/> class.
        /// </summary>
        /// <param name="eType">The type.</param>
        /// <param name="fCanInsertChildren">If can insert children.</param>
        public CategoryDrillDownTreeNode(EntityType eType, bool fCanInsertChildren)
            : this((string)null, eType, fCanInsertChildren)
        {
            EntityTypeDefinition definition = GlobalTypes.GetEntityDefinition(eType);
            Text = TLanguage.GetString(definition.PluralNameUpperCaseResourceID);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryDrillDownTreeNode"/> class.
        /// </summary>
        /// <param name="sText">The text.</param>
        /// <param name="eType">The type.</param>
        /// <param name="fCanInsertChildren">If can insert children.</param>
        public CategoryDrillDownTreeNode(string sText, EntityType eType, bool fCanInsertChildren)
            : this(sText, fCanInsertChildren)
        {
            m_eEntityType = eType;
            Icon = ImageProvider.GetImageSource(eType.GetSmallImage());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryDrillDownTreeNode"/> class.
        /// </summary>
        /// <param name="sText">The text.</param>
        /// <param name="image">The image.</param>
        /// <param name="fCanInsertChildren">If can insert children.</param>
        public CategoryDrillDownTreeNode(string sText, Images.SmallImage image, bool fCanInsertChildren)
            : this(sText, fCanInsertChildren)
        {
            // Nodes built from an image have no entity type.
            m_eEntityType = EntityType.None;
            Icon = ImageProvider.GetImageSource(image);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Removes the specified drill down tree node.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node.</param>
        public void Remove(IDrillDownTreeNode drillDownTreeNode)
        {
            // Removing a node that is not a child does nothing.
            if (Items != null && Items.Count > 0 && Items.Contains(drillDownTreeNode))
            {
                Items.Remove(drillDownTreeNode);

                // When the last child goes, an empty placeholder node is added so that the
                // category never shows with no items.
                if (Items.Count == 0)
                {
                    Items.Add(new EmptyDrillDownTreeNode());
                }
            }
        }

        #endregion
    }
}
