namespace VeldaLin.Decals
{
	/// <summary>
	/// Organizational is 0, so an unset DecalView field defaults to it.
	/// </summary>
	public enum DecalView
	{
		/// <summary>
		/// Shows multiple DecalPrefabs (no atlas).
		/// </summary>
		Organizational,

		/// <summary>
		/// Shows DecalAtlas designs (requires an atlas to be loaded).
		/// </summary>
		Atlas
	}
}
