/*
 * Makes this object face the way the player camera faces, with x and z fixed, and raises it by
 * 1/20 of the camera's height change since Start. A camera that climbs 40 units lifts it by 2.
 */
using UnityEngine;

public class CloudsCameraTracker : MonoBehaviour
{
	public Transform PlayerCamera;

	private Transform _selfTransform;
	private Vector3 _basePosition;
	private Vector3 _playerCameraBasePosition;

	private void Start()
	{
		_selfTransform = transform;
		_basePosition = transform.position;
		_playerCameraBasePosition = PlayerCamera.position;
	}

	private void LateUpdate()
	{
		_selfTransform.rotation = PlayerCamera.rotation;
		_selfTransform.position = new Vector3(
			_basePosition.x,
			_basePosition.y + (PlayerCamera.position.y - _playerCameraBasePosition.y) / 20f,
			_basePosition.z
			);
	}
}
