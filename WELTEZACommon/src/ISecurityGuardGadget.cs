using System;
using System.Windows;

namespace ZENRATOR
{
    /// <summary>
    /// 密钥口令强度
    /// </summary>
    public enum PasswordStrength
    {
        /// <summary>
        /// None is 0, so an unset PasswordStrength reads as None; order isn't weakest to strongest,
        /// so never compare levels numerically.
        /// </summary>
        None,       //无密码
        Strong,     //密码强度强
        Medium,     //密码强度中等
        Weak        //密码强度弱
    }
    /// <summary>
    /// Authenticate returns the sign-in result; the mask callback receives a bool when the form
    /// closes.
    /// </summary>
    public interface ISecurityGuardGadget
    {
        /// <summary>
        /// 执行身份认证对话框
        /// </summary>
        /// <returns>登录结果</returns>
        bool Authenticate();

        /// <summary>
        /// 设置遮罩行为
        /// </summary>
        /// <param name="callback">窗体关闭时的回调函数</param>
        void SetMaskActionCallback(Action<bool> callback);
    }
}
