using UnityEngine;
using UnityEngine.UI;

public class PhysicsItem : MonoBehaviour
{
    [SerializeField] private Image mItemIcon;

    private Rigidbody2D mRigidbody;

    void Awake()
    {
        mRigidbody = GetComponent<Rigidbody2D>();
    }

    public void SetItemIcon()
    {
        if (mItemIcon.sprite != GameSceneManager.Instance.BrickIconSprite)
        {
            mItemIcon.sprite = GameSceneManager.Instance.BrickIconSprite;
            mItemIcon.SetNativeSize();
        }
    }

    /// <summary>
    /// Shows the piece at position and throws it upward, to a random side.
    /// </summary>
    public void Appear(Vector3 position)
    {
        transform.position = position;
        transform.rotation = Quaternion.identity;
        // Activated before the throw, so a pooled item that never woke gets its Rigidbody2D in
        // Awake first.
        gameObject.SetActive(true);
        mRigidbody.velocity = new Vector2(Random.Range(-3.0f, 3.0f), Random.Range(4.0f, 7.0f));
    }

    public void Disappear()
    {
        gameObject.SetActive(false);
    }
}
