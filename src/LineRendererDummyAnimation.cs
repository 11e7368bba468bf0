/*
 * Draws a Bezier curve through a set of transforms into a LineRenderer on every LateUpdate. The
 * ends go straight to the first and last points, and the lineSegmentCount - 1 points between them
 * are computed with de Casteljau's method. When a limit other than 1000 is set, the last
 * transform's x is clamped to within that distance of the first one. Start sizes the work arrays,
 * so it must run before ShowLine or LateUpdate, and point counts must not change afterwards.
 */
using UnityEngine;

public class LineRendererDummyAnimation : MonoBehaviour 
{
	public Transform[] dummyBezierPoints;

	public LineRenderer lineRenderer;
	/// <summary>
	/// The renderer gets lineSegmentCount + 1 vertices.
	/// </summary>
	public int lineSegmentCount = 6;
	float increaseAmount;
	float t;
	
	private Vector3[] intermediateSegments;
	private Vector3[] tempControlPointsPositions;
	
	int bezierPointsLength;
	/// <summary>
	/// 1000 means no limit; LateUpdate skips clamping only when the value equals 1000 exactly.
	/// </summary>
	private float maxLineLength = 1000;

	public void ShowLine(float aMaxLineLength = 1000)
	{
		maxLineLength = aMaxLineLength;
		ResetTempPoints();
		lineRenderer.enabled = true;
	}
	
	private void ResetTempPoints ()
	{
		Vector3 startingPos = dummyBezierPoints[0].position;
		for (int i = 0; i < lineSegmentCount; i++) 
		{
			// Fills only the first lineSegmentCount entries, all with the start position.
			intermediateSegments[i] = startingPos;
			tempControlPointsPositions[i] = startingPos;
		}
	}
	
	public void LimitLineLength(float maxLength)
	{
		maxLineLength = maxLength;
	}
	
	public Vector3 EndPointPosition
	{
		get
		{
			return dummyBezierPoints[dummyBezierPoints.Length - 1].position;
		}
	}
	
	public Vector3 StartPointPosition
	{
		get
		{
			return dummyBezierPoints[0].position;
		}
	}
	
	void LateUpdate()
	{
		if(maxLineLength != 1000)
		{
			//  Begin Limit the lenght of the line
			if(dummyBezierPoints[dummyBezierPoints.Length - 1].position.x - 
				dummyBezierPoints[0].position.x > 0.0f)
			{
				// Moves the Transform itself, so the clamp persists; e.g. start x 2, end x 10,
				// limit 5 gives end x 7; end x -10 gives max(-3, -10) = -3.
				dummyBezierPoints[dummyBezierPoints.Length - 1].position = new Vector3(
				Mathf.Min(dummyBezierPoints[0].position.x + maxLineLength, 
				dummyBezierPoints[dummyBezierPoints.Length - 1].position.x),
				dummyBezierPoints[dummyBezierPoints.Length - 1].position.y,
				dummyBezierPoints[dummyBezierPoints.Length - 1].position.z);
			}
			else
			{
				dummyBezierPoints[dummyBezierPoints.Length - 1].position = new Vector3(
				Mathf.Max(dummyBezierPoints[0].position.x - maxLineLength, 
				dummyBezierPoints[dummyBezierPoints.Length - 1].position.x),
				dummyBezierPoints[dummyBezierPoints.Length - 1].position.y,
				dummyBezierPoints[dummyBezierPoints.Length - 1].position.z);
			}
		}
		
		//  End Limit The length of the line 
		CustomUpdate();
	}
	
	

	public void HideLine()
	{
		lineRenderer.enabled = false;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Both arrays are indexed both by segment and by control point, so they take the larger
		// count.
		intermediateSegments = new Vector3[Mathf.Max(lineSegmentCount, dummyBezierPoints.Length)];
		tempControlPointsPositions = new Vector3[Mathf.Max(lineSegmentCount, dummyBezierPoints.Length)];
		// E.g. 6 segments gives steps of 1/6, so t runs 1/6 to 5/6 for vertices 1 to 5.
		increaseAmount = 1.0f /lineSegmentCount;
		lineRenderer.SetVertexCount(lineSegmentCount + 1);
		
		bezierPointsLength = dummyBezierPoints.Length;
	}
	
	/// <summary>
	/// Copies the control points, then repeatedly blends neighbours; after count - 1 rounds entry 0
	/// is the curve point. E.g. points 0, 2, 4 at t 0.5: round one gives 1, 3; round two gives 2.
	/// </summary>
	Vector3 PointOnBezierCurveAt(float t, Vector3[] bezierControlPointsPositions)
	{
		intermediateSegments[0] = bezierControlPointsPositions[0];
		intermediateSegments[bezierPointsLength - 1] = bezierControlPointsPositions[bezierPointsLength - 1];
		
		// assign first and last to be the control points
		for(int k = 1; k < bezierPointsLength - 1; k++)
		{
			intermediateSegments[k] = bezierControlPointsPositions[k];
		}
		
		for(int j = 1; j < bezierPointsLength; j++)
		{
			for(int z = 0; z < bezierPointsLength - j; z++)
			{
				intermediateSegments[z] = (1 -t) * intermediateSegments[z] + t * intermediateSegments[z + 1];			
			}
		}
		
		return intermediateSegments[0];
	}
	
	private void CustomUpdate () 
	{
		if(lineRenderer.enabled)
		{
			lineRenderer.SetPosition(0, dummyBezierPoints[0].position);
			lineRenderer.SetPosition(lineSegmentCount, dummyBezierPoints[bezierPointsLength - 1].position);
			
			// This field t is separate from the parameter t that shadows it inside
			// PointOnBezierCurveAt.
			t = increaseAmount;
			int currentSegment = 1;
			
			for(int i = 0; i < bezierPointsLength; i ++)
			{
				tempControlPointsPositions[i] = dummyBezierPoints[i].position;
			}
			
			while(t < 1)
			{
				lineRenderer.SetPosition(currentSegment, PointOnBezierCurveAt(t, tempControlPointsPositions));
				currentSegment ++;
				t += increaseAmount;
			}
		}
	}
}
