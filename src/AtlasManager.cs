using UnityEngine;

public static class AtlasManager
{
	// Sprites of an atlas live under Resources/<atlasName>/; null when there is no such sprite.
	public static Sprite GetSprite(string atlasName, string spriteName)
	{
		return Resources.Load<Sprite>(atlasName + "/" + spriteName);
	}
}
