/*
 * Exposes a read-only frame rate and active flag, plus a settable output format string.
 */
namespace HookLib.Entry.Hooked
{
	interface IFramePerSecond
	{
		bool IsActive { get; }
		float Fps { get; }
		string OutputFormat { get; set; }
    }
}
