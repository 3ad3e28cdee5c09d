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

            Vector3 p2 = gameObject.transform.position;

            int lifeTime = 9999;

            // The sphere radius is lifeTime, which is 9999 units.
            if (Physics.CheckSphere(p2, lifeTime,Physics.DefaultRaycastLayers))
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
