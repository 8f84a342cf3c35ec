using System.Collections.Generic;

namespace PluginLib
{
    /// <summary>
    /// ログに関するイベント引数を表します。
    /// </summary>
    public class LogEventArgs
    {
        /// <summary>
        /// ログセル列挙を取得します。
        /// </summary>
        public List<ILogCell> LogCells { get; private set; }

        /// <summary>
        /// LogEventArgs クラスのインスタンスを初期化します。
        /// </summary>
        public LogEventArgs()
        {
            // The list is created empty here and only exposed read-only, so handlers add cells to
            // this same list rather than replacing it.
            LogCells = new List<ILogCell>();
        }
    }
}
