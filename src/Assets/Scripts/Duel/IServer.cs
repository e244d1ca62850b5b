/*
 * Defines the single entry point through which a server accepts message objects.
 */
namespace JALDALIX.Duel
{
    public interface IServer
    {
        void Receive(IMessage message);
    }
}
