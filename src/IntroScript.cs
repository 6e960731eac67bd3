/*
 * Any left click loads the scene named in firstScene.
 */
using UnityEngine; 
using UnityScript.Lang; 
public class IntroScript : MonoBehaviour { 
 
 
  	public string firstScene;

	
	public void Update(){
if(Input.GetMouseButtonDown(0)){
		
		Application.LoadLevel(firstScene);
		
		}
		
		
		}
	
}
