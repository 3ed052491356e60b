using UnityEngine;

public class MeshDeformation : MonoBehaviour {
    public Vector3[] referencePoints;           //Positions of the springs
    Vector3[,] offset;          //Offset array of springs from the center spline
    float[,] relation;          //Array that corresponds a spring to a certain weight
    Vector3[] vertices;         //Vertices of the mesh
    float[,] weight;            //Array that holds the weight of certain points
    float totalDistance;        //Total distance, used to calculate each point's weight

    void Awake() {
        referencePoints = new Vector3[transform.childCount + 1];        //Set up array sizes
        vertices = GetComponent<MeshFilter>().mesh.vertices;
        relation = new float[referencePoints.Length, vertices.Length];
        offset = new Vector3[referencePoints.Length, vertices.Length];
        weight = new float[referencePoints.Length, vertices.Length];
        for (int i = 0; i < transform.childCount; i++) {
            referencePoints[i] = transform.GetChild(i).localPosition;       //Get the reference points from the children
        }
        referencePoints[transform.childCount] = Vector3.zero;           //Make the last one the middle
        for (int i = 0; i < vertices.Length; i ++) {            //Set the variables, calculate weights
            totalDistance = 0f;
            for (int j = 0; j < referencePoints.Length; j++) {
                relation[j, i] = 1f / (vertices[i] - referencePoints[j]).magnitude;
                totalDistance += 1f / (vertices[i] - referencePoints[j]).magnitude;
                offset[j, i] = vertices[i] - referencePoints[j];
            }
            for (int j = 0; j < referencePoints.Length; j++) {
                weight[j, i] = relation[j, i] / (totalDistance);
            }
        }
    }

    //Update is called once per frame
    void Update() {
        for (int i = 0; i < transform.childCount; i++) {            //Set the positions based on the children's positions
            referencePoints[i] = transform.GetChild(i).localPosition;
        }
        referencePoints[transform.childCount] = Vector3.zero;

        for (int i = 0; i < vertices.Length; i++) {         //Update the mesh to the new array
            for (int j = 0; j < referencePoints.Length; j++) {
                if (j == 0) {
                    vertices[i] = Vector3.zero;
                }
                vertices[i] += weight[j, i] * (referencePoints[j] + offset[j, i]);
            }
        }
        GetComponent<MeshFilter>().mesh.vertices = vertices;
    }
}
