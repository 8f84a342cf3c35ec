using System;

namespace PluginLib
{
    /// <summary>
    /// ゲームへの侵入を拡張するプラグインからアクセスできるインターフェイスを表します。
    /// </summary>
    public interface IPluginHook : IPluginBase
    {
        /// <summary>
        /// DLLがゲームのハッキングを開始したあとに発生するイベントです。
        /// </summary>
        event HookEventHandler HookedAdded;
        /// <summary>
        /// DLLがゲームのハッキングを終了したあとに発生するイベントです。
        /// </summary>
        event HookEventHandler HookedDelected;

        /// <summary>
        /// DLL経由でオーバーラレイマネージャが表示しているすべてのオーバーレイにメッセージを
        /// 表示します。
        /// </summary>
        /// <param name="msg">表示メッセージ。</param>
        void DisplayMessageOnOverlays(string msg);

        /// <summary>
        /// DLL経由で指定したオーバーレイに設定変更を適用します。
        /// </summary>
        /// <param name="iom">オーバーレイマネージャ。</param>
        /// <param name="name">設定名。</param>
        /// <param name="type">設定値の型。</param>
        /// <param name="value">設定値。</param>
        void ChangeConfigOfOverlay(IOverlayManager iom, string name, Type type, object value);

        /// <summary>
        /// DLL経由でオーバーラレイマネージャが表示しているすべてのオーバーレイに設定変更を
        /// 適用します。
        /// </summary>
        /// <param name="name">設定名。</param>
        /// <param name="type">設定値の型。</param>
        /// <param name="value">設定値。</param>
        void ChangeConfigOfOverlays(string name, Type type, object value);
    }
}
