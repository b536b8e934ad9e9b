using UnityEngine;

/// <summary>
/// 영웅을 큐브로 변환
/// </summary>
public class DialogDataHeroToSoulstone : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
