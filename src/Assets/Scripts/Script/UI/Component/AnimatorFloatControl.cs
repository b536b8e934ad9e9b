using UnityEngine;

/// <summary>
/// Drives a float Animator parameter from a curve sampled on real time since enable, so the clock
/// restarts on every enable and ignores Time.timeScale.
/// </summary>
public class AnimatorFloatControl : MonoBehaviour
{
  //  Animation curve for playback speed
    public AnimationCurve speedCurve;
  //  Parameter name on the Animator for playback speed
    public string parameterName;
    
//    Animation speed multiplier
    public float timeScale = 1;

//    Curve value multiplier
    public float multiplyer = 1;

    private int parameterIndex;

//    Anim state time to use for curve evaluation.  You can replace with second (custom) clock if needed
    private float enableTime;

    private Animator _ani;

    void Awake()
    {
        _ani = GetComponent<Animator>();
        // The hash is taken once here, so changing parameterName after Awake has no effect.
        parameterIndex = Animator.StringToHash(parameterName);
    }

    void OnEnable()
    {
        enableTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        // Example: timeScale 2, 1.5 s after enable, so the curve is read at 3.0 and that value is
        // multiplied by multiplyer.
        _ani.SetFloat(parameterIndex,
           speedCurve.Evaluate((Time.realtimeSinceStartup - enableTime)*timeScale)*multiplyer);
    }
}
