/// <summary>
/// Four brick kinds, ordered like the brick prefab's Iron, Virus, Magma, Electric children.
/// </summary>
public enum BrickType
{
	IRON,
	VIRUS,
	MAGMA,
	ELECTRIC,
}
