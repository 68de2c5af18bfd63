/*
 * Moves a sprite in the XY plane with smoothed steering. Callers set a goal direction, and
 * MyUpdate bends the heading toward it, moves along the heading at the current speed, and turns
 * the sprite's Z rotation toward it at a capped rate. Speed comes from a 0–1 ratio and can creep
 * toward a cap before snapping back. idleUpdate is a separate slow upward drift.
 */
using UnityEngine;


public class ControllerBase : MonoBehaviour
{
    private float previousSpeed;
    public float radius;
    protected Vector3 startTouchPoint;

    public float ForwardAngle;
    private float TargetForward;
    private float angularRotationSpeed = 10.0f;
    private float idleSpeed = 0.001f;

    private float speed = 3.0f;
    private float MIN_SPEED = 3f;
    private float MAX_SPEED = 7f;


    public Vector3 _direction=Vector3.up;
    public Vector3 direction
    {
        get
        {
            return _direction;
        }
        set
        {
            // The setter only records the goal, and _direction reaches it gradually in MyUpdate. A
            // larger angularRotationSpeed gets it there faster.
            tempDirection= value.normalized;
        }
    }
    private Vector3 tempDirection = Vector3.up;

    private float TurnRate = 750.0f;
    private float MoveDecay = 0.96f;

    public void SetPlayerDirection(Vector3 dir)
    {
        direction = dir.normalized;
    }

    public void resetPlayerDirection()
    {
        _direction = Vector3.up;
        tempDirection = Vector3.up;
        ForwardAngle = 0.0f;
    }

    public virtual void MyUpdate()
    {
        _direction = (_direction + tempDirection * Time.deltaTime*angularRotationSpeed).normalized;

        // Minus 90 because the sprite faces up at angle 0: heading (1,0) gives -90, which mod maps
        // to 270.
        TargetForward = Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg - 90; 

        transform.position += _direction * speed * Time.deltaTime;

        if (ForwardAngle != mod(TargetForward, 360.0f))
        {
            float diff = Mathf.DeltaAngle(ForwardAngle, TargetForward);
            // Turns the shorter way by at most TurnRate*dt degrees, which is 15 at dt 0.02.
            float delta = Mathf.Min(Mathf.Abs(diff), TurnRate * Time.deltaTime) * Mathf.Sign(diff);
            ForwardAngle += delta; 
            ForwardAngle = mod(ForwardAngle, 360.0f); 
        }
        transform.localEulerAngles = new Vector3(0, 0, ForwardAngle);
    }

    private float mod(float a, float b) 
    {
        // Floor-based, so the result stays in [0, b) even for negative a, unlike the % operator.
        return a - b * Mathf.Floor(a / b);
    }

    public void RotateTowards(float target)
    {
        TargetForward = target;
    }

    public void setSpeedByRatioToOne(float ratio)
    {
        // Ratio 0 gives 3, 1 gives 7 and 0.5 gives 5. The value is saved so resetSpeed can undo
        // incrementSpeed.
        speed = MIN_SPEED + (MAX_SPEED - MIN_SPEED) * ratio;
        previousSpeed = speed;
    }

    public void setAngularRotationSpeed(float speedToSet)
    {
        angularRotationSpeed = speedToSet;
    }

    public void incrementSpeed()
    {
        speed += 0.005f;

        if (speed > GameManager.instance.player.speed * 1.5f)
            speed = GameManager.instance.player.speed * 1.5f;
    }

    public void resetSpeed()
    {
        speed = previousSpeed;
    }

    public void idleUpdate() {
        transform.position += Vector3.up * idleSpeed * Time.deltaTime;
        transform.localEulerAngles = new Vector3(0, 0, 0);
    }
}
