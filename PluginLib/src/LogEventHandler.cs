namespace PluginLib
{
    /// <summary>
    /// ログに関するイベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントを発生させたオブジェクト。</param>
    /// <param name="e">イベント引数。</param>
    public delegate void LogEventHandler(object sender, LogEventArgs e);
}
