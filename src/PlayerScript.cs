/*
 * Holds the beam index, 0 to 2, which picks both the particle color and the axis BlockMovement
 * drags along; the scroll wheel or the Q and E keys step it with wraparound.
 */
using UnityEngine; 
using UnityScript.Lang; 
public class PlayerScript : MonoBehaviour { 
 
 	

 	public GameObject[] exits;
	 public 	string[] nextScene;

 	public int beam = 1;
 	public 	Color[] colors = new Color[] { Color.red, Color.yellow, Color.blue };

 	
 	public void OnTriggerEnter(Collider c){
	
	// exits and nextScene are paired by index, so nextScene needs an entry for each exit.
	for (int d = 0; d < exits.Length; d++) {
	
		if(c.gameObject == exits[d]){
	Application.LoadLevel(nextScene[d]);
	}}
	
	
	}

 	
 	
 	public void Awake () {
 	
 		Screen.lockCursor = true;
 		
 		
 		} 
 	public void Update(){
 		
	if((Input.GetAxis ("Mouse ScrollWheel") < 0)|| Input.GetKeyDown("q")){
		beam --;
		if(beam <= -1){
		beam = 2;
		}
		
		updateColor();
	
	}
	if((Input.GetAxis ("Mouse ScrollWheel")> 0)|| Input.GetKeyDown("e")){
		beam ++;
		
		if(beam >= 3){
		beam = 0;
		}
		
		
		
		updateColor();
		}
 		
 		if(Input.GetMouseButtonDown(0)){
 		
	audio.Play();
 		
 	}
 		}


 		public void updateColor(){
 		    
 // Every color key of the child particle animator is set to the current beam's color.
 ParticleAnimator p = (ParticleAnimator)GetComponentInChildren(typeof(ParticleAnimator));
        Color[] colorAnim = p.colorAnimation;
        for (int i = 0; i < colorAnim.Length; i++) {
            colorAnim[i] = colors[beam];
        }
        p.colorAnimation = colorAnim;
 		    
 		}




}
