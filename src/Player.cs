/*
 * Shows a character's sprites on a UI Image, driven by an Animator. The trigger methods (Jump,
 * GameOver, StandingGameOver) start animator transitions, and the Set*Animation methods swap the
 * Image sprite. GameOver stores the brick type first, so a later SetGameOverAnimation call can
 * pick the matching death sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
	public Sprite[] IdleSprites;
	public Sprite JumpSprite;

	public Sprite GameOverSprite;
	public Sprite VirusGameOverSprite;
	public Sprite MagmaGameOverSprite;
	public Sprite ElectricGameOverSprite;
	public Sprite StandingGameOverSprite;

	public Image CharacterImage;

	private Animator mAnimator;
	private BrickType mTargetBrickType;

	private readonly int jumpTrigger = Animator.StringToHash("Jump");
	private readonly int gameOverTrigger = Animator.StringToHash("GameOver");
	private readonly int standingGameOverTrigger = Animator.StringToHash("StandingGameOver");

	void Awake()
	{
		mAnimator = GetComponent<Animator>();
	}

	/// <summary>
	/// Nulling IdleSprites makes SetIdleAnimation do nothing until a new array is assigned.
	/// </summary>
	public void Reset()
	{
		CharacterImage.sprite = null;
		IdleSprites = null;
	}

	public void Rebind()
	{
		mAnimator.Rebind();
	}

	public void Jump()
	{
		mAnimator.SetTrigger(jumpTrigger);
	}

	public void GameOver(BrickType brickType)
	{
		mTargetBrickType = brickType;
		mAnimator.SetTrigger(gameOverTrigger);
		// A zero-delta update makes the animator act on the trigger now, not on its next regular
		// update.
		mAnimator.Update(0.0f);
	}

	public void StandingGameOver()
	{
		mAnimator.SetTrigger(standingGameOverTrigger);
	}

	public void SetIdleAnimation(int index)
	{
		// The index is 1-based, so index 3 shows IdleSprites[2].
		if (IdleSprites != null && index <= IdleSprites.Length)
		{
			CharacterImage.sprite = IdleSprites[index - 1];
		}
	}

	public void SetJumpAnimation()
	{
		CharacterImage.sprite = JumpSprite;
	}

	public void SetGameOverAnimation()
	{
		switch (mTargetBrickType)
		{
			case BrickType.VIRUS:
			{
				CharacterImage.sprite = VirusGameOverSprite;
				break;
			}
			case BrickType.MAGMA:
			{
				CharacterImage.sprite = MagmaGameOverSprite;
				break;
			}
			case BrickType.ELECTRIC:
			{
				CharacterImage.sprite = ElectricGameOverSprite;
				// The coroutine keeps changing the sprite after this method returns.
				StartCoroutine(Co_Electric());
				break;
			}
			default:
			{
				CharacterImage.sprite = GameOverSprite;
				break;
			}
		}
	}

	/// <summary>
	/// Flickers between the electric and plain game-over sprites for 0.4 s in total (0.2 + 0.05 +
	/// 0.1 + 0.05), ending on the electric sprite.
	/// </summary>
	private IEnumerator Co_Electric()
	{
		CharacterImage.sprite = ElectricGameOverSprite;
		yield return new WaitForSeconds(0.2f);
		CharacterImage.sprite = GameOverSprite;
		yield return new WaitForSeconds(0.05f);
		CharacterImage.sprite = ElectricGameOverSprite;
		yield return new WaitForSeconds(0.1f);
		CharacterImage.sprite = GameOverSprite;
		yield return new WaitForSeconds(0.05f);
		CharacterImage.sprite = ElectricGameOverSprite;
	}

	public void SetStandingGameOverAnimation()
	{
		CharacterImage.sprite = StandingGameOverSprite;
	}
}
