using UnityEngine;

public class simpleTest : MonoBehaviour
{
    void Start()
    {
        
    }


    void FixedUpdate()
    {
        // Runs only on objects with a CapsuleCollider.
        if (gameObject.GetComponent<CapsuleCollider>()) {
            bool ok = false;

            Vector3 position = gameObject.transform.position;

            int radius = 9999;

            // The sphere radius is 9999 units.
            if (Physics.CheckSphere(position, radius,Physics.DefaultRaycastLayers))
            { // Object is colliding?
                if (!ok)
                {
                    ok = true;
                }
                Debug.Log("ütközéééééés");
            }
            else
            {
                
                ok = false;
            }
        }
    }
}
