using System;

namespace PluginLib
{
    /// <summary>
    /// プラグインの基本インターフェイスです。
    /// このインターフェイスを実装することで、簡単にプラグインを拡張できます。
    /// </summary>
    public interface IPluginBase
    {
        /// <summary>
        /// プラグインのバージョンを取得します。
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// プラグインが開始しているかどうかを取得します。
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// プラグインを初期化します。
        /// </summary>
        void Start();

        /// <summary>
        /// プラグインを終了します。
        /// </summary>
        void Stop();
    }
}
