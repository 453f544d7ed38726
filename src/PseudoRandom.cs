/*
 * Picks indices from a collection at random while discouraging repeats. Each index has a weight,
 * and the weights always sum to the starting count. A pick zeroes the chosen weight and spreads it
 * over the others, so the same index can't come up twice in a row. When the collection's size
 * changes, the weights are resized and rebalanced so their total stays the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PseudoRandom<T, U> where T : IEnumerable<U>
{
	private float[] p;
	private float pSum;
	private T source;
	private int m_count;
	private int Count
	{
		set
		{
			if (value < 1)
			{
				throw new Exception("PseudoRandom cannot be used on the EMPTY collection.");
			}

			m_count = value;
		}
		get
		{
			return m_count;
		}
	}

	public PseudoRandom(T source)
	{
		this.source = source;
		Count = source.Count();
		p = new float[Count];

		for (int i = 0; i < Count; i++)
		{
			p[i] = 1f;
		}

		// pSum is never recomputed: Rebalance, UpdateCount and RemoveNegatives all keep the total
		// equal to this initial count.
		pSum = Count;
	}

	public int NextIndex
	{
		get
		{
			int count = source.Count();

			if (Count != count)
			{
				Count = count;
				UpdateCount();
			}

			float searchValue = UnityEngine.Random.Range(0f, pSum);

			int i;
			float currentSum = 0;
			// Walks cumulative weights until one passes the random value. With weights 0, 1.5, 1.5
			// and a value of 1.0, index 0 adds nothing and index 1 is chosen. A zero weight can't
			// be the one that passes.
			for (i = 0; i < p.Length; i++)
			{
				if (currentSum + p[i] > searchValue)
					break;

				currentSum += p[i];
			}

			// Guards the case where the random value equals pSum and the walk runs off the end.
			if (i == p.Length)
				i--;

			Rebalance(i);

			return i;
		}
	}
	public U NextElement
	{
		get
		{
			// Copies the source into a list on every call, so a source that yields items in a
			// changing order changes which element an index means.
			return source.ToList()[NextIndex];
		}
	}

	private void UpdateCount()
	{
		float[] newP = new float[Count];

		int oldCount = p.Length;

		if (oldCount < Count)
		{
			for (int i = 0; i < Count; i++)
			{
				if (i < oldCount)
				{
					// Growing spreads the new entries' weight, 1/Count each, as an equal cut from
					// the old ones. For example, going from 2 to 4 takes 2/4/2 = 0.25 from each
					// old weight and gives each new one 0.25.
					newP[i] = p[i] - ((float)(Count - oldCount) / Count / oldCount);
				}
				else
				{
					newP[i] = 1f / Count;
				}
			}
		}
		else
		{
			float addition = 0f;

			// Shrinking gives the dropped entries' total weight back evenly to the ones that
			// remain.
			for (int i = Count; i < oldCount; i++)
			{
				addition += p[i];
			}

			for (int i = 0; i < Count; i++)
			{
				newP[i] = p[i] + (addition / Count);
			}
		}

		p = newP;
		RemoveNegatives();
	}

	private void RemoveNegatives()
	{
		List<int> idxToRemove = new List<int>();

		float totalReduce = 0;

		for (int i = 0; i < Count; i++)
		{
			if (p[i] < 0f)
			{
				idxToRemove.Add(i);
				totalReduce += -p[i];
				p[i] = 0;
			}
		}

		bool hasNewNegatives = false;

		int removesCnt = idxToRemove.Count();
		if (removesCnt > 0)
		{
			int positivesCnt = this.p.Count(pp => pp > 0);
			// Zeroed negatives are paid for by an equal cut from every positive weight; if that
			// drives any below zero, the pass repeats.
			float reduce = totalReduce / positivesCnt;

			for (int i = 0; i < Count; i++)
			{
				if (p[i] > 0f)
				{
					p[i] -= reduce;

					hasNewNegatives |= p[i] < 0;
				}
			}
		}

		if (hasNewNegatives)
			RemoveNegatives();
	}

	private void Rebalance(int lastResult)
	{
		if (p.Length < 2)
			return;

		// With weights 1, 1, 1 and a pick of index 0, each of the other two gains 0.5, giving 0,
		// 1.5, 1.5.
		var redistribution = p[lastResult] / (p.Length - 1);

		for (int i = 0; i < p.Length; i++)
		{
			if (i == lastResult)
				p[i] = 0f;
			else
				p[i] += redistribution;
		}
	}
}
