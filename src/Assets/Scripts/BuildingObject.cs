/*
 * Makes one placeable piece. While selected, velocity drives it toward the point under the cursor,
 * the right button spins it and releasing the left button drops it, after which gravity and plane
 * constraints take over. Selection starts from BuildingControl.Buy or from clicking the piece;
 * both set bc.objectSelected, which Place clears. Trigger contacts set grounded for the height
 * check, and a ReturnObject trigger sends the piece back to the bag as a fall. Subclasses can
 * override Place, Break and ReturnToBag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BuildingObject : MonoBehaviour
{
    //A bool to determine if you are dragging the obsject
    [HideInInspector]
    public bool selected;

    //The particle system played when the object breaks
    public ParticleSystem ps;

    //The object's rigidbody
    protected Rigidbody m_rigidBody;

    //A raycasthit for mouse dragging
    RaycastHit hit;

    //Invalid placement material
    protected Material invalidPlacement;

    //This objects normal material
    [SerializeField]
    protected Material normalMaterial;

    [SerializeField]
    public bool breakable = true;
    //The rotation speed on the z axis
    public float rotationSpeed = 150f;

    private Quaternion startingRotation;

    private bool rotating;

    private Vector3 pos;

    //speed modifier for moving object
    public float moveSpeed = 8f;

    //Bool that determines if you can place the position
    protected bool canPlace = true;

    //The rigidbody constraint of the object
    protected RigidbodyConstraints activeConstraint;

    //The target rotation to follow
    private Quaternion target;

    protected Vector3 offset;
    //If it is colliding with another buildingobject
    public bool grounded = false;

    protected EventSystem eventSystem;


    private PhysicMaterial physicMat;


    private void Awake()
    {
        // Requires a GameObject named EventSystem; OnMouseDown uses it to ignore clicks over UI.
        eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();


        m_rigidBody = GetComponent<Rigidbody>();

        if (GetComponent<Renderer>())
        {
            normalMaterial = GetComponent<Renderer>().material;
        }


        // Once placed, the piece may only move in x and y and rotate around z, which keeps play on
        // one vertical plane.
        activeConstraint = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
    }
    // Start is called before the first frame update
    private void Start()
    {

        invalidPlacement = BuildingControl.bc.invalidPlacement;

    }

    protected virtual void Place()
    {
        selected = false;
        // Replaces the freezeRotation set while dragging with the placed constraints.
        m_rigidBody.constraints = activeConstraint;

        GetComponent<Collider>().isTrigger = false;
        m_rigidBody.velocity = Vector3.zero;
        m_rigidBody.useGravity = true;
        BuildingControl.bc.objectSelected = false;
        offset = Vector3.zero;
    }

    protected void Update()
    {
        //If the object is selected, make the object follow the mouse
        if (selected)
        {
            m_rigidBody.freezeRotation = true;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit, 100f))
            {
                // The grab offset keeps the clicked point under the cursor instead of snapping the
                // piece's centre to it.
                Vector3 target = offset + new Vector3(hit.point.x, hit.point.y, -0.5f);
                FollowTarget(target, 0.025f, 6f);
            }

            if (Input.GetMouseButton(1))
            {
                //Rotate the object while holding the right mouse button
                target = transform.rotation * Quaternion.Euler(0, 0, -45);
                // The target is always 45 degrees ahead of the current rotation, so holding the
                // button spins the piece steadily at rotationSpeed degrees per second.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, target, rotationSpeed * Time.deltaTime);
            }
        }

        //If you release the mouse, place/drop the selected piece
        if (selected && Input.GetMouseButtonUp(0) && canPlace)
            {
                Place();
            }
            //Else if you click on an invalid placement
            else if (selected && Input.GetMouseButtonDown(0) && !canPlace)
            {
                // Clicking while placement is blocked shows a message and keeps the piece held.
                StartCoroutine(BuildingControl.bc.ErrorMessage("Invalid Placement!"));
            }


        pos = transform.position;
        // Both bounds are -0.5, so each frame the piece is put back onto the play plane.
        pos.z = Mathf.Clamp(transform.position.z, -0.5f, -0.5f);
        transform.position = pos;
    }

    void FollowTarget(Vector3 target, float distanceToStop, float speed)
    {
        Vector3 vTowardsTarget = Vector3.zero;
        if (Vector3.Distance(transform.position, target) > distanceToStop)
        {
            vTowardsTarget = target - transform.position;
            // Normalized direction times magnitude is the full offset, so velocity is speed times
            // the remaining distance: 0.5 units away at speed 6 gives 3 units per second.
            m_rigidBody.velocity = vTowardsTarget.normalized * speed * vTowardsTarget.magnitude;
        }
        else
        {
            m_rigidBody.velocity = Vector3.zero;
        } 
    }

    //When you click on the object
    protected void OnMouseDown()
    {
        // Clicks over UI do not pick the piece up.
        if (!eventSystem.IsPointerOverGameObject())
        {
            selected = true;
            m_rigidBody.useGravity = false;
            BuildingControl.bc.objectSelected = true;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Only layer 8 is tested here; if nothing on that layer is under the cursor, offset
            // keeps its previous value.
            if (Physics.Raycast(ray, out hit, 100f, 1 << 8))
            {
                offset = transform.position - new Vector3(hit.point.x, hit.point.y, -0.5f);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "ReturnObject")
        {
            ReturnToBag();
            Destroy(this.gameObject);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        // Any trigger contact counts. With several contacts, leaving one clears grounded until the
        // next stay callback sets it again.
        grounded = true;

    }

    private void OnTriggerExit(Collider other)
    {
        grounded = false;
    }

    IEnumerator RotatePiece()
    {
        rotating = true;
        Quaternion target = transform.rotation * Quaternion.Euler(0,0,-45);
        while(transform.rotation != target)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target, rotationSpeed * Time.deltaTime);
            yield return null;
        }
        rotating = false;
    }

    public virtual void Break()
    {
        if (breakable)
        {
            // Detached first so the particles keep playing after the piece is destroyed.
            ps.GetComponent<Transform>().parent = null;
            ps.Play();
            // Removed from BuildingControl's list before destruction, so the height check never
            // reads it.
            BuildingControl.bc.RemoveGameObject(gameObject);
            Destroy(gameObject);
        }
    }

    protected virtual void ReturnToBag()
    {
        // The count is restored under this object's own name.
        BuildingControl.bc.amountOfObjects[name]++;
        BuildingMenu.bm.UpdateText(this);
        BuildingControl.bc.RemoveGameObject(this.gameObject);
        BuildingControl.bc.DecreaseHappiness();
        
    }
}
