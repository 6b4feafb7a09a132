// Stand-in for UnbiasedTime (cheat-proof clock plugin): the machine clock, which a test may move.
// Set Offset to shift it, or SetNow(..) to pin it; ResetNow() returns to the plain machine clock.
using System;

public class UnbiasedTime
{
	private static UnbiasedTime sInstance;

	// Added to the machine clock (ignored while pinned by SetNow).
	public static TimeSpan Offset = TimeSpan.Zero;

	private static DateTime? sPinnedUtc;

	public static UnbiasedTime Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new UnbiasedTime();
			return sInstance;
		}
	}

	// Local time.
	public DateTime Now()
	{
		return UtcNow().ToLocalTime();
	}

	public DateTime UtcNow()
	{
		if (sPinnedUtc.HasValue)
			return sPinnedUtc.Value;
		return DateTime.UtcNow + Offset;
	}

	// Pins the clock at the given time (local unless it is marked Utc).
	public static void SetNow(DateTime now)
	{
		sPinnedUtc = now.Kind == DateTimeKind.Utc ? now : DateTime.SpecifyKind(now, DateTimeKind.Local).ToUniversalTime();
	}

	// Back to the machine clock with no offset.
	public static void ResetNow()
	{
		sPinnedUtc = null;
		Offset = TimeSpan.Zero;
	}
}
