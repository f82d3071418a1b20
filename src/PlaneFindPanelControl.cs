using UnityEngine;
using UnityEngine.UI; 

public class PlaneFindPanelControl : MonoBehaviour
{
    [Header("Image")]
    public Image textImage;
    //텍스트 UI : 샘플은언어  : 인식 - "휴대폰을 움직여 주세요." 중에 하나 등장
    public void SetPlaneFindPanelActive(bool val)
    {
        gameObject.SetActive(val); //활성화 유무만 결정 : 그려진다.
    }
    /// <summary>
    /// Swaps in the text sprite for the current language.
    /// </summary>
    public void Initiate(Sprite textSprite)
    {
        textImage.sprite = textSprite;
    }
}
