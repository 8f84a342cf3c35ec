namespace PluginLib
{
    /// <summary>
    /// ログセルのタイプを定義します。
    /// </summary>
    public enum LogCellType
    {
        /// <summary>
        /// なにもない場合を表します。通常は出力しません。
        /// </summary>
        None,
        /// <summary>
        /// ログ列の親を表します。
        /// </summary>
        Group,
        /// <summary>
        /// ログ列の子を表します。
        /// </summary>
        SubGroup,
        /// <summary>
        /// ピリオド数を表します。
        /// </summary>
        Period,
        /// <summary>
        /// ラウンド中の時間を表します。
        /// </summary>
        Time,
        /// <summary>
        /// 勝敗を表します。
        /// </summary>
        Record,
        /// <summary>
        /// バージョン情報を表します。
        /// </summary>
        Version
    }
}
