using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Windows.Data.Extensions
{
   /// <summary>
   /// Extension element that goes in the Extensions.xml configuration file
   /// </summary>
   [Serializable]
   [XmlRoot("Extension")]
   public class ToolsMenuExtension
   {
      #region Private Members

      /// <summary>
      /// Cached after the first successful decode; a failure leaves it null, so the next read tries
      /// again.
      /// </summary>
      private ImageSource m_iconSource;
      private Size m_iconSize = new Size(16, 16);

      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="ToolsMenuExtension"/> class.
      /// </summary>
      public ToolsMenuExtension()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ToolsMenuExtension"/> class.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <param name="fileName">Path to the executable file</param>
      public ToolsMenuExtension(string name, string fileName)
         : this(name, fileName, null, null)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ToolsMenuExtension"/> class.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <param name="fileName">Path to the executable file</param>
      /// <param name="arguments">The arguments.</param>
      public ToolsMenuExtension(string name, string fileName, string arguments)
         : this(name, fileName, arguments, null)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="ToolsMenuExtension"/> class.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <param name="fileName">Path to the executable file</param>
      /// <param name="arguments">The arguments.</param>
      /// <param name="icon">The icon.</param>
      public ToolsMenuExtension(string name, string fileName, string arguments, string icon)
      {
         Name = name;
         FileName = fileName;
         Arguments = arguments;
         Icon = icon;
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets the adapted arguments (after substituion of keywords)
      /// </summary>      
      [XmlIgnore]
      public string AdaptedArguments { get; private set; }

      /// <summary>
      /// Gets the adapted file name (after substition of keywords)
      /// </summary>     
      [XmlIgnore]
      public string AdaptedFileName { get; private set; }

      /// <summary>
      /// Gets the adapted icon path (after substitution of keywords)
      /// </summary>
      [XmlIgnore]
      public string AdaptedIcon { get; private set; }

      /// <summary>
      /// Gets or sets the name of the extension
      /// </summary>      
      [XmlElement("Name")]
      public string Name { get; set; }

      /// <summary>
      /// Gets or sets the path to the executable file
      /// </summary>       
      [XmlElement("FileName")]
      public string FileName { get; set; }

      /// <summary>
      /// Gets or sets the arguments.
      /// </summary>      
      [XmlElement("Arguments")]
      public string Arguments { get; set; }

      /// <summary>
      /// Gets or sets the icon.
      /// </summary>      
      [XmlElement("Icon")]
      public string Icon { get; set; }

      /// <summary>
      /// Gets the icon source.
      /// </summary>
      [XmlIgnore]
      public ImageSource IconSource
      {
         get
         {
            if (m_iconSource == null)
            {
               try
               {
                  // Nothing is decoded while Name is empty.
                  if (!IsValid)
                  {
                     return null;
                  }
                  BitmapDecoder iconDecoder = null;

                  // An explicit Icon takes priority over the icon embedded in the executable.
                  // AdaptedIcon must be an absolute URI, otherwise new Uri throws and the catch
                  // leaves the icon null.
                  if (!string.IsNullOrEmpty(AdaptedIcon))
                  {
                     iconDecoder = BitmapDecoder.Create(new Uri(AdaptedIcon), BitmapCreateOptions.None, BitmapCacheOption.Default);
                  }
                  else if (File.Exists(AdaptedFileName))
                  {
                     List<System.Drawing.Icon> icons = Lantedor.Windows.Data.IconHelper.IconHelper.ExtractAllIcons(AdaptedFileName);

                     if (icons.Count > 0)
                     {
                        // The stream is not disposed because the decoder may read from it later.
                        MemoryStream ms = new MemoryStream();
                        icons[0].Save(ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        iconDecoder = new IconBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
                     }
                  }

                  if (iconDecoder != null)
                  {
                     BitmapFrame frame = null;

                     // Find the highest resolution image
                     foreach (var subImage in iconDecoder.Frames)
                     {
                        // Picks the tallest frame; on a tie the first frame of that height wins.
                        if (frame == null || subImage.PixelHeight > frame.PixelHeight)
                        {
                           frame = subImage;
                        }
                     }

                     if (frame != null)
                     {
                        // If there is no image available for our size, we can then get
                        // the image that was designed for a bigger [Windows Display Concept] environment.
                        // Doing that, we can then be sure that the image will not
                        // look bad when (down)scaled for the new resolution.

                        // For example [DPI = 96], then we want an image of resolution 48 but none are available,
                        // what's left is a version of our image at 16, 24, 32, 64 DPI ...
                        // We will use the one at 64 because it was generated/designed for higher resolution.
                        foreach (var subImage in iconDecoder.Frames)
                        {
                           // Keeps the largest frame only if no other frame has a higher vertical
                           // DPI; the first frame with the highest DpiY wins, whatever its size.
                           if (subImage != null && subImage.DpiY > frame.DpiY)
                           {
                              frame = subImage;
                           }
                        }
                     }

                     if (frame != null)
                     {
                        m_iconSource = frame;
                     }
                  }
               }
               catch
               {

               }
            }

            return m_iconSource;
         }
      }

      /// <summary>
      /// Gets or sets the requested IconSize to display
      /// </summary>
      [XmlIgnore]
      public System.Windows.Size IconSize
      {
         get { return m_iconSize; }
         set { m_iconSize = value; }
      }

      /// <summary>
      /// Gets if the extension is valid or not
      /// </summary>
      [XmlIgnore]
      public bool IsValid
      {
         get
         {
            // Only Name decides validity; an empty FileName still counts as valid.
            if (string.IsNullOrEmpty(Name))
            {
               return false;
            }

            return true;
         }
      }

      /// <summary>
      /// Gets the workspace.
      /// </summary>
      /// <value>The workspace.</value>
      [XmlIgnore]
      public IWorkspace Workspace
      {
         get;
         private set;
      }

      #endregion

      #region Methods

      /// <summary>
      /// Initialize ToolsMenuExtension with the right workspace and parametes keywords.
      /// </summary>
      /// <param name="workspace">The workspace to provide login, culture and user informations for the parameters keywords.</param>
      public void Initialize(IWorkspace workspace)
      {
         Workspace = workspace;

         AdaptedFileName = Adapt(workspace, FileName);
         AdaptedArguments = Adapt(workspace, Arguments);
         AdaptedIcon = Adapt(workspace, Icon);
      }

      /// <summary>
      /// Starts the extension's executable with its adapted arguments.
      /// </summary>
      /// <returns></returns>
      public bool Execute()
      {
         try
         {
            // Placeholders are filled in again at launch, so login details that changed after
            // Initialize are used.
            AdaptedArguments = Adapt(Workspace, Arguments);
            AdaptedFileName = Adapt(Workspace, FileName);

            // Process.Start returns null when an existing process was reused, so that case reports
            // false.
            ProcessStartInfo startInfo = new ProcessStartInfo(AdaptedFileName, AdaptedArguments);
            var process = Process.Start(startInfo);
            return process != null;
         }
         catch
         {
            return false;
         }
      }

      #region Helper Methods

      private string Adapt(IWorkspace workspace, string path)
      {
         string fullpath = PathHelper.BuildFullPath(path);

         // Substitution happens only when a workspace is given and the path contains a percent
         // sign.
         if (workspace != null && !string.IsNullOrEmpty(fullpath) && fullpath.Contains("%"))
         {
            // Keys are replaced in the order they were added. %DirectoryPort% is never hit by the
            // shorter %Directory%, because the earlier key needs its closing percent sign right
            // after "Directory". A null username replaces the text with an empty string.
            var adaptDictionary = new Dictionary<string, Func<IWorkspace, string>>();
            adaptDictionary.Add("%Directory%", RetrieveDirectory);
            adaptDictionary.Add("%DirectoryPort%", RetrieveDirectoryPort);
            adaptDictionary.Add("%Username%", RetrieveUsername);

            foreach (var pair in adaptDictionary)
            {
               fullpath = fullpath.Replace(pair.Key, pair.Value.Invoke(workspace));
            }
         }
         return fullpath;
      }

      private string RetrieveDirectory(IWorkspace workspace)
      {
         return workspace.Proxy.Login.ActualDirectoryEndpoint;
      }

      private string RetrieveDirectoryPort(IWorkspace workspace)
      {
         return workspace.Proxy.Login.DirectoryPort.ToString();
      }

      private string RetrieveUsername(IWorkspace workspace)
      {
         string username = null;
         var creds = workspace.Proxy.Login.UserCredentials;
         if (creds != null)
         {
            username = creds.TryGetUsername();
         }
         return username;
      }

      #endregion

      #endregion
   }
}
