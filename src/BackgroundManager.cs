/*
 * Shows a random background texture with a matching effect object, and tints the image's material
 * through a gradient when the score reaches a new positive multiple of 20. UpdateBG swaps the
 * texture and effect and publishes the choice in the static BackgroundIndex. Update polls the
 * score and restarts the tint coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BackgroundManager : MonoBehaviour
{
	public static int BackgroundIndex = 0;

	public GameObject[] BackgroundEffects;
	private GameObject mCurrentEffectObj;
	private RawImage mRawImage;

	private int mCurBackgroundIndex;

	public Gradient GainCoinColorGradient;
	public float Duration;

	private void Awake()
	{
		mRawImage = GetComponent<RawImage>();
		mRawImage.enabled = true;
		UpdateBG();
	}

	public void UpdateBG()
	{
		ResetColor();

		int index;
		do
		{
			// Redraws until the index differs from the current one; since the field starts at 0,
			// the first pick in Awake is 1 or 2.
			index = Random.Range(0,3);
		}
		while(index == mCurBackgroundIndex);
		
		if(mCurrentEffectObj != null)
		{
			Destroy(mCurrentEffectObj);
		}

		mRawImage.texture = Resources.Load<Texture>(string.Format("Backgrounds/bg01_{0:00}", index+1));
		mCurBackgroundIndex = index;
		BackgroundIndex = mCurBackgroundIndex;

		mCurrentEffectObj = GameObject.Instantiate(BackgroundEffects[index]);

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	private int mPrevScore = 0;
	void Update()
	{
		int score = GameSceneManager.Instance.Score;

		if(mPrevScore != score)
		{
			mPrevScore = score;

			// Example: a score of 40 restarts the tint, 41 does not, and 0 never does.
			if(mPrevScore > 0 && mPrevScore % 20 == 0)
			{
				StopAllCoroutines();
				StartCoroutine(Co_GainCoinGradient());
			}
		}
	}

	IEnumerator Co_GainCoinGradient()
	{
		if(Duration <= 0f)
			yield break;

		float time = Duration;
		float inverseDuration = 1f / Duration;

		while(time > 0f)
		{
			// The gradient is played from its end to its start, because time/Duration falls from 1
			// toward 0 as frames pass.
			mRawImage.material.color = GainCoinColorGradient.Evaluate(time * inverseDuration);
			time -= Time.deltaTime;
			yield return null;
		}

		mRawImage.material.color = Color.white * 0.5f;
	}

	void ResetColor()
	{
		mRawImage.material.color = Color.white * 0.5f;
		StopAllCoroutines();
	}
}
