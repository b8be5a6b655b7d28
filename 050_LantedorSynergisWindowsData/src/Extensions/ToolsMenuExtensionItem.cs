/*
 * Adapts a ToolsMenuExtension into a home item. The extension's name is the only search field, its
 * icon is shown as the home icon, and running the item calls the extension's Execute. The item's
 * id is a Guid taken from a hash of the extension's FileName, computed on first read and then
 * cached. Initialize only stores the workspace and does not initialize the wrapped extension.
 */
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Synergis.Windows.Data.Extensions
{
   public sealed class ToolsMenuExtensionItem : DependencyObject,
      IWorkspaceExtension,
      IHomeItem
   {
      #region Private Members

      private readonly ToolsMenuExtension m_extension;
      /// <summary>
      /// Cached home id; Guid.Empty means it has not been computed yet.
      /// </summary>
      private Guid m_guid;

      #endregion

      #region Properties

      public System.Collections.Generic.List<string> Fields
      {
         get
         {
            // A new one-element list is built on each read, so callers may change it freely.
            return new System.Collections.Generic.List<string>(
               new string[]
               {
                  m_extension.Name
               });
         }
      }

      public string HomeGroup { get; set; }

      public string HomeHierarchy
      {
         get { return string.Empty; }
      }

      public ImageSource HomeIcon
      {
         get { return m_extension.IconSource; }
      }

      public Guid HomeId
      {
         get
         {
            // An empty or null FileName leaves the id at Guid.Empty, so every later read checks
            // again.
            if (m_guid == Guid.Empty)
            {
               if (m_extension != null && !string.IsNullOrEmpty(m_extension.FileName))
               {
                  m_guid = FileNameToGuid(m_extension.FileName);
               }
               else
               {
                  m_guid = Guid.Empty;
               }
            }

            return m_guid;
         }
      }

      public List<IHomeSubItem> HomeSubItems
      {
         // No sub-items are ever offered, so Execute(IHomeSubItem) always receives an item this
         // class did not create.
         get { return new List<IHomeSubItem>(); }
      }

      public TechnologyType HomeTechnology
      {
         get { return TechnologyType.Automatic; }
      }

      /// <summary>
      /// Indicates whether this instance is favorite.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance is favorite; otherwise, <c>false</c>.
      /// </value>
      public bool IsFavorite
      {
         // Backed by IsFavoriteProperty, which defaults to false.
         get { return (bool)GetValue(IsFavoriteProperty); }
         set { SetValue(IsFavoriteProperty, value); }
      }

      public bool IsValid
      {
         // True only when the extension's Name is non-empty.
         get { return m_extension.IsValid; }
      }

      /// <summary>
      /// Gets or sets the search relevance.
      /// </summary>
      public int SearchRelevance
      {
         get; set;
      }

      /// <summary>
      /// Gets the workspace.
      /// </summary>
      /// <value>The workspace.</value>
      public IWorkspace Workspace
      {
         get;
         private set;
      }

      #endregion

      #region Constructors

      public ToolsMenuExtensionItem(ToolsMenuExtension extension)
      {
         m_extension = extension;
      }

      #endregion

      #region Methods

      public void Initialize(IWorkspace workspace)
      {
         if (workspace == null)
         {
            throw new ArgumentNullException("workspace");
         }

         Workspace = workspace;
      }

      public bool Execute()
      {
         // The extension's success flag is discarded; this method returns false either way.
         m_extension.Execute();
         return false;
      }

      public bool Execute(IHomeSubItem subItem)
      {
         // The sub-item is ignored and the call behaves like Execute().
         return Execute();
      }

      #region Helper Methods

      private static Guid FileNameToGuid(string fileName)
      {
         // SHA-1 yields 20 bytes and Array.Resize keeps the first 16, which is the size a Guid
         // needs. The same path always gives the same id, but the match is case-sensitive, so
         // "Tool.exe" and "tool.exe" give different ids.
         byte[] bytes = UTF8Encoding.UTF8.GetBytes(fileName);
         byte[] hash = new SHA1CryptoServiceProvider().ComputeHash(bytes);

         Array.Resize(ref hash, 16);

         return new Guid(hash);
      }

      #endregion

      #endregion

      /// <summary>
      /// Favorite dependency property
      /// </summary>
      public static readonly DependencyProperty IsFavoriteProperty =
          DependencyProperty.Register(
              "IsFavorite", typeof(bool), typeof(ToolsMenuExtensionItem), new PropertyMetadata(false));
   }
}
