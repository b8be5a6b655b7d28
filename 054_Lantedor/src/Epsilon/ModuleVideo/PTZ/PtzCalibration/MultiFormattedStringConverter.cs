namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  /// <summary>
  /// Custom converter to merge several values into one formatted string.
  /// </summary>
  internal sealed class MultiFormattedStringConverter : IMultiValueConverter
  {
    #region IMultiValueConverter Members

    /// <summary>
    /// The values fill the placeholders in order, so "{0} / {1}" with 3 and 7 gives "3 / 7".
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      var format = parameter as string;
      if (values.Length != 0 && format != null)
      {
        try
        {
          return string.Format(format, values);
        }
        catch (FormatException)
        {
          //Not supposed to cast exceptions.
        }
      }

      // Reached with no values, a non-string parameter (null is returned), or a format naming more
      // values than were given.
      return format;
    }

    /// <summary>
    /// Method not supported.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion IMultiValueConverter Members
  }
}
