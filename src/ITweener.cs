using UnityEngine;

/// <summary>
/// A short scale pop of its own transform: up to 1.2 times and back over 0.2 s.
/// </summary>
public class ITweener : MonoBehaviour
{
	private const float DURATION = 0.2f;
	private const float PEAK = 0.2f;

	private float mTime = DURATION;
	private Vector3 mBaseScale = Vector3.one;

	public void Play()
	{
		// The resting scale is taken only while idle, so a restart mid-pop does not grow it.
		if (mTime >= DURATION)
			mBaseScale = transform.localScale;

		mTime = 0.0f;
	}

	void Update()
	{
		if (mTime >= DURATION)
			return;

		// Unscaled time, so the pop also finishes while the game is paused.
		mTime = Mathf.Min(mTime + Time.unscaledDeltaTime, DURATION);
		float half = mTime / DURATION * 2.0f;
		float rise = half <= 1.0f ? half : 2.0f - half;
		transform.localScale = mBaseScale * (1.0f + PEAK * rise);
	}
}
