/*
 * Event reporting whether the recording upload succeeded.
 */
namespace briraTix.Dalnodex.Events.Models
{
    public class OnSendRecording
    {
        public bool UploadSuccess { get; set; }
    }
}
