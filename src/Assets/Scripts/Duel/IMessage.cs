/*
 * Declares an empty interface with no members, used only as a shared type.
 */
namespace JALDALIX.Duel
{
    public interface IMessage
    {
    }
}
