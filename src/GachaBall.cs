/*
 * Resets a 2D physics ball to a still, non-kinematic body each time it is enabled.
 */
using UnityEngine;

public class GachaBall : MonoBehaviour
{
	private Rigidbody2D mRigidBody;

	private void Awake()
	{
		mRigidBody = GetComponent<Rigidbody2D>();
	}

	private void OnEnable()
	{
		mRigidBody.velocity = Vector3.zero;
		mRigidBody.isKinematic = false;
	}

	public void SetKinematic()
	{
		mRigidBody.isKinematic = true;
	}
}
