using System;
using System.Drawing;
using System.Windows;
using Lantedor.Drawing;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Common.Proxy.EntityManagement.Entities;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.FileChache;
using Lantedor.Synergis.Windows.Data.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// CardholderPicturePagePresenter
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Cardholder)]
    public sealed class CardholderPicturePagePresenter : ConfigurationSubPagePresenter
    {
        // Dependancy Property

        /// <summary>
        /// Dependancy Property for decribe if Cardholder can modify its picture
        /// </summary>
        public static readonly DependencyProperty CanModifyPictureProperty =
            DependencyProperty.Register(
            "CanModifyPicture",
            typeof(Boolean),
            typeof(CardholderPicturePagePresenter),
            new UIPropertyMetadata(false)
            );

        /// <summary>
        /// Dependancy Property for the Cardholder
        /// </summary>
        public static readonly DependencyProperty CardholderProperty =
            DependencyProperty.Register(
            "Cardholder",
            typeof(IBOCardholder),
            typeof(CardholderPicturePagePresenter),
            new UIPropertyMetadata(null)
            );

        /// <summary>
        /// Dependancy Property for the picture
        /// </summary>
        public static readonly DependencyProperty PictureProperty =
            DependencyProperty.Register(
            "Picture",
            typeof(System.Windows.Media.Imaging.BitmapSource),
            typeof(CardholderPicturePagePresenter),
            new UIPropertyMetadata(null, OnPropertyPictureChanged)
            );

        /// <summary>
        /// Dependancy Property for the raw picture
        /// </summary>
        public static readonly DependencyProperty PictureRawProperty =
            DependencyProperty.Register(
            "PictureRaw",
            typeof(byte[]),
            typeof(CardholderPicturePagePresenter),
            new UIPropertyMetadata(null)
            );

        /// <summary>
        /// Created once per presenter and reused by every save that needs a bitmap conversion.
        /// </summary>
        private readonly Lantedor.Platform.Windows.Controls.Images.ImageConverterWithFeedback m_imgConverter;
        /// <summary>
        /// Set only by the Picture change callback, and only while Loaded with a cardholder
        /// present. Cleared after a load and after a save. SaveState writes or removes the picture
        /// only when this is true.
        /// </summary>
        private bool m_pictureHasChanged = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderPicturePagePresenter"/> class. 
        /// </summary>
        public CardholderPicturePagePresenter()
        {
            this.Name = TLanguage.GetString(Strings.LgCardholderPicturePage);
            this.Icon = ImageProvider.GetImageSource(Images.SmallImage.CardholderPicture);

            this.m_imgConverter = new Lantedor.Platform.Windows.Controls.Images.ImageConverterWithFeedback();
        }

        /// <summary>
        /// Describe if Cardholder can modify its picture
        /// </summary>
        public bool CanModifyPicture
        {
            get
            {
                return (bool)GetValue(CanModifyPictureProperty);
            }
            set
            {
                SetValue(CanModifyPictureProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Cardholder
        /// </summary>
        public IBOCardholder Cardholder
        {
            get
            {
                return (IBOCardholder)GetValue(CardholderProperty);
            }
            set
            {
                SetValue(CardholderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Picture
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource Picture
        {
            get
            {
                return (System.Windows.Media.Imaging.BitmapSource)GetValue(PictureProperty);
            }
            set
            {
                SetValue(PictureProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets PictureRaw
        /// </summary>
        public byte[] PictureRaw
        {
            get
            {
                return (byte[])GetValue(PictureRawProperty);
            }
            set
            {
                SetValue(PictureRawProperty, value);
            }
        }

        /// <summary>
        /// Defines the priority of the config subpage based on the entity type
        /// </summary>
        public override int Priority
        {
            get
            {
                return 200;
            }
        }

        /// <summary>
        /// MonitoredValidFlags property
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                return ValidFlags.Picture;
            }
        }

        /// <summary>
        /// Create the view
        /// </summary>
        /// <returns>
        /// The view of a cardholder picture page.
        /// </returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new CardholderPicturePage();
        }

        /// <summary>
        /// RefreshData
        /// </summary>
        public override void RefreshData()
        {
            try
            {
                // Uninitialized comes first so the Picture resets made during the reload are
                // ignored by the change callback, which acts only in Loaded. They are not taken as
                // user edits.
                State = ModelState.Uninitialized;

                SetEntity(EntityGuid);

                // The privilege alone is not enough. A cardholder that is synchronized and not an
                // Active Directory entity can't be edited, and a shared one only while Running.
                // For example, a privileged user with a shared cardholder that is not running gets
                // false.
                CanModifyPicture = Workspace.Privileges.HasPrivilege(Privilege.ModifyCardholderPicture);
                if (Cardholder != null)
                {
                    bool synchronized = (Cardholder.Synchronised && !Cardholder.IsActiveDirectoryEntity);
                    CanModifyPicture = CanModifyPicture && !synchronized && (!Cardholder.Shared || Cardholder.Running);
                }

                // Must follow SetEntity. If no entity was found, Cardholder keeps whatever value
                // it held before.
                LoadCardholderPicture();

                // Set last so that only changes made after loading mark the picture as changed.
                this.State = ModelState.Loaded;
            }
            catch
            {
                // Any failure leaves the page in Error rather than propagating. This includes the
                // empty-guid exception from SetEntity.
                this.State = ModelState.Error;
            }
        }

        /// <summary>
        /// Sets the entity.
        /// </summary>
        /// <param name="entityGuid">Guid of the entity for which we want to fills some informations</param>
        public void SetEntity(Guid entityGuid)
        {
            // RefreshData catches this and sets the Error state.
            if (entityGuid == Guid.Empty)
            {
                throw new NotSupportedException("No yet supported");
            }

            Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery query = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
            query.AddQuery(entityGuid, EntityType.Cardholder);
            this.Proxy.EntityManager.EntityQuery(query);

            IBOCardholder cardholder = this.Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(entityGuid);
            if (cardholder == null)
            {
                // No matching entity: the Cardholder property is left unchanged.
                return;
            }

            this.Cardholder = cardholder;
        }

        /// <summary>
        /// Called when the view requires to reset it state. It should reset all fields
        /// and return to the state it was before any modification.
        /// </summary>
        /// <param name="removeFromCache">If true, we ask the presenter to refresh the cache.</param>
        /// <returns>True for a successful reset; otherwise false.</returns>
        protected override bool ResetState(bool removeFromCache)
        {
            // Base reset first, then a full reload from the entity, which discards unsaved picture
            // edits. The result reflects the base reset only.
            bool resetResult = base.ResetState(removeFromCache);

            this.RefreshData();

            return resetResult;
        }

        /// <summary>
        /// Call when the view should save its state because it's changed.
        /// </summary>
        /// <param name="beforeUnloading">
        /// True if the view is being unloaded, false if it is just for saving data.
        /// </param>
        /// <returns>True if successful.</returns>
        protected override bool SaveState(bool beforeUnloading)
        {
            // Save cardholder picture
            if (this.m_pictureHasChanged)
            {
                // A null Picture after a change means the photo was cleared, so the else branch
                // removes it.
                if (this.Picture != null)
                {
                    try
                    {
                        // There are three save paths. Raw bytes are saved as loaded when
                        // KeepRawImage is on and bytes exist. KeepRawImage without bytes converts
                        // the bitmap unshrunk. Otherwise the picture is shrunk to the system
                        // limit.
                        if (Lantedor.Platform.Windows.Controls.Model.EntityModel.KeepRawImage && this.PictureRaw != null)
                        {
                            // NOTE: Save Picture in "original" format (only if the raw value is not null and we want to keep it raw)
                            this.Proxy.FileCacheManager.SetCardholderPicture(this.EntityGuid, this.PictureRaw);
                        }
                        else if (Lantedor.Platform.Windows.Controls.Model.EntityModel.KeepRawImage)
                        {
                            // NOTE: Save Picture in "original" format (convert first the bemap to a image because the server doesn't know BitampSorce objects)
                            // Convert only
                            Image rawPicture = m_imgConverter.ConvertBitmapImageToBitmap(this.Picture, true);
                            this.Proxy.FileCacheManager.SetCardholderPicture(this.EntityGuid, ref rawPicture);
                            rawPicture.Dispose();
                        }
                        else
                        {
                            // NOTE: We need to resize the picture if it's above the maximum system configuration value.
                            long maxImageFileSizeInKB = this.Proxy.EntityManager.SystemConfiguration.MaxImageFileSizeInKB;
                            // The limit is in KB and is converted to bytes: 500 KB gives 512000
                            // bytes. The last argument follows SavePictureAsJpeg.
                            System.Windows.Media.Imaging.BitmapSource resizedPicture = Lantedor.Drawing.DrawUtil.ImageResizerEngine.ShrinkImage(this.Picture, maxImageFileSizeInKB * 1024, true == Lantedor.Platform.Windows.Controls.Model.EntityModel.SavePictureAsJpeg);

                            // NOTE: Convert the buffer in bitmap so the server can create an image file.
                            Image pictureBitmap = m_imgConverter.ConvertBitmapImageToBitmap(resizedPicture, true == Lantedor.Platform.Windows.Controls.Model.EntityModel.SavePictureAsJpeg);
                            this.Proxy.FileCacheManager.SetCardholderPicture(this.EntityGuid, ref pictureBitmap);
                            pictureBitmap.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Conversion or upload failures are only logged. The flag is still cleared
                        // below and the base save still runs.
                        this.Logger.TraceWarning(ex, "CardholderPicturePagePresenter.SaveState >> Error while saving cardholder picture.");
                    }
                }
                else
                {
                    this.Proxy.FileCacheManager.RemoveCardholderPicture(this.EntityGuid);
                }

                // Cleared whether or not the write succeeded, so the same change is not saved
                // again on the next save.
                this.m_pictureHasChanged = false;
            }

            // The base save always runs, whether or not the picture changed.
            return base.SaveState(beforeUnloading);
        }

        private static void OnPropertyPictureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The dependency property callback is static, so it forwards to the owning presenter
            // instance.
            CardholderPicturePagePresenter presenter = d as CardholderPicturePagePresenter;
            if (presenter != null)
            {
                presenter.OnPropertyPictureChanged(e.OldValue as System.Windows.Media.Imaging.BitmapSource, e.NewValue as System.Windows.Media.Imaging.BitmapSource);
            }
        }

        private void OnPropertyPictureChanged(System.Windows.Media.Imaging.BitmapSource oldPicture, System.Windows.Media.Imaging.BitmapSource newPicture)
        {
            // Outside Loaded, Picture changes are ignored, so loading a picture is never counted
            // as an edit.
            if (this.State == ModelState.Loaded)
            {
                // Without a cardholder the page still reports a configuration change, but
                // SaveState will not write anything.
                if (this.Cardholder != null)
                {
                    this.m_pictureHasChanged = true;
                }
                this.FireConfigurationChanged();
            }
        }

        /// <summary>
        /// LoadCardholderPicture
        /// </summary>
        private void LoadCardholderPicture()
        {
            // Clear the pictures
            this.Picture = null;
            // Both are cleared first so a cardholder with no picture shows none and keeps no
            // earlier image.
            this.PictureRaw = null;

            if (this.Cardholder != null)
            {
                this.Picture = (System.Windows.Media.Imaging.BitmapSource)this.Cardholder.GetPicture();

                if (Lantedor.Platform.Windows.Controls.Model.EntityModel.KeepRawImage)
                {
                    // NOTE: -> Keep Picture in raw
                    Lantedor.Synergis.Common.Interfaces.FileChache.FileCacheInfo pictureFile = this.Proxy.FileCacheManager.GetFile(EntityGuid, this.Cardholder.Picture, FileCacheCategories.Photo);
                    // A missing cached file leaves PictureRaw null. A later save with KeepRawImage
                    // then converts the bitmap instead.
                    this.PictureRaw = (pictureFile != null) ? pictureFile.FileContents : null;
                }
            }

            // The loaded picture is the baseline, not a pending change.
            this.m_pictureHasChanged = false;
        }
    }
}
