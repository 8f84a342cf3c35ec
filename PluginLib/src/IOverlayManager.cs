using System.ComponentModel;
using System.Diagnostics;

namespace PluginLib
{
    /// <summary>
    /// ハック後のオーバーレイマネージャのインターフェイスです。
    /// </summary>
    public interface IOverlayManager : INotifyPropertyChanged
    {
        /// <summary>
        /// フレームレートを取得します。
        /// </summary>
        float Fps { get; }
        /// <summary>
        /// VRオーバーレイのサブミット回数を取得します。
        /// </summary>
        float VRSubmitFps { get; }
        /// <summary>
        /// VRオーバーレイの表示回数を取得します。
        /// </summary>
        float VRDisplayFps { get; }
        /// <summary>
        /// オーバーレイマネージャがローカルかつアクティブ状態かどうかを取得します。
        /// </summary>
        bool IsActive { get; }
        /// <summary>
        /// フック先プロセスが VR プロセスの場合に、
        /// オーバーレイマネージャがアクティブ状態かどうかを取得します。
        /// </summary>
        bool IsVRActive { get; }
        /// <summary>
        /// ハック先のアプリケーションプロセスを取得します。
        /// 非ハック状態の場合は値はnullを返します。
        /// </summary>
        Process RemoteProcess { get; }
        /// <summary>
        /// オーバーレイマネージャにメッセージを表示します。
        /// </summary>
        /// <param name="msg">表示するメッセージ。</param>
        void DisplayMessage(string msg);
    }
}
