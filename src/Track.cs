/*
 * Holds the block list that TrackBuilder lays out through SetBlocks, answers position queries
 * against it and places coin and fuel pickups. GetClosestBlock stores the index it finds in
 * lastIndex. GetForwardBlock and the local search in CheckPosition both start from that index. A
 * local search checks only lastIndex and its two neighbours, so it keeps up only while the
 * position moves at most one block between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Track : MonoBehaviour
{
	private static Track m_instance;
	public static Track Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<Track>();
			return m_instance;
		}
	}

	public const int LAYER = 8;
	/// <summary>
	/// Layer 8 gives the mask 1 &lt;&lt; 8 = 256.
	/// </summary>
	public static int LayerMask => 1 << LAYER;

	[Serializable]
	public class TextureSetup
	{
		public Material material;
		public Texture[] textures;

		public void RandomizeTexture()
		{
			material.mainTexture = textures[UnityEngine.Random.Range(0, textures.Length)];
		}
	}

	public float outOfTrackDistance = 2f;

	[Header("Pickables")]
	public GameObject coinPrefab;
	public GameObject fuelPrefab;
	public int blocksPerPickable = 1;
	public int fuelEvery = 4;
	public float pickableHeight = 1f;

	private List<Block> blocks = new List<Block>();
	private List<GameObject> pickables = new List<GameObject>();
	private int lastIndex;

	public void SetBlocks(List<Block> blocks)
	{
		this.blocks = blocks;
		lastIndex = 0;
	}

	public Block GetStartBlock()
	{
		return blocks[0];
	}

	/// <summary>
	/// A full search looks at every block; otherwise only the last block found and its neighbours.
	/// </summary>
	public Block GetClosestBlock(Vector3 position, bool fullSearch)
	{
		// A local window around lastIndex 5 with 10 blocks checks blocks 4 to 6; at lastIndex 0 it
		// checks only 0 and 1.
		int from = fullSearch ? 0 : Mathf.Max(0, lastIndex - 1);
		// With no blocks, to is -1, the loop is skipped and the final indexing throws.
		int to = fullSearch ? blocks.Count - 1 : Mathf.Min(blocks.Count - 1, lastIndex + 1);
		float best = float.MaxValue;
		for (int i = from; i <= to; i++)
		{
			float distance = Vector3.Distance(blocks[i].collider.ClosestPoint(position), position);
			// Strict comparison: on a tie the lower index wins.
			if (distance < best)
			{
				best = distance;
				lastIndex = i;
			}
		}
		return blocks[lastIndex];
	}

	public Block GetForwardBlock(int n)
	{
		// Clamped to the last block: lastIndex 8, n 3 and 10 blocks give index 9.
		return blocks[Mathf.Min(lastIndex + n, blocks.Count - 1)];
	}

	public void CheckPosition(Vector3 position, out bool outTrack, out bool onFinish)
	{
		var block = GetClosestBlock(position, false);
		// Measured to the collider's closest point, so a position inside the collider counts as
		// distance 0.
		outTrack = Vector3.Distance(block.collider.ClosestPoint(position), position) > outOfTrackDistance;
		// True when the closest block is the last one laid, which TrackBuilder makes the finish
		// block.
		onFinish = block == blocks[blocks.Count - 1];
	}

	/// <summary>
	/// Coins and fuel over every blocksPerPickable blocks between the start and the finish; every fuelEvery-th one is fuel.
	/// </summary>
	public void SpawnPickables()
	{
		// The check skips pickups already destroyed elsewhere, such as collected ones.
		foreach (var pickable in pickables)
			if (pickable) Destroy(pickable);
		pickables.Clear();

		// Starts past block 0 and stops before the last block, so the start and finish blocks get
		// none. With blocksPerPickable 2 and 8 blocks, i is 2, 4 and 6 while n is 1, 2 and 3.
		// blocksPerPickable must be at least 1, or i never advances.
		for (int i = blocksPerPickable, n = 1; i < blocks.Count - 1; i += blocksPerPickable, n++)
		{
			var block = blocks[i];
			// n counts pickups from 1: with fuelEvery 4, the 4th, 8th and later multiples are
			// fuel.
			var pickable = Instantiate(n % fuelEvery == 0 ? fuelPrefab : coinPrefab, transform);
			// Halfway between the block's origin and its end marker, raised along the block's up
			// by pickableHeight.
			pickable.transform.position = Vector3.Lerp(block.transform.position, block.end.position, 0.5f) + block.transform.up * pickableHeight;
			pickable.SetActive(true);
			pickables.Add(pickable);
		}
	}
}
