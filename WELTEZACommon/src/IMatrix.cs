using System;
using System.Xml.Linq;
using System.Windows;

namespace ZENRATOR
{
	/// <summary>
	/// 矩阵服务接口
	/// </summary>
    public interface IMatrix
    {
        /// <summary>
        /// 发送一条通知mat
        /// 以异步方式处理请求并给出响应。
        /// </summary>
        /// <param name="sender">请求的小工具身份</param>
        /// <param name="request">请求内容</param>
        /// <returns>发送成功，但没有响应</returns>
        bool SendRequest(IGadget sender, XElement request);

        /// <summary>
        /// 发送mat
        /// </summary>
		/// <param name="sender">请求的小工具身份</param>
		/// <param name="request">请求内容</param>
		/// <param name="buffer">附加buff</param>
        /// <returns>发送成功，但没有响应</returns>
        bool SendRequest(IGadget sender, XElement request, byte[] buffer);
		
		/// <summary>
		/// 发送mat并更新进度
		/// </summary>
		/// <param name="sender">请求的小工具身份</param>
		/// <param name="request">请求内容</param>
		/// <param name="buffer">附加buff</param>
		/// <param name="progress">进度更新回调</param>
		/// <returns>发送成功，但没有响应</returns>
        bool SendRequest(IGadget sender, XElement request, byte[] buffer, IProgress<double> progress);

        /// <summary>
        /// 发送一条通知
        /// 以同步方式处理请求并给出响应，请求将会等待处理结果返回后继续执行下去。
        /// </summary>
        /// <param name="sender">请求的小工具身份</param>
        /// <param name="request">请求内容</param>
        /// <returns>请求的处理结果</returns>
        WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request);



        /// <summary>
        /// 发送一条通知
        /// </summary>
        /// <param name="sender">请求的小工具身份</param>
        /// <param name="request">请求内容</param>
		/// <param name="buffer">随命令提交的额外数据</param>
        /// <returns>请求的处理结果</returns>
        WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request, byte[] buffer);

		/// <summary>
		/// 发送一条通知
		/// </summary>
		/// <param name="sender">请求的小工具身份</param>
		/// <param name="request">请求内容</param>
		/// <param name="serviceProgress">回调更新进度</param>
		/// <returns>请求的处理结果</returns>
		WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request, IProgress<double> serviceProgress);
		
        /// <summary>
        /// 发送一条通知
        /// </summary>
        /// <param name="sender">请求的小工具身份</param>
        /// <param name="request">请求内容</param>
		/// <param name="buffer">随命令提交的额外数据</param>
        /// <param name="sendProgress">发送请求的进度</param>
        /// <param name="serviceProgress">收到响应的进度</param>
        /// <returns>请求的处理结果</returns>
        WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request, byte[] buffer, IProgress<double> sendProgress, IProgress<double> serviceProgress);

		/// <summary>
		/// 开启通讯中的加载动画
		/// </summary>
		void StartLoadingAnimation();

		/// <summary>
		/// 停止通讯中的加载动画
		/// </summary>
		void StopLoadingAnimation();
    }

    /// <summary>
    /// 矩阵协议返回的进度数据
    /// </summary>
    public interface IProgressData
    {
        /// <summary>
        /// 加载XElement
        /// </summary>
        /// <param name="source">XML</param>
        void Load(XElement source);
    }
}
