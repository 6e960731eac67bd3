/*
 * Lets the player drag a block with the mouse along one axis at a time and snaps it onto a grid.
 * On mouse down the body turns non-kinematic, changeRay picks a free axis from the PlayerScript
 * beam, and lockMovement freezes the other axes. Update then hangs a kinematic dragger with a
 * FixedJoint at the clicked point, and DragObject moves that dragger along the camera ray. A
 * contact with anything outside ignoreCollisions clears isSafe, which ends the drag and snaps the
 * block. On mouse up the block snaps again and turns kinematic.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic;
using UnityScript.Lang; 
    public class BlockMovement : MonoBehaviour { 
    public float  spring = 50.0f; 
    public float  damper = 5.0f; 
    public float  drag = 10.0f; 
    public float  angularDrag = 5.0f; 
    public float  distance = 0.2f; 
    public bool  attachToCenterOfMass = true; 
    /// <summary>
    /// Grid step for RoundNum; it must be positive.
    /// </summary>
    public float lockToNearest = .1f;
 	public Vector3 endPosition;
    public GameObject[] ignoreCollisions;
	
 	
private Vector3 tweenTo; 

 	
 	
    private FixedJoint dragJoint; 
	
	/// <summary>
	/// Cleared by a non-ignored collision and set again when it ends; while false, Update stops
	/// recording positions and the drag loop exits.
	/// </summary>
	private bool isSafe = true;
 	/// <summary>
 	/// Position from the last frame in which isSafe held; lastSafe2 trails it by one frame and is
 	/// where OnCollisionStay puts the block back.
 	/// </summary>
 	private Vector3 lastSafe;
 		private Vector3 lastSafe2;
/// <summary>
/// Set by the first OnCollisionStay call, so only later calls during the same contact move the
/// block.
/// </summary>
private bool stillIn = false;
    public bool lockX;
    public bool lockY;
    public bool lockZ;

 	public void Start  () { 
 		
 		
	setUpConstraints();
	for (int c = 0; c < ignoreCollisions.Length; c++)
Physics.IgnoreCollision(ignoreCollisions[c].collider, collider);
 	}
	


	

	/// <summary>
	/// Freezes the locked position axes and all rotation.
	/// </summary>
	public void setUpConstraints  () { 
 		if(lockX){
  		rigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
  		}
		if(lockY){

  		rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
  		}
  		if(lockZ){

  		rigidbody.constraints |= RigidbodyConstraints.FreezePositionZ;
  		}
	
  		// Rotation is always frozen, so the block only slides.
  		rigidbody.constraints |= RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
	} 



	

    public void OnCollisionEnter (Collision c){ 
    
        bool ok = false; 
        for(int o = 0; o<ignoreCollisions.Length; o++){ 
        if(c.gameObject == ignoreCollisions[o]){ 
            ok = true; 
            break; 
        } 
    } 
    if(!ok){ 
        
			isSafe = false;
 			Round();
        
        
        } 
    } 
       	
       	public void OnCollisionStay (Collision c) { 
if(stillIn)
       		    		transform.position = lastSafe2;
       		    		
       		    		stillIn = true;
       		}


    public void OnCollisionExit (Collision c){ 
        bool ok = false; 
 
			
        for(int o = 0; o<ignoreCollisions.Length; o++){ 
        if(c.gameObject == ignoreCollisions[o]){ 
            ok = true; 
            break; 
        } 
    } 
    if(!ok){ 
        
			isSafe = true; 
			stillIn = false;
        } 
    } 


	

	public void OnMouseUp  () { 
		Round();
			

		// Kinematic after release, so the snapped block stays put and physics no longer pushes it.
		rigidbody.isKinematic = true;

	} 

	

		public void OnMouseDown () { 
	
			rigidbody.isKinematic = false;
	
			changeRay();


		} 


 		public void changeRay () {
 		    
 		    PlayerScript ps = (PlayerScript)FindCamera().GetComponent("PlayerScript");
 		
 		        // If the beam points along a locked axis, step to the next one; with lockX and
 		        // lockY set, beam 0 becomes 2 without lockZ being checked.
 		        if(ps.beam == 0 && lockX){
 		            
 		        
                    if(!lockY){
                    
                        ps.beam = 1; 
                    }
                    else{ 
                         ps.beam = 2;
                    }
                    
                } 
                
                  else if(ps.beam == 1 && lockY){
 		            
 		        
                    if(!lockZ){
                    
                        ps.beam = 2; 
                    }
                    else{ 
                         ps.beam = 0;
                    }
                    
                } 
                
                   else if(ps.beam == 2 && lockZ){
 		            
 		        
                    if(!lockX){
                    
                        ps.beam = 0; 
                    }
                    else{ 
                         ps.beam = 1;
                    }
                    
                }


 		    lockMovement(ps.beam);
 		    ps.updateColor();
 		
 		
 		}
 		
 		

		

	

	

		public void lockMovement (int dir){ 
		
			
			if (dir == 0)
			{
     		// Each branch frees only the position axis matching dir (0 = X, 1 = Y, 2 = Z) and
     		// replaces, rather than adds to, the constraints from setUpConstraints; any other dir
     		// leaves them unchanged.
     		rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY  |RigidbodyConstraints.FreezeRotationZ;
     		}
     		else if(dir == 1)
     		{
     		rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX  | RigidbodyConstraints.FreezeRotationY  |RigidbodyConstraints.FreezeRotationZ;
     		}
     		else if (dir == 2)
			{
     		rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX  | RigidbodyConstraints.FreezeRotationY  |RigidbodyConstraints.FreezeRotationZ;
 
			}
		} 


 
	public void Round  () { 
 		transform.position = new Vector3(RoundNum(transform.position.x), RoundNum(transform.position.y), RoundNum(transform.position.z));
		}
		

public float RoundNum (float num){ 
	// C# % keeps the sign of num, so negative remainders are shifted into 0..step; with a step of
	// 0.1, 0.26 has remainder 0.06, at least half a step, giving 0.3, while -0.26 has remainder
	// 0.04 and gives -0.3.
	float remainder = num%lockToNearest;
	if(remainder < 0){
		remainder += lockToNearest;
	}
	
	if(remainder >= (lockToNearest*.5f)){
 		
 		return num - remainder + lockToNearest;
 		}
 	else{
 	
 	return num - remainder;
 	}


}

 	
    public void Update  () { 
    
    // Waking the body keeps it simulated, so collision callbacks keep arriving while it rests.
    if(rigidbody.IsSleeping()){
    rigidbody.WakeUp();
    }
    	if(isSafe == true){
    	lastSafe2 = lastSafe;
  			lastSafe = transform.position;
  		
  		}
  		
        if (Input.GetMouseButtonDown(0)) { 
            Camera mainCamera  = FindCamera(); 
 
 			
            
            // We need to actually hit an object 
            RaycastHit hit = new RaycastHit(); 
            // Only hits within 100 units on this block's own non-kinematic body start a drag.
            if (!Physics.Raycast (mainCamera.ScreenPointToRay (Input.mousePosition), out hit, 100)) 
            {return;}
            // We need to hit a rigidbody that is not kinematic 
            if (!hit.rigidbody || hit.rigidbody.isKinematic || hit.rigidbody != rigidbody)
			{ return;}
            // The dragger is built once and reused; because it is kinematic, the joint follows
            // wherever its transform is placed.
            if (!dragJoint) { 
                GameObject go = new GameObject("Rigidbody dragger"); 
                Rigidbody body = go.AddComponent("Rigidbody") as Rigidbody; 
                dragJoint = (FixedJoint)go.AddComponent("FixedJoint"); 
                body.isKinematic = true; 
            } 
 
            dragJoint.transform.position = hit.point; 
            if (attachToCenterOfMass) { 
                // The anchor sits at the body's center of mass, converted into the dragger's local
                // space, so the pull acts through that point.
                Vector3 anchor = hit.rigidbody.transform.TransformDirection(hit.rigidbody.centerOfMass) + hit.rigidbody.transform.position; 
                anchor = dragJoint.transform.InverseTransformPoint(anchor); 
                dragJoint.anchor = anchor; 
            } 
            else { 
                dragJoint.anchor = Vector3.zero; 
            } 
 
            dragJoint.connectedBody = hit.rigidbody; 
 
 			
            StartCoroutine ("DragObject", hit.distance); 
        } 
    } 
 
     
    

	

public IEnumerator DragObject  (float distance)  { 
     

 float oldDrag  = dragJoint.connectedBody.drag; 
 float oldAngularDrag  = dragJoint.connectedBody.angularDrag; 
 dragJoint.connectedBody.drag = drag; 
 dragJoint.connectedBody.angularDrag = angularDrag; 
 Camera mainCamera  = FindCamera(); 
 // The loop runs until the button is released or a collision clears isSafe.
 while (Input.GetMouseButton (0) && isSafe) { 
     Ray ray  = mainCamera.ScreenPointToRay (Input.mousePosition); 
 		
     dragJoint.transform.position = ray.GetPoint(distance); 

     
     yield return null; 
 } 
 if (dragJoint.connectedBody) { 
     dragJoint.connectedBody.drag = oldDrag; 
     dragJoint.connectedBody.angularDrag = oldAngularDrag; 
     dragJoint.connectedBody = null; 
 } 
} 

 
    public Camera FindCamera  () { 
        if(camera) 
        	{return camera;} 
        else 
       	 {return Camera.main;} 
    } 
} 
