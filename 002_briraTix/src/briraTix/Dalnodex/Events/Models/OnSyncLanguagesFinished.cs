/*
 * Carries a list of language names as plain strings.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnSyncLanguagesFinished
    {
        public List<string> ListOfLanguages;
    }
}
