using UnityEngine;

public static class TransformExtensions
{
	// Copies the local pose of another transform (both are expected under the same parent).
	public static void CopyTransform(this Transform target, Transform source)
	{
		target.localPosition = source.localPosition;
		target.localRotation = source.localRotation;
		target.localScale = source.localScale;
	}
}
