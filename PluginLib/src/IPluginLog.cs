namespace PluginLib
{
    /// <summary>
    /// ログを取得するプラグインからアクセスできるインターフェイスを表します。
    /// </summary>
    public interface IPluginLog : IPluginBase
    {
        /// <summary>
        /// ログシートが生成されたときに発生するイベントです。
        /// </summary>
        event LogEventHandler SheetCreated;

        /// <summary>
        /// ピリオドが終了したときに発生するイベントです。
        /// </summary>
        event LogEventHandler PeriodTimeUp;

        /// <summary>
        /// ログファイルが生成されるフォルダを取得します。
        /// </summary>
        string Folder { get; set; }
        /// <summary>
        /// ログファイルの名前を取得します。
        /// </summary>
        string FileName { get; set; }
        /// <summary>
        /// フォルダ、ファイル名を含めたフルパスを取得します。
        /// </summary>
        string FullPath { get; }
        /// <summary>
        /// ログファイル内の時間表記の形式を取得します。
        /// </summary>
        string TimeFormat { get; set; }
        /// <summary>
        /// ピリオド数を取得します。
        /// この値は、ピリオドが更新されたことを検知するために使うことを想定しています。
        /// ピリオド数とラウンド数は開始するたび１に設定されます。
        /// </summary>
        int Period { get; set; }
        /// <summary>
        /// ラウンド数を取得します。
        /// この値は、ラウンドが更新されたことを検知するために使うことを想定しています。
        /// </summary>
        int Round { get; }
        /// <summary>
        /// ティック数を取得します。
        /// この値は、ティックが更新されたことを検知するために使うことを想定しています。
        /// </summary>
        int Tick { get; }
        /// <summary>
        /// ラウンドごとの保存先を指定したティック数になった場合、
        /// ピリオドのセーブおよびティックを０にリセットします。
        /// 保存しない場合は０を、ピリオド開始時に保存する場合は極値を
        /// 指定してください。
        /// </summary>
        int SaveTick { get; set; }
        /// <summary>
        /// SaveTik数が指定した保存先と異なるラウンドを指定していた場合、
        /// ③で保存し、以降最後のラウンドで一度だけ最終の値を保存します。
        /// 保存しない場合は０を、最終ラウンドからピリオドが変わると保存する場合は
        /// 極値を指定してください。
        /// </summary>
        int SaveRound { get; set; }
        /// <summary>
        /// 最後に保存してからログシートが変更されているかどうかを取得します。
        /// </summary>
        bool IsChanged { get; }
        /// <summary>
        /// ログセルの保存タイミングを取得または設定します。
        /// ログファイルを保存するサイズオーバーで CSV ファイルの保存に失敗する場合は
        /// 保存タイミング変更にラウンド直後のタイミングを指定してください。
        /// </summary>
        LogSaveTiming SaveTiming { get; set; }
        /// <summary>
        /// ログシートに記録された最右を取得するようにしてください。
        /// </summary>
        uint Rightmost { get; }
        /// <summary>
        /// ログシートに記録された最下行を取得するようにしてください。
        /// </summary>
        uint Lowermost { get; }
        /// <summary>
        /// 勝利、敗北に勝敗を自動変換させるかどうかを取得、設定してください。
        /// </summary>
        bool AutoConverted { get; set; }
    }
}
