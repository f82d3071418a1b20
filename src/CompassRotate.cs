using UnityEngine;

/// <summary>
/// Rotates the arrow by the device gyro attitude every frame.
/// </summary>
public class CompassRotate : MonoBehaviour
{

    Quaternion attitudeFix;
    
    public Transform arrowTransform;
   
    
    // Start is called before the first frame update
    void Start()
    {
        Input.gyro.enabled = true;  

        transform.rotation = Quaternion.Euler(90, 0, 0);
        attitudeFix = Quaternion.identity;
    }

    // Update is called once per frame
    void Update()
    {
         // Negating z and w converts the gyro's right-handed attitude into Unity's left-handed
         // space.
         attitudeFix.x = Input.gyro.attitude.x;
         attitudeFix.y = Input.gyro.attitude.y;
         attitudeFix.z = -Input.gyro.attitude.z;
         attitudeFix.w = -Input.gyro.attitude.w;
 
         arrowTransform.localRotation = attitudeFix;       
    }
}
