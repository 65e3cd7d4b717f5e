/*
 * Exposes the fields of one Signal by Property: as plain text, as text built with a format string,
 * as a raw object, or as text from a property formatter. Properties without a case give
 * string.Empty from the two string indexers and null from GetValue.
 */
using System;
using torneTec.BusNavigator.BusNavigatorCommonTypes;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;
using torneTec.BusNavigator.Monitoring.DataService.Data;
using torneTec.BusNavigator.Monitoring.DataService.Generated;

namespace torneTec.BusNavigator.Monitoring.DataService {
  public struct SignalValueSupport : IHorizontalPropertyGetter {
    Signal signal;

    public SignalValueSupport(Signal signal) {
      this.signal = signal;
    }

    public string this[Property p] {
      get {
        switch (p) {
          case Property.Name: return signal.shortName;
          // Trims so that an empty unit leaves no trailing space: a value of 12 with an empty unit
          // gives "12 " and then "12".
          case Property.RawBytes: return (signal.value + " " + signal.unit).TrimEnd();
          case Property.DataLengthCode: 
            // A missing bit length gives null, not the string.Empty returned for unhandled
            // properties.
            if (signal.bitLength == null) return null;
            return signal.bitLength.ToString();
          case Property.Direction: return signal.direction.ToString();
          case Property.Type: return signal.datatype;
          case Property.BlocksetType: return signal.datatype;
          case Property.IconName: {
            return this.GetIconName();
          }
          case Property.Color: return signal.color.ToString();
        }

        return string.Empty;
      }
    }

    private String GetIconName() {
      // iconParams is optional, and the resource service is looked up on each call, only when
      // parameters exist.
      if (this.signal.iconParams != null) {
        IResourceService res = BusNavigatorServiceProvider.GetService<IResourceService>();
        return res.GetSignalIconName(this.signal.iconParams.Value);
      }
      return null;
    }

    public string this[Property p, string format] {
        get {
          switch (p) {
            case Property.Name: return String.Format(format, signal.shortName);
            // RawBytes and Color do not use the format string, and RawBytes is not trimmed here.
            case Property.RawBytes: return signal.value + " " + signal.unit;
            case Property.DataLengthCode: 
              if (signal.bitLength == null) return null;
              return String.Format(format, signal.bitLength.ToString());
            case Property.Direction: return String.Format(format, signal.direction);
            case Property.Type: return String.Format(format,signal.datatype);
            case Property.BlocksetType: return String.Format(format, signal.datatype);
            case Property.IconName: {
              return this.GetIconName();
            }
            case Property.Color: return signal.color.ToString();
          }
          return string.Empty;
      }
    }

    public Object GetValue(Property p)
    {
        switch (p)
        {
            case Property.Name: return signal.shortName;

            case Property.RawBytes: return signal.value + " " + signal.unit;
                
            case Property.DataLengthCode: 
                if (signal.bitLength == null) return null;
                return signal.bitLength.ToString();
                
            // Direction and Color are returned as their own values rather than as strings, so a
            // property formatter receives the typed value.
            case Property.Direction: return signal.direction;
            case Property.Type: return signal.datatype;
            case Property.BlocksetType: return signal.datatype;
            case Property.IconName: 
                return this.GetIconName();
            case Property.Color:
                return signal.color;
        }

        return null;
    }
    
    public string this[Property p, string format, torneTec.BusNavigator.Monitoring.DataService.Formatter.IPropertyFormatter propertyFormatter]
    {
        get
        {
            Object value = this.GetValue(p);
            // A null from GetValue, such as a missing bit length or icon, becomes string.Empty
            // before the formatter sees it.
            if (value == null) return string.Empty;
            return propertyFormatter.Format(format, value);
        }
    }
  }
}
