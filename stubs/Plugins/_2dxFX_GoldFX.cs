// Stands in for the 2DxFX GoldFX sprite effect store asset (not available here): enabled is the effect.
using UnityEngine;

public class _2dxFX_GoldFX : Behaviour
{
}
