using System.Diagnostics;

namespace PluginLib
{
    /// <summary>
    /// プラグインの基本クラスです。
    /// 基本クラスを継承することで、簡単にプラグインを拡張できます。
    /// なお、派生クラスの初期化処理は OnStart メソッドをオーバーライドするか、
    /// 本クラスのコンストラクタをオーバーロードしてください。
    /// </summary>
    public abstract class PluginBase : IPluginBase
    {
        /// <summary>
        /// プラグインのバージョンを返します。
        /// </summary>
        public System.Version Version
        {
            get
            {
                // Computed once from the file version of the assembly holding the concrete add-on
                // type, then cached. A missing or non-numeric file version makes the Version
                // constructor throw on this first read.
                return _version ??
                  (_version = new System.Version(FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).FileVersion));
            }
        }
        private System.Version _version;

        /// <summary>
        /// プラグインが開始しているかどうかを返します。
        /// </summary>
        public bool IsStarted
        {
            // Start and Stop are counted rather than toggled, so two Starts need two Stops before
            // this reads false.
            get { return _count > 0; }
        }
        private uint _count;

        /// <summary>
        /// プラグインを初期化し、派生クラスの OnStart メソッドを呼び出します。
        /// </summary>
        public void Start()
        {
            _count++;
            OnStart();
        }

        /// <summary>
        /// プラグインを終了し、派生クラスの OnStop メソッドを呼び出します。
        /// </summary>
        public void Stop()
        {
            // Stop never drops the count below zero, yet OnStop still runs on every call, even
            // when the add-on was never started.
            if (_count > 0) _count--;
            OnStop();
        }

        /// <summary>
        /// 派生クラスが実装する初期化処理を表します。
        /// </summary>
        protected abstract void OnStart();

        /// <summary>
        /// 派生クラスが実装する終了処理を表します。
        /// </summary>
        protected abstract void OnStop();

        /// <summary>
        /// 呼び出しが重複している場合に例外を発生するかどうかを取得または設定します。
        /// </summary>
        protected bool ThrowIfDuplicatedStart { private get; set; }
    }
}
