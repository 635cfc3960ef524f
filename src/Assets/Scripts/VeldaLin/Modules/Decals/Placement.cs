/*
 * Chooses fixed or random decal placement; Fixed, value 0, is default.
 */
namespace VeldaLin.Decals
{
	public enum Placement
	{
		Fixed,
		Random
	}
}
