using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour
{
  // Defines the rotation values for the object.
  public Vector3 rotation;
  // The coordinate system for rotation, defaulting to local space.
  public Space space = Space.Self;

  // Called once per frame to update the object's rotation based on its attributes and elapsed time.
  void Update()
  {
    // Rotation is in degrees per second per axis. Scaling by deltaTime keeps the speed independent
    // of frame rate.
    transform.Rotate(rotation * Time.deltaTime, space);
  }
}
