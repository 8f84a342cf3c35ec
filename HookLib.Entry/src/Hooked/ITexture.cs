/*
 * Gives an overlay element editable text, a settable location and a read-only line.
 */
using System;
using System.Drawing;

namespace HookLib.Entry.Hooked
{
	interface ITexture : IOverlayElement
	{
		string Text { get; set; }
		Point Location { get; set; }
		Int32 Line { get; }
	}
}
