/*
 * Panel that holds the UserSong it is shown for and, through EscapePossibleInterface, can be asked
 * to handle the escape action.
 */
using briraTix.Dalnodex.Consts;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Ui;
using UnityEngine.Networking;

namespace briraTix.Dalnodex.Ui {
    public class KaraokePanel : BasePanel, EscapePossibleInterface     {

        public UserSong userSong { get; set; }

        public void Escape() {

        }

        private void ShareRecording(string path) {

        }
    }
}
