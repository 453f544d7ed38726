using System.Collections.Generic;
using UnityEngine;

public class TrackBuilder : MonoBehaviour
{
	public Block startBlock;
	public Block[] segments;
	public Block finishBlock;

	/// <summary>
	/// Lays the blocks end to end; once levels wrap around, the segments come in a random order.
	/// </summary>
	public void BuildTrack(bool asDesigned)
	{
		var blocks = new List<Block>();
		var picker = new PseudoRandom<Block[], Block>(segments);

		void Lay(Block prefab)
		{
			var block = Instantiate(prefab, transform);
			Transform start = blocks.Count == 0 ? transform : blocks[blocks.Count - 1].end;
			block.transform.SetPositionAndRotation(start.position, start.rotation);
			blocks.Add(block);
		}

		Lay(startBlock);
		for (int i = 0; i < segments.Length; i++)
			Lay(asDesigned ? segments[i] : picker.NextElement);
		Lay(finishBlock);

		GetComponent<Track>().SetBlocks(blocks);
		Sky.Instance.Create();
	}
}
