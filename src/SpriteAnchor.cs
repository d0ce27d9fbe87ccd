/// <summary>
/// Where a sprite's origin sits along one axis: its centre, its minimum edge or its maximum edge.
/// </summary>
public enum SpriteAnchor
{
	Center = 0,
	Minimum,
	Maximum,
}
