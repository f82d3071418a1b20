/*
 * Turns the arrow each frame by the inverse of targetNorth's rotation.
 */
using UnityEngine;

public class NorthArrow : MonoBehaviour
{
    public Transform targetNorth; // North dummy

    void Update()
    {
        transform.rotation = Quaternion.Inverse(targetNorth.rotation);
    }
}
