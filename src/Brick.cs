/*
 * Sets a brick up as breakable, either normal or gold by a percent chance, or unbreakable with a
 * type drawn from a range that widens with score. It then shows only the matching child objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class Brick : MonoBehaviour
{
    [System.NonSerialized] public Transform cachedTransform;

    public GameObject BreakableObject;
    public GameObject[] NotBreakableObjects;

    public GameObject NormalBrickObject;
    public GameObject GoldBrickObject;
    [SerializeField] private Image mBrickIcon;

    private bool mBreakable = false;
    private bool mGoldBrick = false;
    private BrickType mBrickType;

    void Awake()
    {
        cachedTransform = transform;
    }

    public void SetBreakBrick(bool breakable, int coinProb)
    {
        mBreakable = breakable;

        if (breakable)
        {
            // Integer Random.Range excludes its upper bound, so this draws 0–99: coinProb 30 gives
            // a 30% gold chance.
            mGoldBrick = (Random.Range(0, 100) < coinProb);
            NormalBrickObject.SetActive(!mGoldBrick);
            GoldBrickObject.SetActive(mGoldBrick);
        }
        else
        {
            // Score 0 gives 1, so only type 0; score 120 gives 3, so types 0–2; capped at 4.
            int damageLevel = Mathf.Min (GameSceneManager.Instance.Score / 50 + 1, 4);
            mBrickType = (BrickType) Random.Range (0, damageLevel);
        }

        BreakableObject.SetActive(breakable);

        for (int i = 0; i < NotBreakableObjects.Length; i++)
        {
            // A breakable brick hides every entry, whatever mBrickType holds.
            NotBreakableObjects[i].SetActive(!breakable && (int) mBrickType == i);
        }
    }

    public void SetBrickIcon()
    {
        if (mBrickIcon.sprite != GameSceneManager.Instance.BrickIconSprite)
        {
            mBrickIcon.sprite = GameSceneManager.Instance.BrickIconSprite;
            // The Image is resized to the new sprite only when the sprite changes.
            mBrickIcon.SetNativeSize();
        }
    }

    public bool IsBreakable()
    {
        return mBreakable;
    }

    public bool IsGoldBrick()
    {
        return mGoldBrick;
    }

    public BrickType GetBrickType()
    {
        return mBrickType;
    }
}
