/*
 * Lists library entries as buttons and, when one is picked, posts a request to open its tab.
 * SetEntriesList replaces any previous buttons before building the new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Consts;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models.Dummie;
using briraTix.Dalnodex.Ui.Widgets;
using UnityEngine;
namespace briraTix.Dalnodex.Ui
{
	public class LibraryPanel : BasePanel {
        public LibraryEntryButton EntryPrefab;

        private List<LibraryEntryButton> entries;

        OnRequestOpenTab requestOpenTab;
        public override void Setup() {
            base.Setup ();
            Type = PanelType.Library;

            entries = new List<LibraryEntryButton>();

            // One event object is created here and reused for every selection, with only TabId
            // changed.
            requestOpenTab = new OnRequestOpenTab();
        }

        public void SetEntriesList(List<LibraryEntry> libraryEntries) {
            if(entries.Any()) {
                ClearEntries();
            }

            Debug.Log(1111);

            for(int i = 0; i < libraryEntries.Count; ++i) {
                LibraryEntry entry = libraryEntries[i];
                LibraryEntryButton newEntry = AddWidget(EntryPrefab, transform);

                // Entries are spaced by a fixed step from a start position; e.g. the third entry
                // (i 2) sits at StartingPositionY plus twice the spacing.
                float posY = i * LibraryEntriesConstants.HorizontalSpaceBetweenEntries + LibraryEntriesConstants.StartingPositionY;
                Vector2 p_position = new Vector2(LibraryEntriesConstants.StartinPositionX, posY);
                newEntry.Setup(entry.DisplayName, entry.TabId, p_position, OnSelectEntry);

                entries.Add(newEntry);
            }
        }

        private void ClearEntries() {
            while(entries.Any()) {
                LibraryEntryButton entry = entries[0];
                entries.Remove(entry);

                // Destroyed immediately rather than at frame end, so the old buttons are gone from
                // the hierarchy before the new ones are added.
                DestroyImmediate(entry.gameObject);
            }
        }

        private void OnSelectEntry(string entryId) {
            Debug.Log("library entry selected " + entryId);
            requestOpenTab.TabId = entryId;
            PostEvent(requestOpenTab);
        }

    }
}
