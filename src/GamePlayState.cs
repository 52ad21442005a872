/*
 * Starts the game each time the Animator enters this behaviour's state.
 */
using UnityEngine;

public class GamePlayState : StateMachineBehaviour
{
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameSceneManager.Instance.StartGame();
	}
}
