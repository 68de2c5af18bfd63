/*
 * Steers the player by dragging. The direction is the vector from where the mouse button went down
 * to the current pointer, in screen pixels; base movement then runs.
 */
using UnityEngine;

public class PlayerController : ControllerBase
{
    public TrailRenderer longTrail;

    public override void MyUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            startTouchPoint = Input.mousePosition;
        }

        if (Input.GetMouseButton(0))
        {                      
            Vector3 endTouchPoint = Input.mousePosition;

            // Holding still at the press point gives a zero vector, which normalizes to zero and
            // adds no turn.
            Vector3 sub = endTouchPoint - startTouchPoint;
            sub.z = 0.0f;
            SetPlayerDirection(sub);

            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            RotateTowards(angle - 90);      
        }       
        
        base.MyUpdate();
    }

    public void activateDeactivateLongTrail(bool state)
    {
        longTrail.gameObject.SetActive(state);
    }

}
