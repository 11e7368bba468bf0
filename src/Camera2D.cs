using UnityEngine;
using System.Collections;

// The gameplay camera. Placed in the scene so that it sees the whole level (the screen extents);
// zooming moves it along z towards the level plane (z = 0) and then it follows the player inside
// those extents. It also shakes, shows the pause view and crossfades to other cameras.
[RequireComponent(typeof(Camera))]
public class Camera2D : MonoBehaviour
{
	[System.Serializable]
	public class CameraFader
	{
		private MonoBehaviour runner;
		private IEnumerator fading;
		
		public void SetRunner(MonoBehaviour aRunner)
		{
			runner = aRunner;
		}
		
		// Shows 'to' over 'from'; once the fade time is over 'from' is switched off.
		public void CrossFade(Camera from, Camera to, float fadeTime)
		{
			StopFading(from);
			fading = CrossFadeCR(from, to, fadeTime);
			runner.StartCoroutine(fading);
		}
		
		public void StopFading(Camera cameraToKeep)
		{
			if (fading != null)
			{
				runner.StopCoroutine(fading);
				fading = null;
			}
			cameraToKeep.enabled = true;
		}
		
		private IEnumerator CrossFadeCR(Camera from, Camera to, float fadeTime)
		{
			to.enabled = true;
			
			yield return new WaitForSeconds(fadeTime);
			
			from.enabled = false;
			fading = null;
		}
	}
	
	public CameraFader cameraFader = new CameraFader();
	
	public float closestZPosition = -8f;
	public float zoomSpeed = 1f;
	public float followSpeed = 5f;
	public float shakeMagnitude = 0.3f;
	
	private Transform xForm;
	private Camera cam;
	private Vector3 extentsCenter;
	private float zoomedOutZ;
	private float zoomInPercent = 0f;
	private bool inPauseView = false;
	private bool zoomTweening = false;
	private float currentZ;
	private Vector3 followPosition;
	private int fastFollowFrames = 0;
	private float fastFollowMultiplier = 1f;
	
	private float shakeTimer = 0f;
	private float shakeTime = 0f;
	private float shakeAmount = 0f;
	private bool shakeVerticalOnly = false;
	
	// How far the camera is zoomed in: 0 shows the screen extents, 1 is the closest view.
	public float ZoomInPercent
	{
		get { return zoomInPercent; }
	}
	
	void Awake()
	{
		xForm = transform;
		cam = camera;
		extentsCenter = xForm.position;
		zoomedOutZ = xForm.position.z;
		currentZ = zoomedOutZ;
		followPosition = extentsCenter;
		cameraFader.SetRunner(this);
	}
	
	void Start()
	{
		GamePlayController gc = GamePlayController.Instance;
		zoomInPercent = Mathf.Clamp01(gc.PrefKeeper.GetValueCSPM<float>("ZoomValue_" + gc.LEVEL_ACTUALLY_LOADED, 0f));
	}
	
	public void ZoomManually(float amount)
	{
		if (!inPauseView && !zoomTweening)
		{
			zoomInPercent = Mathf.Clamp01(zoomInPercent + amount * zoomSpeed * Time.deltaTime);
		}
	}
	
	public void ZoomOutToScreenExtents()
	{
		StopCoroutine("ZoomToZPositionCR");
		zoomTweening = false;
		zoomInPercent = 0f;
	}
	
	public void ZoomToZPosition(float zPosition, float time)
	{
		StopCoroutine("ZoomToZPositionCR");
		StartCoroutine("ZoomToZPositionCR", new Vector2(zPosition, time));
	}
	
	IEnumerator ZoomToZPositionCR(Vector2 zAndTime)
	{
		zoomTweening = true;
		
		float startZ = currentZ;
		float timer = 0f;
		while (timer < zAndTime.y)
		{
			timer += Time.deltaTime;
			currentZ = Mathf.Lerp(startZ, zAndTime.x, timer / zAndTime.y);
			yield return null;
		}
		
		currentZ = zAndTime.x;
		zoomInPercent = Mathf.Clamp01(Mathf.InverseLerp(zoomedOutZ, closestZPosition, currentZ));
		zoomTweening = false;
	}
	
	// The death/pause view shows the whole level; leaving it goes back to the player's zoom.
	public void EnterPauseMenu(bool enter)
	{
		inPauseView = enter;
		
		if (enter)
		{
			StopCoroutine("ZoomToZPositionCR");
			zoomTweening = false;
			currentZ = zoomedOutZ;
			followPosition = extentsCenter;
			xForm.position = new Vector3(extentsCenter.x, extentsCenter.y, zoomedOutZ);
		}
	}
	
	public void StartShaker(Vector2 shakeData)
	{
		StartShaking(shakeData, false);
	}
	
	public void StartVerticalShaker(Vector2 shakeData)
	{
		StartShaking(shakeData, true);
	}
	
	// shakeData: x = strength, y = duration
	private void StartShaking(Vector2 shakeData, bool verticalOnly)
	{
		shakeAmount = shakeData.x * shakeMagnitude;
		shakeTime = shakeData.y;
		shakeTimer = shakeData.y;
		shakeVerticalOnly = verticalOnly;
	}
	
	// After a teleport: jump onto the player for a few frames.
	IEnumerator MoveFastForNow(int frames)
	{
		yield return StartCoroutine(FastFollow(frames, 1000f));
	}
	
	// During a dive: follow much faster for a few frames.
	IEnumerator MoveFastForNow2(int frames)
	{
		yield return StartCoroutine(FastFollow(frames, 4f));
	}
	
	IEnumerator FastFollow(int frames, float multiplier)
	{
		fastFollowFrames = frames;
		fastFollowMultiplier = multiplier;
		
		while (fastFollowFrames > 0)
		{
			yield return null;
		}
		
		fastFollowMultiplier = 1f;
	}
	
	void LateUpdate()
	{
		if (inPauseView)
		{
			return;
		}
		
		float deltaTime = Time.deltaTime;
		
		if (!zoomTweening)
		{
			currentZ = Mathf.MoveTowards(currentZ, Mathf.Lerp(zoomedOutZ, closestZPosition, zoomInPercent), 
				Mathf.Abs(zoomedOutZ - closestZPosition) * deltaTime * 2f);
		}
		
		Vector3 target = extentsCenter;
		PlayerController player = GamePlayController.Instance.playerController;
		if (player && player.XForm && player.gameObject.activeInHierarchy)
		{
			target = player.XForm.position;
		}
		target = ClampToExtents(target);
		
		followPosition = Vector3.Lerp(followPosition, target, Mathf.Clamp01(followSpeed * fastFollowMultiplier * deltaTime));
		if (fastFollowFrames > 0)
		{
			fastFollowFrames--;
		}
		
		Vector3 shakeOffset = Vector3.zero;
		if (shakeTimer > 0f)
		{
			shakeTimer -= deltaTime;
			float strength = shakeAmount * Mathf.Clamp01(shakeTimer / shakeTime);
			shakeOffset = new Vector3(shakeVerticalOnly ? 0f : Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
		}
		
		xForm.position = new Vector3(followPosition.x, followPosition.y, currentZ) + shakeOffset;
	}
	
	// Keeps the view inside what the camera sees from its zoomed out place.
	private Vector3 ClampToExtents(Vector3 target)
	{
		float tanHalfFov = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float outHalfHeight = -zoomedOutZ * tanHalfFov;
		float halfHeight = -currentZ * tanHalfFov;
		float roomY = Mathf.Max(0f, outHalfHeight - halfHeight);
		float roomX = roomY * cam.aspect;
		
		return new Vector3(Mathf.Clamp(target.x, extentsCenter.x - roomX, extentsCenter.x + roomX),
			Mathf.Clamp(target.y, extentsCenter.y - roomY, extentsCenter.y + roomY), 0f);
	}
}
