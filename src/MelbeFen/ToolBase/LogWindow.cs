/*
 * Passes each log entry's label and message unchanged to Debug.Logger.AddLog.
 */
namespace MelbeFen.ToolBase
{
	/// <summary>
	/// ログ（Debug.Logger と同じもの）
	/// </summary>
	public static class LogWindow
	{
		public static void AddLog(string label, object msg)
		{
			Debug.Logger.AddLog(label, msg);
		}
	}
}
