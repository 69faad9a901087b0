/*
 * Places a trigger image on a circle inside an indicator and fades the indicator in or out with
 * Transition.Tween.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MoveIndicator : MonoBehaviour {
    public CanvasGroup Indicator;
    public Image Trigger;
    private RectTransform indicatorRect;
    private RectTransform triggerRect;

    //  ターゲットまで円上の座標
    public void SetTriggerPosition(float angle, float speedRatio=1f){
        //  上限値を1fにする.
        speedRatio = (speedRatio > 1f) ? 1f : speedRatio;
        //  unity上方向を0度に
        angle = (angle + 90f) * -Mathf.PI / 180f;

        indicatorRect = indicatorRect ? indicatorRect : Indicator.transform.GetComponent<RectTransform>();
        triggerRect = triggerRect ? triggerRect : Trigger.transform.GetComponent<RectTransform>();

        //  angleのときの
        float dist = ((indicatorRect.rect.width / 2f) - (triggerRect.rect.width / 2f)) * speedRatio;
        // The angle turns clockwise from the bottom: 0 gives (0,-dist), 90 gives (-dist,0) and 180
        // gives (0,dist). speedRatio is capped only from above, so a negative value mirrors the
        // point.
        Trigger.transform.localPosition = new Vector3(Mathf.Cos(angle) * dist, Mathf.Sin(angle) * dist);
    }

    public void ShowIndicator(){
        Trigger.transform.localPosition = Vector3.zero;
        // The tween stops early if this component is disabled, and the last value may fall short
        // of 1, so the completion handler sets the final alpha.
        Transition.Tween(this, 0.2f, Transition.EaseType.LINEAR)
            .Subscribe(_ => { Indicator.alpha = _; },()=> { Indicator.alpha = 1f; });
    }

    public void HideIndicator(){
        Transition.Tween(this, 0.2f, Transition.EaseType.LINEAR)
            .Subscribe(_ => { Indicator.alpha = 1-_; },()=> { Indicator.alpha = 0f; });
    }
}
