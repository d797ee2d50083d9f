/*
 * Carries an envelope's id, status, and created and modified times, all kept as strings.
 */
namespace ObteTia.Models
{
    public class Envelope
    {
        public string EnvelopeId{ get; set; }
        public string Status { get; set; }
        public string CreatedDateTime { get; set; }
        public string LastModifiedDateTime { get; set; }
    }
}
