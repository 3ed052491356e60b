using UnityEngine;

public class ConnectStraws : MonoBehaviour
{
    bool attached = false;


    private void OnTriggerStay(Collider other)
    {
        if(other.tag == "SnapStraw" && attached == false)
        {
            HingeJoint joint = GetComponent<HingeJoint>();
            joint.connectedBody = other.GetComponent<Rigidbody>();
            attached = true;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
