/*
 * Blends the RectTransform bound to a timeline track from its ChangeRectTransformBehaviour clips
 * each frame. Each clip eases from its start RectTransform toward its end RectTransform, the
 * result is weighted by the clip's mix weight and summed, and the binding's current value fills
 * any weight left over. Position, size and anchors are written only when at least one clip asks
 * for them.
 */
using UnityEngine;
using UnityEngine.Playables;

using ProgrammableTimeline.Timeline.ChangeRectTransform;

public class ChangeRectTransformMixerBehaviour : PlayableBehaviour
{
    /// <summary>
    /// Set at the end of the first ProcessFrame that has a binding and cleared when the playable is
    /// destroyed. While it is false, every clip with an end location is processed and may have its
    /// start filled in.
    /// </summary>
    bool m_FirstFrameHappened;

    // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        // playerData 実行時に作られる RectTransform のキャッシュ
        var trackBinding = playerData as RectTransform;
        if (trackBinding == null)
            return;

        // Same object as trackBinding, so the values read from it below are the binding's current,
        // already blended ones.
        var rTrans = trackBinding as RectTransform;

        int inputCount = playable.GetInputCount();

        float totalMix = 0f;
        
        Vector2 blendedPosition = Vector2.zero;             // 位置の平均値算出用
        Vector2 totalBlendedPosition = Vector2.zero;

        Vector2 blendedSize = Vector2.zero;                 // サイズの平均値算出用
        Vector2 totalBlendedSize = Vector2.zero;

        Vector2 blendedAnchorMin = Vector2.zero;            // アンカー左最小値算出用最小値
        Vector2 totalBlendedAnchorMin = Vector2.zero;

        Vector2 blendedAnchorMax = Vector2.zero;            // アンカー最大値算出用
        Vector2 totalBlendedAnchorMax = Vector2.zero;

        bool hasChangedPosition = false;
        bool hasChangedSize = false;
        bool hasChangedAnchor = false;

        for (int i = 0; i < inputCount; i++)
        {
            // Assumes every input is a ScriptPlayable of ChangeRectTransformBehaviour.
            var inputPlayable = (ScriptPlayable<ChangeRectTransformBehaviour>)playable.GetInput(i);
            ChangeRectTransformBehaviour input = inputPlayable.GetBehaviour();
            
            // Clips without an end are skipped. After the first frame, clips whose
            // startingPosition is still null are skipped too, and neither kind adds weight to
            // totalMix.
            if (input.endLocation == null)
                continue;

            else if (input.startingPosition != null || !m_FirstFrameHappened)
            {

                float inputWeight = playable.GetInputWeight(i);

                if (!m_FirstFrameHappened && !input.startLocation)
                {
                    // Stores a reference to the binding itself, not a snapshot, so later lerps
                    // start from whatever the binding currently holds.
                    input.startingPosition = rTrans;
                }

                // Get the progress within the input
                float clipTime = (float)(inputPlayable.GetTime() / inputPlayable.GetDuration());
                float ease = input.EvaluateCurrentCurve(clipTime);

                // totalMix sums the weight of every processed clip, whichever of the three flags
                // that clip sets.
                totalMix += inputWeight;

                if (input.changePosition)
                {
                    blendedPosition = Vector2.Lerp(input.startingPosition.anchoredPosition, input.endLocation.anchoredPosition, ease) * inputWeight;
                    totalBlendedPosition += blendedPosition;
                    hasChangedPosition = true;
                }
                if (input.changeSize)
                {
                    blendedSize = Vector2.Lerp(input.startingPosition.sizeDelta, input.endLocation.sizeDelta, ease) * inputWeight;
                    totalBlendedSize += blendedSize;
                    hasChangedSize = true;
                }
                if (input.changeAnchor)
                {
                    blendedAnchorMin = Vector2.Lerp(input.startingPosition.anchorMin, input.endLocation.anchorMin, ease) * inputWeight;
                    totalBlendedAnchorMin += blendedAnchorMin;
                    blendedAnchorMax = Vector2.Lerp(input.startingPosition.anchorMax, input.endLocation.anchorMax, ease) * inputWeight;
                    totalBlendedAnchorMax += blendedAnchorMax;
                    hasChangedAnchor = true;
                }
            }
        }
        if (hasChangedPosition)
        {

            /* -- OPTION A -- This keeps the position of the
             * rectTransform as the baseline for the transformation. */
            totalBlendedPosition += rTrans.anchoredPosition * (1f - totalMix);
            // Example: one clip at weight 0.5 whose eased value is (100,0), with the binding at
            // (0,0), gives (50,0) + (0,0)*0.5 = (50,0). When the weights sum to 1, the binding's
            // own value drops out.
            trackBinding.anchoredPosition = totalBlendedPosition;
        }
        if (hasChangedSize)
        {
            totalBlendedSize += rTrans.sizeDelta * (1f - totalMix);
            trackBinding.sizeDelta = totalBlendedSize;
        }
        if (hasChangedAnchor)
        {
            totalBlendedAnchorMin += rTrans.anchorMin * (1f - totalMix);
            trackBinding.anchorMin = totalBlendedAnchorMin;
            totalBlendedAnchorMax += rTrans.anchorMax * (1f - totalMix);
            trackBinding.anchorMax = totalBlendedAnchorMax;
        }

        // Not reached when the binding is null, so the first-frame start assignment waits for a
        // frame that has a binding.
        m_FirstFrameHappened = true;
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        m_FirstFrameHappened = false;
    }
}
