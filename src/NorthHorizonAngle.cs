/*
 * Turns the gyroscope attitude into an orientation with device tilt removed on each frame and
 * applies it to this transform. It also reports that orientation's yaw in degrees.
 */
using UnityEngine;



public class NorthHorizonAngle : MonoBehaviour
{
    private Quaternion northHorOrientation;
    Vector3 yawpitchroll;

    private Quaternion rotFix = Quaternion.AngleAxis(-90f, Vector3.right);

    // Use this for initialization
    void Start()
    {
        Input.gyro.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion deviceOrientation = Quaternion.Inverse(GyroToUnity(Input.gyro.attitude)) * rotFix;

        // This rotation brings the device's up axis onto world up, so only rotation about the
        // vertical remains.
        Quaternion screenNorthHor = Quaternion.FromToRotation((deviceOrientation * Vector3.up), Vector3.up);

        northHorOrientation = screenNorthHor * deviceOrientation;

        transform.rotation = northHorOrientation;
    }

    public float GetNorthHorizonAngle()
    {
        // eulerAngles gives y in the range 0 to 360, never negative.
        return (northHorOrientation.eulerAngles.y);
    }

    private static Quaternion GyroToUnity(Quaternion q)
    {
        // Negating z and w turns the gyro's right-handed quaternion into Unity's left-handed
        // convention.
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }

    private static Quaternion ReadGyroscopeRotation()
    {
        return new Quaternion(0.5f, 0.5f, -0.5f, 0.5f) * Input.gyro.attitude * new Quaternion(0, 0, 1, 0);
    }
}
