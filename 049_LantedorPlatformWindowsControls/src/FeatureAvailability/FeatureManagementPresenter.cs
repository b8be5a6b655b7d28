/*
 * Keeps a sortable list of feature entries whose check states mirror the
 * FeatureAvailabilityManager singleton, for binding in a feature management view. LoadFeatures
 * rebuilds the list. GetFeatures reflects over the fields of FeaturesGuid, reads each field's
 * FeatureAttributes and builds root features with their children attached. Extra hidden entries
 * may then be appended, and the list is sorted by name. ChangeAvailability propagates a check
 * change between a root and its children and writes every change to the manager. The nested
 * Feature type is a DependencyObject so its properties can be bound; its constructors either read
 * availability from the manager or push an initial value into it.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls;
using Lantedor.Synergis.Common.Config.Privileges;

#endregion

namespace Lantedor.Platform.Windows.Controls.FeatureAvailability
{
    #region

    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Global

    #endregion

    /// <summary>
    /// Presenter for FeatureManagement.
    /// </summary>
    public class FeatureManagementPresenter : DependencyObject
    {
        #region Fields

        /// <summary>
        /// Only this presenter adds to, clears or sorts this collection; outside code sees it
        /// through the read-only FeatureList wrapper.
        /// </summary>
        private readonly SortableObservableCollection<Feature> m_featureList = new SortableObservableCollection<Feature>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets a read-only FeatureList.
        /// </summary>
        /// <value>The Features list.</value>
        public ReadOnlyObservableCollection<Feature> FeatureList
        {
            get
            {
                // Each get returns a new wrapper over the same list, so changes to m_featureList
                // are visible through it, but two calls never return the same instance.
                return new ReadOnlyObservableCollection<Feature>(m_featureList);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to load hidden features.
        /// </summary>
        /// <value>
        /// <c>true</c> if [load hidden features]; otherwise, <c>false</c>.
        /// </value>
        public bool LoadHiddenFeatures
        {
            // Read only by LoadFeatures, and only when it is not initializing to defaults.
            get;
            set;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Changes the availability.
        /// </summary>
        /// <param name="featureGuid">The feature unique identifier.</param>
        /// <param name="isAvailable">if set to <c>true</c> [is available].</param>
        public void ChangeAvailability(Guid featureGuid, bool isAvailable)
        {
            // Only root entries and their direct Children are visited, so propagation covers one
            // level of nesting.
            foreach (var rootFeatureNode in m_featureList)
            {
                // Turning a root off turns each of its children off in the manager and unchecks
                // them.
                if (!isAvailable && rootFeatureNode.FeatureGuid == featureGuid && rootFeatureNode.Children.Count > 0)
                {
                    foreach (var feature in rootFeatureNode.Children)
                    {
                        FeatureAvailabilityManager.Instance.ChangeAvailability(feature.FeatureGuid, false);
                        feature.IsChecked = false;
                    }
                }

                // Turning a feature on takes two passes per root that has children: first the
                // root's children, then the root itself.
                if (isAvailable && rootFeatureNode.Children.Count > 0)
                {
                    foreach (var feature in rootFeatureNode.Children)
                    {
                        // Case when parent is changing is automatically
                        if (rootFeatureNode.IsChecked && rootFeatureNode.FeatureGuid == featureGuid)
                        {
                            // Allow user to uncheck every child. Changing root parent will always check every child.
                            FeatureAvailabilityManager.Instance.ChangeAvailability(feature.FeatureGuid, true);
                            // This runs only when the target is this root and the root's IsChecked
                            // is already true at call time. In that case each child is made
                            // available and checked again.
                            feature.IsChecked = true;
                        }
                    }

                    // If the target is a child of this root, the root is made available and
                    // checked, so a checked child is never left under an unchecked root.
                    // Unchecking a child does not touch its root.
                    foreach (var feature in rootFeatureNode.Children)
                    {
                        if (feature.FeatureGuid == featureGuid)
                        {
                            FeatureAvailabilityManager.Instance.ChangeAvailability(rootFeatureNode.FeatureGuid, true);
                            rootFeatureNode.IsChecked = true;
                        }
                    }
                }
            }

            // The target itself is written last, after propagation, and this also happens for a
            // GUID that matches no listed entry.
            FeatureAvailabilityManager.Instance.ChangeAvailability(featureGuid, isAvailable);
        }

        /// <summary>
        /// Loads the features.
        /// </summary>
        /// <param name="shouldInitializeToDefault">if set to <c>true</c> [should initialize to default].</param>
        public void LoadFeatures(bool shouldInitializeToDefault)
        {
            // Default values are applied only when the caller asks for them and the manager
            // reports this fixed GUID as available; otherwise entries reflect the current
            // availability.
            GetFeatures(shouldInitializeToDefault && FeatureAvailabilityManager.Instance.IsAvailable("10402F15-FA8C-4274-B81E-515B393A04FE"));

            // Hidden entries are added only in normal (non-default) loading. They use raw,
            // unlocalized names, an empty description and fixed GUIDs, and take their check state
            // from current availability through the four-argument constructor. They are not
            // checked against the entries GetFeatures already added.
            if (!shouldInitializeToDefault && LoadHiddenFeatures)
            {
                m_featureList.Add(new Feature("AdvanceSearch", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Magnifier_454), new Guid("CCAE7CF2-F837-4CDD-85E9-4DE1EF55FCA9")));

                m_featureList.Add(new Feature("NetworkInterfaceConfiguration", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.AppInfo_Network_313), new Guid("9DE81582-7A8F-4C4F-AF7A-9D44B947C502")));

                m_featureList.Add(new Feature("ViewApplications", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Globe_AppInfo_Blue_20), new Guid("5CBCA5EB-5E4F-4C04-A5DD-B459CFB50F7B")));

                m_featureList.Add(new Feature("ViewRoles", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Briefcase_Yellow_464), new Guid("7F81A431-EEA7-4392-BBD7-1601C2BBCD8B")));

                m_featureList.Add(new Feature("ViewSchedules", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Calendar_450), new Guid("22FF6D50-71BF-4E32-8961-904AAB1A02AF")));

                m_featureList.Add(new Feature("ViewNetworks", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Diagram_Network_313), new Guid("923DE1DD-E5EF-4396-9F03-9B7E7ED55352")));

                m_featureList.Add(new Feature("ViewLicenseInformations", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Signature_Delegation), new Guid("8501AB32-4592-4170-9E93-465C90955DF8")));

                m_featureList.Add(new Feature("VideoAnalytics", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Magnifier_454), new Guid("8F3D8354-C176-4E10-95CC-6A473C860875")));

                m_featureList.Add(new Feature("CameraBlocking", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Camera_Blocked), new Guid("B9D54698-EF67-42E4-BBAB-16A4409DE9E4")));

                m_featureList.Add(new Feature("ArchivingEvents", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Tag_1_459), new Guid("80446DDB-1A73-4A36-B272-5B48691981D7")));

                m_featureList.Add(new Feature("PlaybackSourceSelection", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Controls_352), new Guid("DA59FB01-D840-4505-9290-4984B137821C")));

                m_featureList.Add(new Feature("Fast access control", "",
                    ImageProvider.GetImageUriString(Images.SmallImage.Unlock_373), new Guid("0210E4CE-0C47-4E7F-A20A-0872D443A00B")));
            }

            // Sorting by display name interleaves hidden and localized entries. Only the top level
            // is sorted; children keep the order in which they were found.
            m_featureList.Sort(c => c.Name, ListSortDirection.Ascending);
        }

        /// <summary>
        /// Rebuilds the root list from the attributed fields of FeaturesGuid. When
        /// isApplianceDefault is true, each generated feature writes its initial value into the
        /// manager, and the manager is saved at the end.
        /// </summary>
        private void GetFeatures(bool isApplianceDefault)
        {
            // Clearing first lets LoadFeatures run repeatedly without leftovers from earlier
            // loads.
            m_featureList.Clear();

            List<Guid> addedFeatures = new List<Guid>();
            // GetFields returns public fields. GetValue(null) reads static fields, and each
            // value's ToString must parse as a GUID, otherwise the Guid constructor throws.
            var allProperties = typeof(FeaturesGuid).GetFields();
            foreach (var property in allProperties)
            {
                var guidStr = property.GetValue(null).ToString();
                Guid guid = new Guid(guidStr);

                // Fields with no FeatureAttributes, or more than one, are skipped. Inherited
                // attributes are not considered.
                var fieldAttribute = property.GetCustomAttributes(typeof(FeatureAttributes), false) as FeatureAttributes[];
                if (fieldAttribute != null && fieldAttribute.Length == 1)
                {
                    FeatureAttributes attribute = fieldAttribute[0];

                    // The parent is generated before its children. In default mode that order
                    // determines when each value is pushed to the manager.
                    var parentFeature = GenerateFeature(isApplianceDefault, attribute, guid);

                    // Children are found by scanning every field again and matching its value's
                    // string form against attribute.Children, so the text must match exactly. The
                    // cost grows with the square of the field count.
                    foreach (var childProperty in allProperties)
                    {
                        if (attribute.Children.Contains(childProperty.GetValue(null).ToString()))
                        {
                            var childAttribute = childProperty.GetCustomAttributes(typeof(FeatureAttributes), false) as FeatureAttributes[];
                            if (childAttribute != null && childAttribute.Length == 1)
                            {
                                FeatureAttributes child = childAttribute[0];

                                string childGuidStr = childProperty.GetValue(null).ToString();
                                Guid childGuid = new Guid(childGuidStr);

                                var childFeature = GenerateFeature(isApplianceDefault, child, childGuid);

                                parentFeature.AddChildren(childFeature);

                                // Recording child GUIDs means a field that is met later as a root
                                // is not also listed at the top level.
                                addedFeatures.Add(childFeature.FeatureGuid);
                            }
                        }
                    }

                    // A root is listed when it has no LicenseCheck or the manager reports that
                    // check as available. Children built for a root that fails the check are
                    // dropped along with it.
                    if (string.IsNullOrEmpty(attribute.LicenseCheck) || FeatureAvailabilityManager.Instance.IsAvailable(attribute.LicenseCheck))
                    {
                        // Skips a GUID already recorded as a child or as an earlier root, so a
                        // root appears at the top level at most once.
                        if (!addedFeatures.Contains(guid))
                        {
                            m_featureList.Add(parentFeature);
                            addedFeatures.Add(guid);
                        }
                    }
                }
            }

            if (isApplianceDefault)
            {
                // Persists the values pushed by the five-argument Feature constructor. Normal
                // loading only reads availability, so it saves nothing.
                FeatureAvailabilityManager.Instance.Save();
            }
        }

        /// <summary>
        /// Resolves the name and description resource IDs through TLanguage. In default mode it
        /// uses the attribute's ApplianceInitialValue, which also updates the manager; otherwise it
        /// reads the current availability.
        /// </summary>
        private Feature GenerateFeature(bool isApplianceDefault, FeatureAttributes attribute, Guid featureGuid)
        {
            var image = ImageProvider.GetImageUriString(attribute.Image);
            Feature feature = isApplianceDefault
                ? new Feature(TLanguage.GetString(attribute.Name), TLanguage.GetString(attribute.Description), image, featureGuid, attribute.ApplianceInitialValue)
                : new Feature(TLanguage.GetString(attribute.Name), TLanguage.GetString(attribute.Description), image, featureGuid);
            return feature;
        }

        #endregion

        #region Nested type: Feature

        /// <summary>
        /// Feature.
        /// </summary>
        public class Feature : DependencyObject
        {
            #region DependencyProperties

            /// <summary>
            /// The description property.
            /// </summary>
            public static readonly DependencyProperty DescriptionProperty =
                DependencyProperty.Register("Description", typeof(string), typeof(Feature));

            /// <summary>
            /// The feature guid property.
            /// </summary>
            public static readonly DependencyProperty FeatureGuidProperty =
                DependencyProperty.Register("FeatureGuid", typeof(Guid), typeof(Feature));

            /// <summary>
            /// The image property.
            /// </summary>
            public static readonly DependencyProperty ImageProperty =
                DependencyProperty.Register("Image", typeof(string), typeof(Feature));

            /// <summary>
            /// The is checked property.
            /// </summary>
            public static readonly DependencyProperty IsCheckedProperty =
                DependencyProperty.Register("IsChecked", typeof(bool), typeof(Feature), new UIPropertyMetadata(true));

            /// <summary>
            /// The name property.
            /// </summary>
            public static readonly DependencyProperty NameProperty =
                DependencyProperty.Register("Name", typeof(string), typeof(Feature));

            #endregion

            #region Fields

            /// <summary>
            /// Not readonly; AddChildren recreates it if it is ever null.
            /// </summary>
            private ObservableCollection<Feature> m_children = new ObservableCollection<Feature>();

            #endregion

            #region Properties

            /// <summary>
            /// Gets the children.
            /// </summary>
            /// <value>The children.</value>
            public ReadOnlyObservableCollection<Feature> Children
            {
                get
                {
                    // Like FeatureList, each get returns a new read-only wrapper over the live
                    // child list.
                    return new ReadOnlyObservableCollection<Feature>(m_children);
                }
            }

            /// <summary>
            /// Gets or sets the description.
            /// </summary>
            /// <value>The description.</value>
            public string Description
            {
                get
                {
                    return (string)GetValue(DescriptionProperty);
                }
                set
                {
                    SetValue(DescriptionProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets the feature guid.
            /// </summary>
            /// <value>The feature guid.</value>
            public Guid FeatureGuid
            {
                get
                {
                    return (Guid)GetValue(FeatureGuidProperty);
                }
                set
                {
                    SetValue(FeatureGuidProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets the image.
            /// </summary>
            /// <value>The image.</value>
            public string Image
            {
                get
                {
                    return (string)GetValue(ImageProperty);
                }
                set
                {
                    SetValue(ImageProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is checked.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is checked; otherwise, <c>false</c>.
            /// </value>
            public bool IsChecked
            {
                get
                {
                    return (bool)GetValue(IsCheckedProperty);
                }
                set
                {
                    SetValue(IsCheckedProperty, value);
                }
            }

            /// <summary>
            /// Gets or sets the name.
            /// </summary>
            /// <value>The name.</value>
            public string Name
            {
                get
                {
                    return (string)GetValue(NameProperty);
                }
                set
                {
                    SetValue(NameProperty, value);
                }
            }

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="Feature" /> class.
            /// </summary>
            public Feature()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Feature"/> class.
            /// </summary>
            /// <param name="name">The name.</param>
            /// <param name="description">The description.</param>
            /// <param name="image">The image.</param>
            /// <param name="featureGuid">The entity guid.</param>
            public Feature(string name, string description, string image, Guid featureGuid)
            {
                Name = name;
                Image = image;
                FeatureGuid = featureGuid;
                Description = description;
                // Overwrites the property's default of true with the manager's current
                // availability for this GUID, without changing the manager.
                IsChecked = FeatureAvailabilityManager.Instance.IsAvailable(featureGuid);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Feature"/> class.
            /// </summary>
            /// <param name="name">The name.</param>
            /// <param name="description">The description.</param>
            /// <param name="image">The image.</param>
            /// <param name="featureGuid">The entity guid.</param>
            /// <param name="isChecked">If is checked.</param>
            public Feature(string name, string description, string image, Guid featureGuid, bool isChecked)
            {
                Name = name;
                Image = image;
                FeatureGuid = featureGuid;
                IsChecked = isChecked;
                Description = description;
                // Constructing with an explicit state changes the manager's global availability
                // right away. The change stays unsaved until Save is called.
                FeatureAvailabilityManager.Instance.ChangeAvailability(FeatureGuid, isChecked);
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Adds the children.
            /// </summary>
            /// <param name="feature">The feature.</param>
            public void AddChildren(Feature feature)
            {
                if (m_children == null)
                {
                    m_children = new ObservableCollection<Feature>();
                }

                // No duplicate check, so adding the same feature twice lists it twice.
                m_children.Add(feature);
            }

            #endregion
        }

        #endregion
    }

    // ReSharper restore InconsistentNaming
}
