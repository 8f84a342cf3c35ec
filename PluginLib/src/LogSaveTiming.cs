using System;

namespace PluginLib
{
    /// <summary>
    /// ログセルの保存タイミングを定義します。
    /// </summary>
    [Flags]
    public enum LogSaveTiming
    {
        /// <summary>
        /// 保存しない場合を表します。
        /// </summary>
        None = 0,
        /// <summary>
        /// ラウンド単位でログセルを保存する場合を表します。
        /// </summary>
        Round = 1 << 0,
        /// <summary>
        /// ラウンド中にログセルを保存する場合を表します。
        /// </summary>
        Tick = 1 << 1,
        /// <summary>
        /// ラウンド中・ラウンド単位で保存する場合を表します。
        /// </summary>
        All = Round | Tick
    }
}
