/*
 * Switches legacy ParticleEmitters: Activate emits one burst from emitters flagged one-shot and
 * turns on continuous emission for the rest; Deactivate turns emission off on all.
 */
using UnityEngine;

public class ParticleSystemActivator : MonoBehaviour 
{
	public ParticleEmitter[] particleEmitters;
	/// <summary>
	/// Matched to particleEmitters by index, so it needs at least as many entries.
	/// </summary>
	public bool[] emmiterIsOneShot;
	public void Activate()
	{
		if(particleEmitters.Length > 0)
		{
			for(int i = 0 ; i < particleEmitters.Length ; i ++)
			{
				if(emmiterIsOneShot[i])
					particleEmitters[i].Emit();
				else
					particleEmitters[i].emit = true;
			}
		}
	}
	

	public void Deactivate()
	{
		if(particleEmitters.Length > 0)
		{
			for(int i = 0 ; i < particleEmitters.Length ; i ++)
				particleEmitters[i].emit = false;
		}
	}
}
