namespace HookLib.Entry.Hooker
{
	// Determines the type of hooking that will be injected into the target process
	internal enum HookerType
	{
		/// <summary>
		/// Unknown is zero, so an unset value means no hook chosen.
		/// </summary>
		Unknown = 0,
		OpenGL = 1,
		Dxgi = 2,
		Dx11 = 3,
		Dx12 = 4,
		OculusVR = 5,
	}
}
