// Stand-in of the on-screen SingleJoystick and its SingleJoystickTouchController.
// Plain replacement: the joystick holds the direction its touch controller (or the host, through SetInputDirection) gives it.
using UnityEngine;

public class SingleJoystick : MonoBehaviour
{
    public static SingleJoystick current { get; private set; }

    Vector2 m_Direction;

    void OnEnable()
    {
        current = this;
    }

    void OnDisable()
    {
        if (current == this)
            current = null;
    }

    // Length 0 (centred) to 1 (pushed to the rim).
    public Vector2 GetInputDirection()
    {
        return m_Direction;
    }

    public void SetInputDirection(Vector2 direction)
    {
        m_Direction = direction.magnitude > 1f ? direction.normalized : direction;
    }
}

// Turning the controller off lets go of the stick, so no direction stays held while input is off.
public class SingleJoystickTouchController : MonoBehaviour
{
    void OnDisable()
    {
        SingleJoystick joystick = GetComponent<SingleJoystick>();
        if (joystick != null)
            joystick.SetInputDirection(Vector2.zero);
    }
}
