/*
 * Defines hideable, identified elements drawn through Frame or VRFrame, and a generic container
 * that adds, removes and frames them.
 */
using System.Collections.Generic;

namespace HookLib.Entry.Hooked
{
	interface IOverlayElement
	{
		bool Hidden { get; set; }
		string Id { get; }
		void Frame();
		void VRFrame(int r);
	}

	interface IOverlay<T>
	{
		IEnumerable<T> Elements { get; }
		void AddElement(T element);
		void RemoveElement(T element);
		void FrameElements();
		void VRFrameElements(int r);
	}
}
