/*
 * Forwards the clip event named by MethodName to endingEvent's listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class PenEndingAnimation : MonoBehaviour
{
	public UnityEvent endingEvent = new UnityEvent();
	private string methodName = "OnEndFlashEvent";

	public string MethodName {get { return methodName; } }

	public void OnEndFlashEvent() 
	{
		endingEvent.Invoke();
	}
}
