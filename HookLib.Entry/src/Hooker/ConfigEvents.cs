/*
 * Declares the internal handler signature for configuration-change notifications carrying
 * ConfigChangedEventArgs.
 */
namespace HookLib.Entry.Hooker
{
	internal delegate void ConfigChangedEventHandler(object sender, ConfigChangedEventArgs e);
}
