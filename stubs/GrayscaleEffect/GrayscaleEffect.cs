// Stand-in for the grayscale camera image effect: no rendering, the component keeps its enabled state only.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
}
