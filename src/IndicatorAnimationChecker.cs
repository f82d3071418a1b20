/*
 * Runs as an Animator state behaviour and reports appear and disappear progress to the parent
 * GPSIndicatorControl.
 */
using UnityEngine;

public class IndicatorAnimationChecker : StateMachineBehaviour 
{
	public GPSIndicatorControl receiver;

	override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(!receiver) receiver = animator.gameObject.GetComponentInParent<GPSIndicatorControl>();

		if(stateInfo.IsName(receiver.appearAnimationName))
		{
			receiver.IsAppearAnimationStart(true);
			// normalizedTime 1 or more means the appear clip has played through; a value at or
			// below 0.05 (a fresh start) clears the end flag.
			if(1f <= stateInfo.normalizedTime) receiver.IsAppearAnimationEnd(true);
			else if(stateInfo.normalizedTime <= 0.05d) receiver.IsAppearAnimationEnd(false);
		}
		else if(stateInfo.IsName(receiver.disappearAnimationName)) 
		{
			receiver.IsAppearAnimationEnd(false);
			receiver.IsAppearAnimationStart(false);
		}
	}
}
