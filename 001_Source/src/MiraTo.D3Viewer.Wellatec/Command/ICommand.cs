namespace MiraTo.D3Viewer.Wellatec.Command
{
	/// <summary>
	/// インボーカー (メニュー、ボタン、スライダーなど) から実行されるコマンド
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// コマンドを実行する
		/// </summary>
		/// <param name="invoker">実行したインボーカー</param>
		/// <param name="receiver">コマンドを受け取るもの (MainForm)</param>
		void Execute(object invoker, object receiver);
	}
}
