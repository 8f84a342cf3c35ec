using System;
using System.Xml.Linq;
using System.Collections.ObjectModel;

namespace ZENRATOR
{
    /// <summary>
    /// 小工具接口
    /// </summary>
    public interface IGadget
    {
        #region IGadget Property
        /// <summary>
        /// 应用程序名称
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// 应用程序版本号
        /// </summary>
        Version AppVersion { get; }

        /// <summary>
        /// 应用程序契约名称
        /// </summary>
        string AppContractName { get; }

        /// <summary>
        /// 应用程序ID
        /// </summary>
        int AppID { get; }

        /// <summary>
        /// 应用程序分组ID
        /// </summary>
        GadgetGroupID GroupID { get; }

        /// <summary>
        /// 应用程序显示顺序
        /// </summary>
        int Order { get; }

        /// <summary>
        /// 应用程序的主页面
        /// 一定要让我获得完整的UserControl,否则WPF会把UserControl拆开难以复原
        /// </summary>
        object MainPage { get; }

        /// <summary>
        /// 矩阵主体服务
        /// </summary>
        IMatrix MatrixService { get; }

        /// <summary>
        /// 应用程序就是稍微设置一下，本应用程序不涉及其他底层数据的
        /// </summary>
        ReadOnlyDictionary<string, string> AppSetup { get; }
        #endregion

        #region IGadget Method
        /// <summary>
        /// 初始化小工具
		/// 应用程序初始化必须在后台线程里操作，否则将可能UI无响应。
		/// 你应该customize这个方法，在启动过程中，插入你自己的代码。
        /// </summary>
        /// <param name="matrixService">矩阵主体服务</param>
        /// <returns>初始化操作是否正确</returns>
        bool Init(IMatrix matrixService);

        /// <summary>
        /// 当小工具被显示的时候接受的消息
        /// </summary>
        /// <returns>操作流程是否继续</returns>
        bool OnShow();

        /// <summary>
        /// 当小工具被隐藏的时候接受的消息
        /// </summary>
        /// <returns>操作流程是否继续</returns>
        bool OnHide();

        /// <summary>
        /// 当系统决定移除应用程序的时候，可能会调用这个方法
        /// 可能会被强行中断
        /// </summary>
        void OnClose();

        /// <summary>
        /// 卸载应用程序
        /// </summary>
        void OnUnInstall();

        /// <summary>
        /// 当接收到Command的时候执行处理程序
        /// </summary>
        /// <param name="cmd">命令语句</param>
        /// <param name="result">返回值</param>
        /// <returns>操作是否成功</returns>
        bool ProcessMatrixCommand(string cmd, ref object result);

        /// <summary>
        /// 当矩阵广播更新信息的时候可能会执行更新
        /// </summary>
        /// <param name="content">当前这个应用程序关心的更新内容</param>
        void ProcessServiceUpdate(XElement content);
        #endregion

    }
}
