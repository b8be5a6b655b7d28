/*
 * Collects the result of an add-entity run as a list of per-step outcomes plus the list of
 * entities created. Each AtomicOutcome pairs a Result with a description, given directly or looked
 * up from a language resource id, and maps that Result to a small status icon. Succeeded folds the
 * list so that a single Failure step fails the whole run.
 */
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    public class AddEntityOutcome
    {
        /// <summary>
        /// The wizard adds to this list through the AtomicOutcomes property, since the class has no
        /// add method of its own.
        /// </summary>
        private List<AtomicOutcome> m_oAtomicOutcomes = new List<AtomicOutcome>();
        private List<AddEntityWizardStateMachineOutput.EntityCreationInfo> m_oCreatedEntities = new List<AddEntityWizardStateMachineOutput.EntityCreationInfo>();

        public List<AtomicOutcome> AtomicOutcomes
        {
            get { return m_oAtomicOutcomes; }
        }

        public List<AddEntityWizardStateMachineOutput.EntityCreationInfo> CreatedEntities
        {
            get { return m_oCreatedEntities; }
        }

        /// <summary>
        /// An empty list counts as success, and Warning steps do not make the run fail; the loop
        /// returns at the first failed step.
        /// </summary>
        public bool Succeeded
        {
            get
            {
                foreach(AtomicOutcome aoItem in AtomicOutcomes)
                {
                    if (aoItem.Successful == false)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public struct AtomicOutcome
        {
            private Result m_eResult;
            private string m_strDescription;

            public string Description
            {
                get { return m_strDescription; }
            }

            public Result Result
            {
                get { return m_eResult; }
            }

            /// <summary>
            /// Warning and Success both count as successful; only Failure does not.
            /// </summary>
            public bool Successful
            {
                get { return m_eResult != Result.Failure; }
            }

            public System.Windows.Media.ImageSource Icon
            {
                get
                {
                    switch(Result)
                    {
                        case Result.Success:
                            return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Images.SmallImage.Accept);
                        case Result.Failure:
                            return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Images.SmallImage.Cancel);
                        case Result.Warning:
                            return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Images.SmallImage.Warning);
                    }
                    // Reached for any Result value other than the three handled, so the caller
                    // gets no icon.
                    return null;
                }
            }

            /// <summary>
            /// The resource id is turned into text through TLanguage when the outcome is built, so
            /// only the resolved string is stored.
            /// </summary>
            public AtomicOutcome(bool fSuccessful, int nResourceId) : this(fSuccessful, TLanguage.GetString(nResourceId))
            {
            }

            /// <summary>
            /// true maps to Success and false to Failure, so this form can never produce a Warning.
            /// </summary>
            public AtomicOutcome(bool fSuccessful, string strDescription)
            {
                m_eResult = fSuccessful ? Result.Success : Result.Failure;
                m_strDescription = strDescription;
            }

            public AtomicOutcome(Result eResult, int nResourceId) : this(eResult, TLanguage.GetString(nResourceId))
            {
            }

            public AtomicOutcome(Result eResult, string strDescription)
            {
                m_eResult = eResult;
                m_strDescription = strDescription;
            }
        }
    }
}
