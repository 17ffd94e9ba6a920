/*
 * Moves the camera between a menu pose and a game pose over a set time, and shows the UI only
 * while the target is the menu. StartTransition sets up the move, and Update advances it every
 * frame until the weight reaches 1.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	public enum CameraTarget {MENU, GAME};

	public GameObject ui;

	public GameObject gameTarget;
	public GameObject menuTarget;

	float _timeElapsed;
	float _transitionTime;
	Transform _transitionFrom;
	Transform _transitionTo;

	public void StartTransition(CameraTarget target, float transitionTime) {
		_transitionTime = transitionTime;
		_timeElapsed = 0f;
		// This stores the camera's own Transform, so each frame interpolates from the current pose
		// and the motion eases out toward the target.
		_transitionFrom = transform;
		_transitionTo = target == CameraTarget.GAME ? gameTarget.transform : menuTarget.transform;
		ui.SetActive (target == CameraTarget.MENU);
	}

	void Update () {
		if (_transitionFrom == null || _transitionTo == null) {
			return;
		}
		_timeElapsed += Time.deltaTime;
		float weight = _timeElapsed / _transitionTime;
		transform.position = Vector3.Lerp (_transitionFrom.position, _transitionTo.position, weight);
		transform.rotation = Quaternion.Slerp (_transitionFrom.rotation, _transitionTo.rotation, weight);
		// Once the weight reaches 1 the targets are cleared, so Update does nothing until the next
		// StartTransition.
		if (weight >= 1f) {
			_transitionFrom = null;
			_transitionTo = null;
		}
	}

}
