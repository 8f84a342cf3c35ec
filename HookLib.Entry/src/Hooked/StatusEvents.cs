/*
 * Declares the internal handler signature for status-change notifications carrying
 * StatusChangedEventArgs.
 */
namespace HookLib.Entry.Hooked
{
	internal delegate void StatusChangedEventHandler(object sender, StatusChangedEventArgs e);
}
