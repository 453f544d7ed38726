/*
 * Picks a random planet look: Create shuffles the planets that have globes and applies the first,
 * doing nothing if none qualify. Apply sets the skybox and fog, activates a random globe,
 * randomizes the track texture and records itself as Current.
 */
using System;
using System.Linq;
using UnityEngine;
public class Sky : MonoBehaviour
{
	[Serializable]
	public class PlanetSetup
	{
		public Material skyboxMaterial;
		public Track.TextureSetup trackTexture;
		public Color fogColor;
		public SkyGlobe[] globes;
		public static PlanetSetup Current { get; private set; }
		public void Apply()
		{
			RenderSettings.skybox = skyboxMaterial;
			RenderSettings.fogColor = fogColor;
			float farClipPlane = Camera.main.farClipPlane;
			// Fog begins at a third of the main camera's far clip distance and is full at the far
			// clip.
			RenderSettings.fogStartDistance = farClipPlane * 0.33f;
			RenderSettings.fogEndDistance = farClipPlane;
			if (globes != null && globes.Length != 0)
			{
				globes[UnityEngine.Random.Range(0, globes.Length)].Activate();
			}
			trackTexture.RandomizeTexture();
			Current = this;
		}
	}
	private static Sky m_instance;
	public PlanetSetup[] planets;
	public static Sky Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType<Sky>();
			}
			return m_instance;
		}
	}
	public void Create()
	{
		IOrderedEnumerable<PlanetSetup> candidates = from x in planets
			where x.globes != null && x.globes.Length != 0
			orderby UnityEngine.Random.value
			select x;
		if (candidates.Count() > 0)
		{
			candidates.First().Apply();
		}
	}
}
