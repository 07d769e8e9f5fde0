/*
 * Declares two int-backed enums and an event-handler delegate type.
 */
namespace App
{
	internal enum StateKind : int
	{
		/// <summary>
		/// Zero value, so default StateKind is None.
		/// </summary>
		None,
		First,
		Second,
		Third
	}
	internal enum SwitchState : int
	{
		Off,
		On
	}
	internal delegate void ItemChangedHandler2(object sender, OperationCompletedEventArgs e);
}
