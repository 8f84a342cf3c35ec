using System;

namespace HookLib.Entry.Hooked
{
	/// <summary>
	/// If you have a WPF form which holds the host object and which implements event handlers, you
	/// can use the [MethodName] in the XAML and the compiler will automatically try to wire up
	/// event handlers. If you don't have a WPF form or don't wish to use XAML you can use the
	/// reflection-based approach to dynamically wire up event handlers or you can explicitly
	/// add a delegate to the event.
	/// </summary>
	/// <param name="sender">Object which dispatched the event.</param>
	/// <param name="e">Event data relating to the event.</param>
	internal delegate void FramePerSecondChangedEventHandler(object sender, FramePerSecondChangedEventArgs e);
}
