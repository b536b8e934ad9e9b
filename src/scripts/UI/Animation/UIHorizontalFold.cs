/*
 * Folds a panel sideways when its toggle changes by tweening the contents' LayoutElement preferred
 * width between zero and the width captured in Awake. Awake also hides the contents and panel and,
 * based on IsLeft, puts the contents on the left or right side of the layout group.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIHorizontalFold : MonoBehaviour
{
    public LayoutElement ContentsContainer;
    public Image PanelImage;
    public HorizontalLayoutGroup LayOutGroup;

    public Toggle ScrollEventListner;

    public float FoldTime;

    public bool IsLeft = false;

    public Image TargetGraphic;

    float _targetXsize = 0;

    /// <summary>
    /// Holds the panel alpha from the scene. Each fold resets the panel color to white with this
    /// alpha.
    /// </summary>
    float _originalAlpha;

    // Use this for initialization
    public void Awake()
    {
        _originalAlpha = PanelImage.color.a;

        ContentsContainer.gameObject.SetActive(false);
        PanelImage.color= Color.clear;

        _targetXsize = ContentsContainer.preferredWidth;

        if (IsLeft)
        {
            LayOutGroup.childAlignment = TextAnchor.MiddleLeft;
            ContentsContainer.transform.SetAsFirstSibling();
        }
        else
        {
            LayOutGroup.childAlignment = TextAnchor.MiddleRight;
            ContentsContainer.transform.SetAsLastSibling();
        }
    }
	
    public void OnChangeToggleValue(bool isOn)
    {
        // Main Coroutine Stop
        this.StopAllCoroutines();
        StartCoroutine(FoldContents(isOn));
    }
    
    IEnumerator FoldContents(bool isOn)
    {
        ContentsContainer.gameObject.SetActive(true);
        PanelImage.color = new Color(1, 1, 1, _originalAlpha);

        if (isOn)
        {         
            float elapsedTime = 0;

            while (elapsedTime < FoldTime)
            {
                elapsedTime += Time.deltaTime;

                // Lerp clamps t at 1, so the last frame lands exactly on the target. For example,
                // FoldTime 0.5 at 0.25 s gives half width.
                ContentsContainer.preferredWidth = Mathf.Lerp(0, _targetXsize, elapsedTime/ FoldTime);
                
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            float elapsedTime = 0;

            while (elapsedTime < FoldTime)
            {
                elapsedTime += Time.deltaTime;
                ContentsContainer.preferredWidth = Mathf.Lerp(_targetXsize, 0, elapsedTime / FoldTime);
                yield return new WaitForEndOfFrame();
            }
            ContentsContainer.gameObject.SetActive(false);
            PanelImage.color = Color.clear;
        }
    }
}
