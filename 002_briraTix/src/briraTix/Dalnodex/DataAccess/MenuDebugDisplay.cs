/*
 * A Unity component that shows one user profile per DisplayNext call in a UI Text. It steps
 * through the list and wraps back to the first entry, and enabling the component restarts at the
 * first entry.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.DataAccess {
    public class MenuDebugDisplay : MonoBehaviour {
        private int index = 0;
        public Text DisplayText;
        private List<UserProfile> UsersOnDevice = new List<UserProfile>();
        private void OnEnable () {
            index = 0;
        }

        public void DisplayNext () {
            Debug.Log ("DisplayNext " + index);
            // On an empty list this index throws ArgumentOutOfRangeException before the modulo
            // below runs.
            DisplayText.text = UsersOnDevice[index].ToString ();
            // The modulo wraps the index: with 3 profiles it runs 0, 1, 2, 0.
            index = (index + 1) % UsersOnDevice.Count;
        }
    }
}
