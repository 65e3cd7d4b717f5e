/*
 * Lists three sub-view layouts combining frames, sub-frames and signals, numbered from zero.
 */
namespace torneTec.BusNavigator.MonitoringControl
{
	public enum KernelSubViewMode
	{
		FrameSignals = 0,
		FrameSubFramesSignals,
		SubFramesSignals
	}
}
