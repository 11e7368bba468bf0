/*
 * Forms a graph of muffin spawn points, each listing the points that can come next. The getters
 * pick one of those by a rule: random with a difficulty bias in single player, random excluding
 * one point, farthest from a position, or closest to a position. Gizmos show links, a number icon
 * and the spawn radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class MuffinSpawnPoint : MonoBehaviour 
{
	public MuffinSpawnPoint[] nextMuffinSpawnPoints;
	public float spawnPointRadius = 1.3f;
	
	
	public MuffinSpawnPoint GetNextSpawnPoint(int difficulty)
	{
		if(nextMuffinSpawnPoints.Length > 0)
		{
			if(GamePlayController.Handler as SinglePlayer)
			{
				if(nextMuffinSpawnPoints.Length == 1)
				{
					return nextMuffinSpawnPoints[0];
				}
				else if(difficulty > 1)
				{
					// Random.Range on ints excludes its max, so difficulty above 1 picks from
					// index 1 onward (skipping the first) and otherwise from 0 to Length - 2
					// (skipping the last); with three points that gives 1 or 2 versus 0 or 1.
					return nextMuffinSpawnPoints[Random.Range(1, nextMuffinSpawnPoints.Length)];
				}
				else
				{
					return nextMuffinSpawnPoints[Random.Range(0, nextMuffinSpawnPoints.Length - 1)];
				}	
			}
			else
			{
				if(nextMuffinSpawnPoints.Length == 1)
				{
					return nextMuffinSpawnPoints[0];
				}
				else
				{
					// Outside single player, index 0 is never chosen when there are two or more
					// points.
					return nextMuffinSpawnPoints[Random.Range(1, nextMuffinSpawnPoints.Length)];
				}		
			}
		}
		else
		{
			DebugMuffin.LogError("next muffin spawn points not set on: " + gameObject.name);
			return null;
		}
	}
	
	public MuffinSpawnPoint GetNextSpawnPointDifferentFromOtherMuffinPosition(MuffinSpawnPoint muffinSpawnPoint)
	{
		if(nextMuffinSpawnPoints.Length == 1)
		{
			return nextMuffinSpawnPoints[0];
		}
		
		List<MuffinSpawnPoint> spawnPoints = new List<MuffinSpawnPoint>(nextMuffinSpawnPoints);
		// Removes only the first match, and nothing if the point is absent.
		spawnPoints.Remove(muffinSpawnPoint);
		
		return spawnPoints[Random.Range(0, spawnPoints.Count)];
	}
	
	
	public MuffinSpawnPoint GetNextSpawnPointFarthestFromPoint(Vector3 otherPlayerPosition)
	{
		if(nextMuffinSpawnPoints.Length == 1)
		{
			return nextMuffinSpawnPoints[0];
		}
		
		// The strict comparison keeps the earlier index on ties, and index 0 if every point lies
		// on the position.
		float farthestSqrDistance = 0;
		int indexToReturn = 0;
		for(int i = 0; i < nextMuffinSpawnPoints.Length ; ++i)
		{
			if((nextMuffinSpawnPoints[i].transform.position - otherPlayerPosition).sqrMagnitude > farthestSqrDistance)
			{
				farthestSqrDistance = (nextMuffinSpawnPoints[i].transform.position - otherPlayerPosition).sqrMagnitude;
				indexToReturn = i;
			}
		}
		
		return nextMuffinSpawnPoints[indexToReturn];
	}
	
	public MuffinSpawnPoint GetNextSpawnPointClosestToPoint(Vector3 pointPosition)
	{
		if(nextMuffinSpawnPoints.Length == 1)
		{
			return nextMuffinSpawnPoints[0];
		}
		
		// If every candidate is farther than about 316 units (squared distance 100000), index 0 is
		// returned.
		float closestSqrDistance = 100000;
		int indexToReturn = 0;
		for(int i = 0; i < nextMuffinSpawnPoints.Length ; ++i)
		{
			if((nextMuffinSpawnPoints[i].transform.position - pointPosition).sqrMagnitude < closestSqrDistance)
			{
				closestSqrDistance = (nextMuffinSpawnPoints[i].transform.position - pointPosition).sqrMagnitude;
				indexToReturn = i;
			}
		}
		
		return nextMuffinSpawnPoints[indexToReturn];
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.cyan;
		
		if(nextMuffinSpawnPoints != null && nextMuffinSpawnPoints.Length > 0)
		{
			for(int i = 0 ; i < nextMuffinSpawnPoints.Length ; ++i)
			{
				if(nextMuffinSpawnPoints[i])
				{
					Gizmos.DrawWireSphere(nextMuffinSpawnPoints[i].transform.position, 1.0f);
					Gizmos.DrawLine(transform.position, nextMuffinSpawnPoints[i].transform.position);
				}
			}
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Red for fewer than three next points, yellow for three or more.
		if(nextMuffinSpawnPoints != null && nextMuffinSpawnPoints.Length > 2)
			Gizmos.color = Color.yellow;

		if(name.Contains("_"))
		{
			// E.g. "Spawn_3" gives the icon "Numbers_3"; only the text between the first and
			// second underscores is used.
			string count = name.Split('_')[1];
			Gizmos.DrawIcon(transform.position, "Numbers_" + count);
		}
		
		Gizmos.DrawWireSphere(transform.position, spawnPointRadius);
	}
}
