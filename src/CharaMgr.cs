/// <summary>
/// Delays a global hit-stop: setHitStop queues a frame count, update skips two calls before
/// activating it, then decrements once per call, and IsHitStop holds while above zero.
/// </summary>
public class CharaMgr
{
	private static int mHitStopLatency;

	private static int mRequestHitStop;

	private static int mHitStop;

	public static bool IsHitStop => mHitStop > 0;

	public static void setHitStop(int frame)
	{
		mRequestHitStop = frame;
		mHitStopLatency = 2;
	}

	public static void update()
	{
		if (mHitStopLatency > 0)
		{
			mHitStopLatency--;
			return;
		}
		if (mHitStop > 0)
		{
			mHitStop--;
		}
		if (mRequestHitStop > 0)
		{
			mHitStop = mRequestHitStop;
			mRequestHitStop = 0;
		}
	}
}
