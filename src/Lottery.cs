/*
 * Picks an ID at random with probability proportional to its weight. It draws a number in [0,
 * total) and returns the first ID whose running weight sum exceeds it. Example: {1:30, 2:70} with
 * a draw of 45 returns 2. An empty dictionary or zero total returns 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lottery
{

	public static int GetRewardID_Int(Dictionary<int, int> objDic)
	{
		List<WeightInfo> weightlist = new List<WeightInfo>(objDic.Keys.Count);
		foreach (var kv in objDic)
		{
			weightlist.Add(new WeightInfo { ID = kv.Key, Weight = kv.Value });
		}

		int total = 0;
		for (int i = 0; i < weightlist.Count; i++)
			total += weightlist[i].Weight;
		int randomNum = UnityEngine.Random.Range(0, total);

		int current = 0;
		int rewardID = 0;
		for (int i = 0; i < weightlist.Count; i++)
		{
			current += weightlist[i].Weight;
			if (current > randomNum)
			{
				rewardID = weightlist[i].ID;
				break;
			}
		}
		return rewardID;
	}

	private class WeightInfo
	{
		public int Weight;
		public int ID;
	}
}
