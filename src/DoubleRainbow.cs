/*
 * Level actor that a level hands to GamePlayController.DoubleRainbowEffect (through LevelSetUp).
 * The code calls none of its members; it only has to exist in the level that has it.
 */
using UnityEngine;

public class DoubleRainbow : MonoBehaviour {
}
