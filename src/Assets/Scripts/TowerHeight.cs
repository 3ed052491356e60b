/*
 * Component holding a private maxHeight and a public CheckMaxHeight method.
 */
using UnityEngine;

public class TowerHeight : MonoBehaviour {
    private float maxHeight;

    public void CheckMaxHeight() {
        
    }
}
