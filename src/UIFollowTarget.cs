/*
 * Sizes the RectTransform to Offset plus twice Target's local y in height, resetting to Offset on
 * enable. For example, Offset (100,50) with y 20 gives (100,90).
 */
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform Target;
	public Vector2 Offset;

	private RectTransform rectTrans;
	
	void Awake()
	{
		rectTrans = GetComponent<RectTransform>();
	}

	void OnEnable()
	{
		rectTrans.sizeDelta = Offset;
	}

	void Update ()
	{
		rectTrans.sizeDelta = Offset + new Vector2(0, Target.localPosition.y * 2);
	}
}
