/*
 * Holds inspector-tunable play settings; TimerRecoveryValue is const, so the inspector cannot
 * change it.
 */
using UnityEngine;

public class GameParams : MonoBehaviour
{
	public RectTransform MaskTransform;

	public AnimationCurve BlockSpeedByScore;

	public float BLOCK_MOVE_SPEED = 300f;
	public float PLAYER_POS_X = 66f;
	public float BRICK_START_POS_Y = -113f;
	
	public const float TimerRecoveryValue = 20f;

	//0~100
	public int CoinBrickProb = 10;
}
