/*
 * Picks the view model class from the channel's runtime type. It returns an analogue or digital
 * view model, or null for any other channel type or a null channel.
 */
using Valmebex.MVVM.Threading;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public static class ChannelViewModelFactory
    {
        public static ChannelViewModel GetViewModel(IContext context, DeltaLogger logger, Channel channel)
        {
            if (channel is AnalogueChannel)
            {
                return new AnalogueChannelViewModel(context, logger, channel as AnalogueChannel);
            }
            else if (channel is DigitalChannel)
            {
                return new DigitalChannelViewModel(context, logger, channel as DigitalChannel);
            }

            return null;
        }
    }
}
