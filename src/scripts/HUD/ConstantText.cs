/* ==================================================
 * 특정 상수를 Text용으로 쓸 때 사용하는 스크립트
 * ================================================== */
[UnityEngine.RequireComponent(typeof(UnityEngine.UI.Text))]
public class ConstantText : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private string key;

    /// <summary>
    /// Looks the key up through LanguageManager, with the key also as the second argument. An empty
    /// key logs an error tied to this GameObject and leaves the text unchanged.
    /// </summary>
    public void Start()
    {
        UnityEngine.UI.Text textComponent = GetComponent<UnityEngine.UI.Text>();
        
        if (!string.IsNullOrEmpty(this.key))
        {
            textComponent.text = LanguageManager.Instance.ConvertStringInLanguage(key, key);
        }
        else
        {
            UnityEngine.Debug.LogError("[ConstantText]" + "key is empty", gameObject);
        }
    }
}
