/*
 * Event carrying a single Enabled flag for play.
 */
namespace briraTix.Dalnodex.Events.Models
{
    public class OnSendPlayEnabled
    {
        public bool Enabled { get; set; }
    }
}
