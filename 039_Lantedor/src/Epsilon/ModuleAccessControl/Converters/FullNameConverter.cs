using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.Converters
{
    /// <summary>
    /// Converts a FirstName and LastName string to a FullName string in the format (last name, first name)
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]

    public class FullNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts from a first name and last name to a full name string.
        /// <example>Input: First name = "First", Last name = "Last", Output: "Last, First"</example>
        /// </summary>
        /// <param name="values">Array of values: the first and the last name of the person</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The Full name as string.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "DM_6")]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string result = null;
            // Any other shape of input, including a non-string or null name, gives null, so the
            // binding shows nothing.
            if (values.Length == 2)
            {
                if (values[0] is string && values[1] is string)
                {
                    // The "reverse" parameter is matched with no regard to case. Both formats
                    // receive the values in the same order; the localized pattern decides the
                    // order they appear in.
                    if (parameter is string && parameter.ToString().Equals("reverse", StringComparison.InvariantCultureIgnoreCase))
                    {
                        //First name Last name
                        result = String.Format(TLanguage.GetString(4100), values[0], values[1]);
                    }
                    else
                    {
                        //Last name, First Name
                        result = String.Format(TLanguage.GetString(3602), values[0], values[1]);
                    }
                }
            }

            // Null is returned unless exactly two string values were given.
            return result;
        }

        /// <summary>
        /// Invalid method for this converter.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "DM_6")]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts a DataRow to a cardholder name string, using the cardholder guid and/or the guest guid.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]

    public class CardholderRowToNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert a DataRow with cardholder guid to a name string.
        /// </summary>
        /// <param name="values">Array of values: The DataRow</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The cardholder name (first + last).</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "DM_6")]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0 || values[0] == null)
                return null;

            // Get Row instance
            DataRowView dataRow = values[0] as DataRowView;
            // A value that is neither a DataRowView nor a DataRow makes this cast throw
            // InvalidCastException.
            DataRow row = (dataRow == null) ? (DataRow)values[0] : dataRow.Row;

            // Handle guests
            String column = null;
            // A cardholder column takes priority over a guest column when a table has both.
            if (row.Table.Columns.Contains("CardholderGuid"))
                column = "CardholderGuid";
            else if (row.Table.Columns.Contains("GuestGuid"))
                column = "GuestGuid";

            // Could not find the right column, abort
            if (column == null)
                return null;

            string firstNameString = string.Empty;
            string lastNameString = string.Empty;

            if (column == "CardholderGuid")
            {
                // Get first and last name columns.
                if (row.Table.Columns.Contains("CardholderFirstName"))
                    firstNameString = System.Convert.ToString(row["CardholderFirstName"]);
                // A missing name column, or a DBNull value converted to an empty string, leaves
                // that part empty; the format is still applied, so the separator can appear on its
                // own.
                if (row.Table.Columns.Contains("CardholderLastName"))
                    lastNameString = System.Convert.ToString(row["CardholderLastName"]);
            }
            else if (column == "GuestGuid")
            {
                // Get first and last name columns.
                if (row.Table.Columns.Contains("GuestFirstName"))
                    firstNameString = System.Convert.ToString(row["GuestFirstName"]);
                if (row.Table.Columns.Contains("GuestLastName"))
                    lastNameString = System.Convert.ToString(row["GuestLastName"]);
            }
            // Don't waste time, just calculate full name and return it.
            return string.Format(TLanguage.GetString(3602), firstNameString, lastNameString);
        }

        /// <summary>
        /// Invalid method for this converter.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "DM_6")]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts a DataRow to a credential name string, using the cardholder guid and/or the guest guid.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]

    public class CredentialRowToNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert a DataRow with cardholder guid to a name string.
        /// </summary>
        /// <param name="values">Array of values: The DataRow</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The cardholder name (first + last).</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "DM_6")]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0 || values[0] == null)
                return null;

            // Get Row instance
            DataRowView dataRow = values[0] as DataRowView;
            // A value that is neither a DataRowView nor a DataRow makes this cast throw
            // InvalidCastException.
            DataRow row = (dataRow == null) ? (DataRow)values[0] : dataRow.Row;

            // Handle guests
            String column = null;
            if (row.Table.Columns.Contains("CardholderGuid"))
                column = "CardholderGuid";
            else if (row.Table.Columns.Contains("GuestGuid"))
                column = "GuestGuid";

            // Could not find the right column, abort
            if (column == null)
                return null;

            string firstNameString = string.Empty;
            string lastNameString = string.Empty;

            if (column == "CardholderGuid")
            {
                // Get first and last name columns.
                if (row.Table.Columns.Contains("CardholderFirstName"))
                    firstNameString = System.Convert.ToString(row["CardholderFirstName"]);
                // A missing name column, or a DBNull value converted to an empty string, leaves
                // that part empty.
                if (row.Table.Columns.Contains("CardholderLastName"))
                    lastNameString = System.Convert.ToString(row["CardholderLastName"]);
            }
            else if (column == "GuestGuid")
            {
                // Get first and last name columns.
                if (row.Table.Columns.Contains("GuestFirstName"))
                    firstNameString = System.Convert.ToString(row["GuestFirstName"]);
                if (row.Table.Columns.Contains("GuestLastName"))
                    lastNameString = System.Convert.ToString(row["GuestLastName"]);
            }

            // Unlike the cardholder converter, a blank first and last name gives a localized
            // placeholder instead of a lone separator.
            if (string.IsNullOrWhiteSpace(firstNameString) && string.IsNullOrWhiteSpace(lastNameString))
                return TLanguage.GetString(494);

            // Don't waste time, just calculate full name and return it.
            return string.Format(TLanguage.GetString(3602), firstNameString, lastNameString);
        }

        /// <summary>
        /// Invalid method for this converter.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "DM_6")]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts a DataRow to a credential name string without cardholder information, using the cardholder guid and/or the guest guid.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]

    public class CredentialNameRowToNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert a DataRow with cardholder guid to a name string without cardholder information
        /// </summary>
        /// <param name="values">Array of values: The DataRow</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The credential name string without cardholder information.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "DM_6")]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0 || values[0] == null)
                return null;

            // Get Row instance
            DataRowView dataRow = values[0] as DataRowView;
            // A value that is neither a DataRowView nor a DataRow makes this cast throw
            // InvalidCastException.
            DataRow row = (dataRow == null) ? (DataRow)values[0] : dataRow.Row;

            // Handle guests
            String column = null;
            if (row.Table.Columns.Contains("CardholderGuid"))
                column = "CardholderGuid";
            else if (row.Table.Columns.Contains("GuestGuid"))
                column = "GuestGuid";

            // Could not find the right column, abort
            if (column == null)
                return null;

            // Get the credential name column.
            string credentialNameString = string.Empty;
            // Guest rows always give an empty string; only cardholder rows read the credential
            // name.
            if (column == "CardholderGuid")
            {
                if (row.Table.Columns.Contains("CredentialName"))
                    credentialNameString = System.Convert.ToString(row["CredentialName"]);
            }

            return credentialNameString;
        }

        /// <summary>
        /// Invalid method for this converter.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "DM_6")]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts a image byte[] array with null value to the PictureNoPicture icon.
    /// </summary>
    public class NoPictureToDefaultPictureConverter : IValueConverter
    {
        /// <summary>
        /// Converts a missing picture to the default picture.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The picture, or the default picture when there is none.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null is replaced. An empty byte array is passed on as it is.
            if (value == null)
                return ImageProvider.GetImageSource(Images.LargeImage.PictureNoPicture);
            return value;
        }

        /// <summary>
        /// Invalid method for this converter.
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameters for the converter.</param>
        /// <param name="culture">current culture</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "DM_6")]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
