/*
 * Lets callers read or set the hooking type and subscribe to configuration changes.
 */
namespace HookLib.Entry.Hooker
{
	internal interface IHookConfig
	{
		event ConfigChangedEventHandler ConfigChanged;

		HookerType HookerType { get; set; }
	}
}
