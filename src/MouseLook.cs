/*
 * Rotates the object from mouse movement while the cursor is hidden. Mouse x and y add to yaw and
 * pitch at 5 degrees per unit, and pitch is clamped to ±90. The axis setting freezes one angle,
 * and the local rotation eases toward the result each frame.
 */
using UnityEngine;

public class MouseLook : MonoBehaviour
{
	[SerializeField]
	Axis axis = Axis.X_AND_Y;

	const float sensitivity = 5;

	const float minimumY = -90;

	float maximumY = 90;

	Vector2 angles = Vector2.zero;

	private void Start()
	{
		angles = transform.eulerAngles;
	}

	private void Update()
	{
		if (Cursor.visible)
		{
			return;
		}

		var xDelta = Input.GetAxis("Mouse X");
		var yDelta = -Input.GetAxis("Mouse Y");
		var deltas = new Vector2(yDelta, xDelta);


		angles += deltas * sensitivity;
		angles.x = Mathf.Clamp(angles.x, minimumY, maximumY);

		if (axis == Axis.Y)
		{
			angles.x = transform.localEulerAngles.x;
		}

		if (axis == Axis.X)
		{
			angles.y = transform.localEulerAngles.y;
		}

		Quaternion rot = Quaternion.Euler(angles);
		transform.localRotation = Quaternion.Slerp(transform.localRotation, rot, 25 * Time.deltaTime);
	}
}
