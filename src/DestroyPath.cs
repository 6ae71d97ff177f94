/*
 * Detaches this part from its parent, enables gravity, throws it along its up axis with an impulse
 * and destroys it after 1 s.
 */
using UnityEngine;

public class DestroyPath : MonoBehaviour {

   public float force = 330;
	public void Destroy()
    {
        transform.GetComponent<Rigidbody>().useGravity = true;
        transform.parent = transform.parent.parent;

        transform.GetComponent<Rigidbody>().AddForce(transform.up * force, ForceMode.Impulse);
        Destroy(gameObject, 1);
    }
}
