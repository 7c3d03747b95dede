/*
 * Maps a particle type to a prefab under Resources "Particles/", then returns a fresh instance of
 * it. Any type without its own case, including HabitablePlanet, uses the habitable planets prefab.
 */
using UnityEngine;

public class ParticleSystemCreator {
	
	static public GameObject Create(ParticleSystemType particleSystemType)
	{
		GameObject ret = null;
		
		switch (particleSystemType)
		{
		case ParticleSystemType.ShipBackBooster:
			ret = Resources.Load("Particles/NewBackBooster") as GameObject;
			break;
		case ParticleSystemType.ShipFrontBooster:
			ret = Resources.Load("Particles/NewFrontBooster") as GameObject;
			break;
		case ParticleSystemType.ShipSideBoosterLeft:
			ret = Resources.Load("Particles/NewLeftBooster") as GameObject;
			break;
		case ParticleSystemType.ShipSideBoosterRight:
			ret = Resources.Load("Particles/NewRightBooster") as GameObject;
			break;
		case ParticleSystemType.HabitablePlanet:
		default:
			ret = Resources.Load("Particles/HabitablePlanets") as GameObject;
			break;
		}
		
		// If the prefab fails to load, null is returned instead of instantiating.
		if (ret != null) {
			return GameObject.Instantiate(ret) as GameObject;
		}
		
		return null;
	}

	
}
