/*
 * Fires the GPS-target-close event from a UI call at most once, sharing StageManager's guard flag.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
	
	public void GoToARScene()
    {
		
		if(Utils.isGPSTargetCloseEventCalled == false)
        {
			Utils.OnGPSTargetCloseEvent();
			Utils.isGPSTargetCloseEventCalled = true;
        }

    }
}
