/*
 * Runs the fryer. PlayDB plays "Click" once and starts the child particle system. When Click
 * completes, OnWork plays "Work" once and, after that animation's length, calls
 * CakeMakerManager.ProductionCompleted.
 */
using DragonBones;
using UnityEngine;

/// <summary>
/// 油炸炉的控制类
/// </summary>
public class CMFriedFurnace : MonoBehaviour {

	private UnityArmatureComponent _friedfurnaceDB;

	private void Start( ) {
		_friedfurnaceDB = transform.GetComponentInChildren<UnityArmatureComponent>();
	}

	public void PlayDB( ) {
		_friedfurnaceDB.animation.Play("Click", 1);
		transform.GetComponentInChildren<ParticleSystem>().Play();
		_friedfurnaceDB.AddDBEventListener(EventObject.COMPLETE, OnWork);
	}

	private void OnWork( string type, DragonBones.EventObject eventObject ) {
		// The listener is removed first, so the completion of "Work" does not re-enter OnWork.
		_friedfurnaceDB.RemoveDBEventListener(EventObject.COMPLETE, OnWork);
		_friedfurnaceDB.animation.Play("Work", 1);
		// lastAnimationState is the "Work" state just started, so the wait lasts one full play of
		// it.
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_friedfurnaceDB.animation.lastAnimationState.totalTime, ( ) => {
			CakeMakerManager.Instance.ProductionCompleted();
		});
	}
}
