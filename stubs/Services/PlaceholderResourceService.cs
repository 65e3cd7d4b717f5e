// Stands in for the host's resource service (an IResourceService): icon names built from the icon parameters, blank placeholder icons.
using System.Collections.Generic;
using System.Drawing;
using torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService;

namespace torneTec.BusNavigator.Stubs.Services
{
    /// <summary>
    /// Names list every parameter the icon depends on, e.g. "CAN.Default.RX.CAN_DATA"; every name
    /// gets its own blank 16x16 image (the host's icon art is not here).
    /// </summary>
    public class PlaceholderResourceService : IResourceService
    {
        private const int IconSize = 16;
        private readonly Dictionary<string, Image> icons = new Dictionary<string, Image>();

        /// <summary>Null or an empty name gives no icon (null).</summary>
        public Image GetIconByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (icons)
            {
                Image icon;
                if (!icons.TryGetValue(name, out icon))
                {
                    icon = new Bitmap(IconSize, IconSize);
                    icons[name] = icon;
                }
                return icon;
            }
        }

        public string GetMessageIconName(MessageIconParams iconParams)
        {
            if (iconParams.can.HasValue)
            {
                var can = iconParams.can.Value;
                return Join("CAN", can.messageType, can.direction, can.frameType);
            }
            if (iconParams.lin.HasValue)
            {
                var lin = iconParams.lin.Value;
                return Join("LIN", lin.messageType, lin.direction, lin.frameType, lin.linType, lin.frameStatus,
                    lin.eventID, lin.eventSubID);
            }
            return iconParams.flx.HasValue ? FlxName("FLX", iconParams.flx.Value) : null;
        }

        public string GetPDUIconName(MessageIconParams iconParams)
        {
            return iconParams.flx.HasValue ? FlxName("PDU", iconParams.flx.Value) : null;
        }

        public string GetSignalIconName(SignalIconParams iconParams)
        {
            return Join("SIG", iconParams.busType, iconParams.messageType, iconParams.direction, FlagsText(iconParams.flags));
        }

        private static string FlxName(string prefix, FLXMessageIconParams flx)
        {
            return Join(prefix, flx.messageType, flx.direction, FlagsText(flx.flags));
        }

        private static string FlagsText(System.Enum flags)
        {
            return System.Convert.ToInt64(flags) == 0 ? "None" : flags.ToString().Replace(", ", "+");
        }

        private static string Join(string prefix, params object[] parts)
        {
            return prefix + "." + string.Join(".", parts);
        }
    }
}
