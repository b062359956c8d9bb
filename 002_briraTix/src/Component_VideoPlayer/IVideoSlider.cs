using System;

namespace Component_VideoPlayer
{
    /// <summary>
    /// The video's seek bar: it shows the played and buffered parts and reports the user's seeks.
    /// </summary>
    public interface IVideoSlider
    {
        event Action<float> OnSliderDown;

        event Action<float> OnSliderUp;

        event Action<float> OnSliderChanged;

        void SetBufferProgress(float progress, float t1, float t2);

        void SetCurrentProgress(float progress);

        void Reset();
    }
}
