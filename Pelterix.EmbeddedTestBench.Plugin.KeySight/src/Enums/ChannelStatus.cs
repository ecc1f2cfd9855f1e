namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Enums
{
    /// <summary>
    /// Defines the state of a single multiplexer channel. Unknown is the default of a new channel
    /// and is neither opened nor closed by ChangeMuxChannelsStep.
    /// </summary>
    public enum ChannelStatus
    {
        Unknown = 0,
        Opened,
        Closed
    }
}
