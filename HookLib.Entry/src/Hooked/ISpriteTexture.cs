/*
 * Extends a text overlay texture with a sprite font, colour and position data, and exposes font
 * pixels as BitmapData, defaulting to 32-bit ARGB.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace HookLib.Entry.Hooked
{
	interface ISpriteTexture : ITexture, IOverlayElement
	{
		SpriteFont TextFont { get; }
		Color TextColor { get; set; }
		Point Origin { get; }
		Point Coordinate { get; }
		BitmapData LockFontData(PixelFormat pixelFormat = PixelFormat.Format32bppArgb);
		void UnlockFontData(BitmapData bmData);
	}
}
