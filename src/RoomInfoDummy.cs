/*
 * Builds placeholder room records: a random three-word name plus "wave" and "level" properties,
 * either all random or for a given level with wave 1 and no players.
 */
using UnityEngine;
using System.Collections;


public class RoomInfoDummy {
	public string name;
	public int playerCount;
	public Hashtable customProperties = new Hashtable();
	public RoomInfoDummy()  {
		// Each word is picked on its own, so words can repeat.
		name = 
			Utility.MilitaryCodes[Random.Range(0, Utility.MilitaryCodes.Length)] +" "+ 
			Utility.MilitaryCodes[Random.Range(0, Utility.MilitaryCodes.Length)] +" "+
			Utility.MilitaryCodes[Random.Range(0, Utility.MilitaryCodes.Length)]; 
		// Integer Random.Range excludes its upper bound, so this gives 1 to 3, wave 0 to 99, and
		// level 0 to 4.
		playerCount = Random.Range(1,4);
		customProperties.Add("wave", Random.Range(0,100));
		customProperties.Add("level", Random.Range(0,5));
	}
	public RoomInfoDummy(int level)  {
		name = 
			Utility.MilitaryCodes[Random.Range(0, Utility.MilitaryCodes.Length)] +" "+ 
			Utility.MilitaryCodes[Random.Range(0, Utility.MilitaryCodes.Length)] +" "+
			Utility.MilitaryCodes[Random.Range(0, Utility.MilitaryCodes.Length)]; 
		playerCount = 0;
		customProperties.Add("wave", 1);
		customProperties.Add("level", level);
	}
}
