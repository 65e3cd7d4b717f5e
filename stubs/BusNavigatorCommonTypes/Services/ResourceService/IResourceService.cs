// Stands in for the host's IResourceService (torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService): icon names and icons.
using System.Drawing;

namespace torneTec.BusNavigator.BusNavigatorCommonTypes.Services.ResourceService
{
    public interface IResourceService
    {
        /// <summary>The icon for a name from one of the Get*IconName methods; null when there is none.</summary>
        Image GetIconByName(string name);

        string GetMessageIconName(MessageIconParams iconParams);

        string GetPDUIconName(MessageIconParams iconParams);

        string GetSignalIconName(SignalIconParams iconParams);
    }
}
