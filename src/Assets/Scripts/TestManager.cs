using UnityEngine;

public class TestManager : MonoBehaviour
{
    private static TestManager _instance;
    public static TestManager Instance
    {
        get { return _instance; }
    }

    public CharacterBase _sampleCharacter;

    public CharacterAnimationManager _animationManager;

    private void Awake()
    {
        // The last Awake sets the static instance.
        _instance = this;
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Needs _sampleCharacter assigned. It advances that character every frame.
        _sampleCharacter.DoUpdate(Time.deltaTime);
    }
}
