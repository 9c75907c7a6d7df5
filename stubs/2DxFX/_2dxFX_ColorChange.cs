// Stand-in for _2dxFX_ColorChange (2DxFX shader effects): the color-change effect's brightness.
using UnityEngine;

public class _2dxFX_ColorChange : MonoBehaviour
{
	public float _ValueBrightness = 1f;
}
