/*
 * The settings window's six steps, numbered 0 (Connectors) to 5 (Finish) in declared order.
 */
namespace zalnomex.DbTransfer.UserInterface.ViewModels
{
	public enum SettingsWindowStep
	{
		Connectors,
		SourceSettings,
		DestinationSettings,
		Mapping,
		Formats,
		Finish
	}
}
