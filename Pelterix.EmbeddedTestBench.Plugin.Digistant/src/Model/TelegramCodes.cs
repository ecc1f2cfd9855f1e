namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model
{
    /// <summary>
    /// Control characters of the select/poll link protocol (DIN 66019) spoken by the Digistant.
    /// </summary>
    public enum TelegramCodes : byte
    {
        STX = 0x02,
        ETX = 0x03,
        EOT = 0x04,
        ENQ = 0x05,
        ACK = 0x06,
        LF = 0x0A,
        NAK = 0x15
    }
}
