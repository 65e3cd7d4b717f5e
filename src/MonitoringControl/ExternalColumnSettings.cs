using torneTec.BusNavigator.BusNavigatorVirtualTreeListView;
using torneTec.BusNavigator.Monitoring.DataService.Generated;
using torneTec.BusNavigator.BusNavigatorVirtualTreeListView.DataModel; // for SortOrder


namespace torneTec.BusNavigator.MonitoringControl
{
  /// <summary>
  /// External representation of a <see cref="ColumnSettings"/> object w/ additional information about if columns are configured or not.
  /// </summary>
  public class ExternalColumnSettings
  {
    /// <summary>
    /// Underlying property unique identifier.
    /// </summary>
    public string ID
    {
      get;
      set;
    }

    public SortOrder SortOrder
    {
      get;
      set;
    }

    public int Width
    {
      get;
      set;

    }

    /// <summary>
    /// Indicates whether the settings have been configured by the user.
    /// </summary>
    public bool IsConfigured
    {
      get;
      set;
    }

    #region Operators

    /// <summary>
    /// IsConfigured is not set here, so it is always false; ID is null if s.ID is not a defined
    /// Property value.
    /// </summary>
    public static explicit operator ExternalColumnSettings(ColumnSettings s)
    {
      return new ExternalColumnSettings()
      {
        ID = System.Enum.GetName(typeof(Property), s.ID),
        SortOrder = s.SortOrder,
        Width = s.Width,
      };
    }

    public static explicit operator ColumnSettings(ExternalColumnSettings s)
    {
      Property p;
      // TryParse fails on a null or unknown name, and then null is returned; it also accepts
      // numeric strings, even ones that are not defined values.
      if (System.Enum.TryParse(s.ID, out p))
      {
        return new ColumnSettings()
        {
          ID = (int)p,
          SortOrder = s.SortOrder,
          Width = s.Width,
        };
      }
      else
      {
        return null;
      }
    }

    #endregion
  }
}
