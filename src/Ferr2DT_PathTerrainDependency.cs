/*
 * Declares terrain fill modes, edge directions, and a path interface whose Build takes a
 * full-rebuild flag.
 */
using UnityEngine;

public enum Ferr2DT_FillMode
{
	Closed,
	Skirt,
	None,
	InvertedClosed,
	FillOnlyClosed,
	FillOnlySkirt
}

public enum Ferr2DT_TerrainDirection {
	Top,
	Left,
	Right,
	Bottom,
	None = 100
}

public interface Ferr2D_IPath {
	void Build(bool aFullRebuild);
}
