/*
 * Pairs a captured double with one named property of an AbsolutePtzCalibrationPresenter.
 * CapturedValue and CalibrationPresenter are dependency properties. BoundValue reads and writes
 * the presenter's property through reflection on every access, so it shows the presenter's current
 * value.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
  public class PropertyMatch : DependencyObject
  {
    public delegate Object MyGetDelegate();
    public delegate void MySetDelegate(Object obj);

    public static readonly DependencyProperty CalibrationPresenterProperty = DependencyProperty.Register("CalibrationPresenter", typeof(AbsolutePtzCalibrationPresenter), typeof(PropertyMatch), new UIPropertyMetadata(null));
    public static readonly DependencyProperty CapturedValueProperty = DependencyProperty.Register("CapturedValue", typeof(double), typeof(PropertyMatch), new UIPropertyMetadata(default(double)));
    /// <summary>
    /// Found once from the presenter's runtime type; BoundValue relies on it naming a public
    /// property of type double.
    /// </summary>
    private readonly PropertyInfo m_boundValueInfo;
    public AbsolutePtzCalibrationPresenter CalibrationPresenter
    {
      get { return (AbsolutePtzCalibrationPresenter)GetValue(CalibrationPresenterProperty); }

      set { SetValue(CalibrationPresenterProperty, value); }
    }

    public double CapturedValue
    {
      get { return (double)GetValue(CapturedValueProperty); }

      set { SetValue(CapturedValueProperty, value); }
    }

    public double BoundValue
    {
      // Uses whatever CalibrationPresenter currently holds; a replacement presenter must be of the
      // same type for this PropertyInfo to apply.
      get { return (double)m_boundValueInfo.GetValue(CalibrationPresenter, null); }

      set { m_boundValueInfo.SetValue(CalibrationPresenter, value, null); }
    }

    public PropertyMatch(AbsolutePtzCalibrationPresenter calibrationPresenter, string propertyname)
    {
      CalibrationPresenter = calibrationPresenter;
      // calibrationPresenter must not be null, since GetType is called on it here.
      m_boundValueInfo = calibrationPresenter.GetType().GetProperty(propertyname);
    }
  }
}
