/*
 * Fades the attached Image's alpha along curve, restarting at full opacity each time the object is
 * enabled, and deactivates the object once the curve yields zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICaution : MonoBehaviour
{
	public AnimationCurve curve;

	private Image mImage;
	private Color defaultColor;

	private float elapsedTime;

	void Awake()
	{
		mImage = GetComponent<Image>();
		defaultColor = mImage.color;
	}

	void OnEnable()
	{
		elapsedTime = 0;
		defaultColor.a = 1;
		mImage.color = defaultColor;
	}

	void Update()
	{
		// The curve is sampled before time advances, so the first frame uses time zero.
		float value = curve.Evaluate(elapsedTime);
		elapsedTime += Time.deltaTime;

		defaultColor.a = value;
		mImage.color = defaultColor;

		if (value <= 0)
		{
			gameObject.SetActive(false);
		}
	}
}
