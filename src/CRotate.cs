using UnityEngine;

public class CRotate : MonoBehaviour {


    public float speed;

    
	// Update is called once per frame
	void Update () {
        // Turns speed degrees per second about z, negated, independent of frame rate.
        this.transform.Rotate(Vector3.forward * Time.deltaTime * -speed);
	}


}
