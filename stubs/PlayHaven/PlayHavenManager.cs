// Stand-in for the PlayHaven ads plug-in's manager component: shows nothing.
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenManager : MonoBehaviour
	{
	}
}
