using UnityEngine;
using System.Collections;

// Floating text taken from an Instantiator pool: shows a score or a word, rises and hides itself.
public class Score3DText : MonoBehaviour
{
	public TextMesh textMesh;
	public float lifeTime = 1f;
	public float riseSpeed = 1.5f;
	
	public void SetText(string text)
	{
		textMesh.text = text;
	}
	
	public void SetTextValue(int value)
	{
		textMesh.text = "+" + value;
	}
	
	void OnEnable()
	{
		StartCoroutine(RiseAndHide());
	}
	
	IEnumerator RiseAndHide()
	{
		float timer = lifeTime;
		
		while (timer > 0f)
		{
			transform.position += Vector3.up * riseSpeed * Time.deltaTime;
			timer -= Time.deltaTime;
			yield return null;
		}
		
		gameObject.SetActive(false);
	}
}
