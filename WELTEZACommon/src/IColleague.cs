namespace ZENRATOR
{
	/// <summary>
	/// 同事
	/// </summary>
	public interface IColleague
	{
		/// <summary>
		/// 作为同事。想必每个人都应该有自己的中介，嗯
		/// </summary>
		Mediator Mediator { get; }

		/// <summary>
		/// 中介发来的通知
		/// </summary>
		/// <param name="message">消息</param>
		/// <param name="args">参数</param>
		void MessageNotification(string message, object args);
	}
}
