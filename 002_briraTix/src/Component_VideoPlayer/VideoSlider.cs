using System;
using UnityEngine;

namespace Component_VideoPlayer
{
    public class VideoSlider : MonoBehaviour, IVideoSlider
    {
        [SerializeField]
        private RectTransform bufferedSliderRect;

        [SerializeField]
        private UnityEngine.UI.Slider videoSeekSlider;

        /// <summary>
        /// Last value pushed in through SetCurrentProgress or Reset, so OnVideoSeekSlider can tell
        /// these updates apart from other changes to the slider.
        /// </summary>
        private float calculatedProgress;
        UnityEngine.UI.Image bufferedSliderImage;

        public event Action<float> OnSliderDown;

        public event Action<float> OnSliderUp;

        public event Action<float> OnSliderChanged;

        private void Awake()
        {
            if (bufferedSliderRect != null)
            {
                // Cached once here; without a Filled Image, SetBufferProgress falls back to sizing
                // the rect by its anchors.
                bufferedSliderImage = bufferedSliderRect.GetComponent<UnityEngine.UI.Image>();
            }
        }

        [JetBrains.Annotations.UsedImplicitly]
        public void OnVideoSeekSlider()
        {
            // A slider value equal to the last value set here is not raised as a change, so values
            // written by SetCurrentProgress are not reported back.
            if (videoSeekSlider.value != calculatedProgress && OnSliderChanged != null)
            {
                OnSliderChanged(videoSeekSlider.value);
            }
        }

        [JetBrains.Annotations.UsedImplicitly]
        public void OnVideoSliderDown()
        {
            if (OnSliderDown != null)
            {
                OnSliderDown(videoSeekSlider.value);
            }
        }

        [JetBrains.Annotations.UsedImplicitly]
        public void OnVideoSliderUp()
        {
            if (OnSliderUp != null)
            {
                OnSliderUp(videoSeekSlider.value);
            }
        }

        /// <summary>
        /// A Filled image uses progress as its fill and is stretched to the full parent. Otherwise
        /// t1 and t2 set the horizontal anchors: t1=0.2, t2=0.5 spans 20% to 50% of the parent's
        /// width at full height.
        /// </summary>
        public void SetBufferProgress(float progress, float t1, float t2)
        {
            if (bufferedSliderRect != null)
            {
                var anchorMin = Vector2.zero;
                var anchorMax = Vector2.one;

                if (bufferedSliderImage != null
                    && bufferedSliderImage.type == UnityEngine.UI.Image.Type.Filled)
                {
                    bufferedSliderImage.fillAmount = progress;
                }
                else
                {
                    anchorMin[0] = t1;
                    anchorMax[0] = t2;
                }

                bufferedSliderRect.anchorMin = anchorMin;
                bufferedSliderRect.anchorMax = anchorMax;
            }
        }

        public void SetCurrentProgress(float progress)
        {
            calculatedProgress = progress;
            videoSeekSlider.value = progress;
        }

        public void Reset()
        {
            calculatedProgress = 0;
            videoSeekSlider.value = 0;
            // All zeros give an empty fill, or a zero-width rect at the left edge.
            this.SetBufferProgress(0, 0, 0);
        }


    }
}
