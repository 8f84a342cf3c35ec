namespace ZENRATOR
{
    /// <summary>
    /// 应用分组ID枚举
    /// </summary>
    public enum GadgetGroupID : uint
    {
        /// <summary>
        /// Unknown is 65535, far outside the 0x100 steps, so a real group number never collides
        /// with it.
        /// </summary>
        Unknown = 65535,                //未知分组
        Core = 0,
        Productivity = 0x100,           //生产力
        ProductivityKit = Productivity,
        DataDisplay = Productivity,
        Security = 0x200,               //安全
        SecurityManagement = Security,
        Internet = Security,
        Tools = 0x300,                  //工具
        Others = 0x400,
        RemoteControlComputer = 0x500,  //远程控制的客户端
        RemoteControlKey = 0x501,       //远程控制的母版
        SecurityGuard = 0x600           //hosted by the Security Guard gadget
    }
}
