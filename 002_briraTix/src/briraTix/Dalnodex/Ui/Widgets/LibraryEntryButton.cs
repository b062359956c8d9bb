/*
 * Library list button that shows a label at a given position. On click it plays a tap sound and
 * passes its stored id to the callback given in Setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui.Widgets
{
    public class LibraryEntryButton : MonoBehaviour
    {
        public Text Text;
        private string id;
        private event Action<string> onSelectEntry; 

        public void Setup(string label, string id, Vector2 position, Action<string> onSelectEntry)
        {
            Text.text = label;
            this.id = id;
            transform.localPosition = position;
            gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
            this.onSelectEntry = onSelectEntry;
        }
        
        public void OnClick()
        {
            AudioManager.PlaySFX(Sounds.GenericTap);
            // Without a callback, a click only plays the sound.
            if (onSelectEntry != null)
            {
                onSelectEntry(id);
            }
        }
    }
}
