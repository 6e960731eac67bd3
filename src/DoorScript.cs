/*
 * Lowers the door once every key block sits within one unit of its endPosition, checking the keys
 * each frame and stopping at the first one that is off.
 */
using UnityEngine; 
using UnityScript.Lang; 
public class DoorScript : MonoBehaviour { 
 
 
 	public GameObject[] keys;

	
	public void Update () {
	
	
	bool ok = true;
	
	
	for (int c = 0; c < keys.Length; c++) {
	Vector3 thisPos = keys[c].transform.position;
	
	Vector3 goodPos = ((BlockMovement)keys[c].GetComponent("BlockMovement")).endPosition;
		
		
		Vector3.Normalize(thisPos);
		Vector3.Normalize(goodPos);
		
		if(thisPos.x != goodPos.x || thisPos.y != goodPos.y||thisPos.z != goodPos.z){
		
		if(Vector3.Distance(thisPos, goodPos)>1){
		
		
		ok = false;
		
		print("bad "+ keys[c].name + " current "+ thisPos + " propper "+goodPos + " dist "+ Vector3.Distance(thisPos, goodPos));
		
		break;
		
		
		}

	
	}
	}
	
	// The door keeps sliding down one unit per second for as long as the condition holds.
	if(ok){
	
		transform.Translate(0,-1 * Time.deltaTime,0);
	}
	}


}
