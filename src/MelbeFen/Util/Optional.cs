namespace MelbeFen.Util
{
	/// <summary>
	/// 値の入れ物（参照で共有するため）
	/// </summary>
	public class Optional<T>
	{
		public T Value { get; set; }
	}
}
