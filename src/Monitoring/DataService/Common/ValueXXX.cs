namespace torneTec.BusNavigator.Monitoring.DataService.Common
{
}
