/*
 * Shows a rating by giving the first count star renderers the full material and the rest the empty
 * one.
 */
using UnityEngine;

/// <summary>
/// Level stars.
/// </summary>
[AddComponentMenu("Game Specific/Buttons/Level Stars")]
[DisallowMultipleComponent]
public class LevelStars : MonoBehaviour
{
	/// <summary>
	/// The stars.
	/// </summary>
	public Renderer[] stars;
	/// <summary>
	/// The star full material.
	/// </summary>
	public Material starFullMaterial;
	/// <summary>
	/// The star empty material.
	/// </summary>
	public Material starEmptyMaterial;

	/// <summary>
	/// Sets the stars count.
	/// </summary>
	/// <param name="count">Count.</param>
	public void SetStarsCount(int count)
	{
		// Each case writes all five slots, so stars needs at least five entries, or the assignment
		// throws IndexOutOfRangeException. Entries past the fifth are never touched. For example,
		// count 3 makes stars 0, 1 and 2 full and stars 3 and 4 empty.
		switch (count)
		{
			case 0:
				// Zero still rewrites every star, so a rating shown earlier is cleared.
				stars[0].material = starEmptyMaterial;
				stars[1].material = starEmptyMaterial;
				stars[2].material = starEmptyMaterial;
				stars[3].material = starEmptyMaterial;
				stars[4].material = starEmptyMaterial;
				break;
			case 1:
				stars[0].material = starFullMaterial;
				stars[1].material = starEmptyMaterial;
				stars[2].material = starEmptyMaterial;
				stars[3].material = starEmptyMaterial;
				stars[4].material = starEmptyMaterial;
				break;
			case 2:
				stars[0].material = starFullMaterial;
				stars[1].material = starFullMaterial;
				stars[2].material = starEmptyMaterial;
				stars[3].material = starEmptyMaterial;
				stars[4].material = starEmptyMaterial;
				break;
			case 3:
				stars[0].material = starFullMaterial;
				stars[1].material = starFullMaterial;
				stars[2].material = starFullMaterial;
				stars[3].material = starEmptyMaterial;
				stars[4].material = starEmptyMaterial;
				break;
			case 4:
				stars[0].material = starFullMaterial;
				stars[1].material = starFullMaterial;
				stars[2].material = starFullMaterial;
				stars[3].material = starFullMaterial;
				stars[4].material = starEmptyMaterial;
				break;
			case 5:
				stars[0].material = starFullMaterial;
				stars[1].material = starFullMaterial;
				stars[2].material = starFullMaterial;
				stars[3].material = starFullMaterial;
				stars[4].material = starFullMaterial;
				break;
			// A negative count, or one above five, changes nothing and leaves the materials the
			// stars already had.
			default:
				break;
		}
	}
}
