/*
 * Records the object's rotation and scale each time it is enabled and restores them, together with
 * a fixed position, when it is disabled, also clearing any Rigidbody's velocities.
 */
using UnityEngine;

namespace PrefabsCache
{
    public class UndoMovement : MonoBehaviour
    {
        private Quaternion initialRotation;
        private Vector3 initialScale;

	    void OnEnable()
	    {
	        this.initialRotation = this.transform.rotation;
	        this.initialScale = this.transform.localScale;
	    }

	    void OnDisable()
        {
            transform.position = new Vector3(9999, 9999, 0);
            transform.rotation = this.initialRotation;
            transform.localScale = this.initialScale;

			Rigidbody rigidbody = GetComponent<Rigidbody>();
			if(rigidbody != null)
			{
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				rigidbody.inertiaTensorRotation = Quaternion.identity;
				rigidbody.inertiaTensor = Vector3.one;
				rigidbody.isKinematic = true;
				// Turning kinematic on and then off leaves the body non-kinematic whatever its
				// earlier setting.
				rigidbody.isKinematic = false;
			}  
        }
	}
}    
