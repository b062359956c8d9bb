/*
 * Cycles a Text label through the given strings, advancing one step every Delay seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
    public class LoadLabelAnimation : MonoBehaviour {
        public Text Label;
        public float Delay = 0.5f;
        public string[] Text;

        private int index;
        private float timer;

        void Awake() {
            UpdateLabel();
        }

        void Update() {
            timer += Time.deltaTime;
            bool change = false;
            // Drains all whole intervals but advances at most one step; e.g. Delay 0.5 and a 1.2 s
            // frame leave timer at 0.2 and move index once.
            while( timer > Delay ) {
                timer -= Delay;
                change = true;
            }

            if( change ) {
                index = (index + 1) % Text.Length;
                UpdateLabel();
            }
        }

        void UpdateLabel() {
            Label.text = Text[index];
        }
    }
}
