namespace PluginLib
{
    /// <summary>
    /// ホックに関するイベント引数を表します。
    /// </summary>
    public class HookEventArgs
    {
        /// <summary>
        /// ホックされたプロセスのIDを取得します。
        /// </summary>
        public uint ProcessId { get; private set; }

        /// <summary>
        /// オーバーレイマネージャを取得します。
        /// </summary>
        public IOverlayManager OverlayManager { get; private set; }

        /// <summary>
        /// HookEventArgs クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="processId">ホックされたプロセスのID。</param>
        /// <param name="overlayManager">オーバーレイマネージャ。</param>
        public HookEventArgs(uint processId, IOverlayManager overlayManager)
        {
            // Both values are fixed at construction; handlers can read them but not reassign them.
            ProcessId = processId;
            OverlayManager = overlayManager;
        }
    }
}
