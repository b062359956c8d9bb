/*
 * Unity startup hook. Awake switches to windowed mode, builds the Orchestrator through the
 * application context and initializes the event bus. Start sets the audio DSP buffer to 512
 * samples and applies it with AudioSettings.Reset.
 */
using UnityEngine;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Internal;

namespace briraTix.Dalnodex.Setup
{
    public class Init : MonoBehaviour
    {
        private void Awake()
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
            Screen.fullScreen = false; 

            ApplicationContext.Instance.Create<Orchestrator>();
            EventBus.Instance.Initialize();
        }

        private void Start()
        {
            var config = UnityEngine.AudioSettings.GetConfiguration();
            config.dspBufferSize = 512;
            UnityEngine.AudioSettings.Reset(config);
        }
    }
}
