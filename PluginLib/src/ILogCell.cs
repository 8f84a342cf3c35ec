using System.Runtime.Serialization;

namespace PluginLib
{
    /// <summary>
    /// ログセルのインターフェイスを表します。
    /// </summary>
    public interface ILogCell : ISerializable
    {
        /// <summary>
        /// セルに記録するテキストを取得します。
        /// </summary>
        string Text { get; }
        /// <summary>
        /// ログシートの列値を取得します。
        /// </summary>
        uint X { get; }
        /// <summary>
        /// ログシートの行値を取得します。
        /// </summary>
        uint Y { get; }
        /// <summary>
        /// ログセルタイプを取得します。
        /// </summary>
        LogCellType Type { get; }
        /// <summary>
        /// ログセルの種別名を取得します。
        /// 種別名はログセルを取得したときに逆シリアル化されます。
        /// 現在のフレームワークでは null を返すので代わりに
        /// serialInfo.GetValue("Kind", typeof(string));
        /// を使用してください。
        /// </summary>
        string Kind { get; }
        /// <summary>
        /// ログセルのIdを取得します。
        /// </summary>
        string Id { get; }
        /// <summary>
        /// ログセルの名称を取得します。
        /// </summary>
        string Name { get; }
        /// <summary>
        /// ログセルの親Idを取得します。
        /// </summary>
        string Parent { get; }
        /// <summary>
        /// ログセルの札属性を取得します。
        /// 属性はログセルを取得したときに逆シリアル化されます。
        /// 現在のフレームワークでは null を返すので代わりに
        /// serialInfo.GetValue("Attribute", typeof(string));
        /// を使用してください。
        /// </summary>
        string Attribute { get; }
        /// <summary>
        /// ログセルの時間を取得します。
        /// ログセルの種別がTimeまたはPeriodを示しているとき、Text が時間テキストを示していた場合、
        /// Period 値を更新する場合、このプロパティを参照してください。
        /// </summary>
        int Period { get; }
        /// <summary>
        /// ログセルのラウンド数を取得します。
        /// ログセルの種別がTimeまたはPeriodを示しているとき、
        /// Period 値の補正に使用できます。
        /// </summary>
        int Round { get; }
    }
}
