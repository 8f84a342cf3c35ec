namespace PluginLib
{
    /// <summary>
    /// ホックに関するイベントを処理するメソッドを表します。
    /// </summary>
    /// <param name="sender">イベントを発生させたオブジェクト。</param>
    /// <param name="e">イベント引数。</param>
    public delegate void HookEventHandler(object sender, HookEventArgs e);
}
