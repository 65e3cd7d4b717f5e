namespace torneTec.BusNavigator.Monitoring.DataService.Exceptions
{
}
