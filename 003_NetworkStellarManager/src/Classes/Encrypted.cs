/*
 * Plain holder for three text properties, each null until set.
 */
namespace NetworkStellarManager.Classes
{
    public class Encrypted
    {
        public string Request  { get; set; }
        public string Ancestor { get; set; }
        public string Payload  { get; set; }
    }
}
