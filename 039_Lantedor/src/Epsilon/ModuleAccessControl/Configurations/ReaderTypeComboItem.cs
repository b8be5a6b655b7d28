/*
 * Supplies the reader type choices for a combo box. Each item pairs a DeviceReaderType with
 * localized text, and ToString returns that text so the combo displays it. The items come from one
 * static list that is built on the first call and then shared by every caller.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// A utility for the reader type combobox.
    /// </summary>
    internal class ReaderTypeComboItem
    {
        #region Properties

        public DeviceReaderType ReaderType
        {
            get { return m_nValue; }
        }

        #endregion

        #region Constructors

        private ReaderTypeComboItem(DeviceReaderType type, string name)
        {
            m_nValue = type;
            m_sText = name;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The list is filled lazily on the first call. Later calls return the same read-only
        /// wrapper, with four fixed entries in the order Entry, Exit, DestinationDispatch,
        /// Elevator.
        /// </summary>
        public static ReadOnlyCollection<ReaderTypeComboItem> GetReaderTypes()
        {
            if (s_rocolTypes == null)
            {
                s_lstTypes = new List<ReaderTypeComboItem>();
                // The wrapper is created before the items are added. It shows the list's contents
                // rather than copying them, so it still ends up with all four.
                s_rocolTypes = new ReadOnlyCollection<ReaderTypeComboItem>(s_lstTypes);

                s_lstTypes.Add(new ReaderTypeComboItem(DeviceReaderType.Entry, TLanguage.GetString(3358)));
                s_lstTypes.Add(new ReaderTypeComboItem(DeviceReaderType.Exit, TLanguage.GetString(3359)));
                s_lstTypes.Add(new ReaderTypeComboItem(DeviceReaderType.DestinationDispatch, TLanguage.GetString(3366)));
                s_lstTypes.Add(new ReaderTypeComboItem(DeviceReaderType.Elevator, TLanguage.GetString(3367)));
            }

            return s_rocolTypes;
        }
        #endregion

        #region ToString override

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return m_sText;
        }

        #endregion

        #region Attrubutes

        private static List<ReaderTypeComboItem> s_lstTypes;
        private static ReadOnlyCollection<ReaderTypeComboItem> s_rocolTypes;
        private readonly DeviceReaderType m_nValue;
        private readonly string m_sText;

        #endregion
    }
}
