/*
 * Exposes a settable list of LibraryEntry items as its only member.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models.Dummie;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnSendLibraryEntries
    {
        public List<LibraryEntry> LibraryEntries {get;set;}
    }
}
