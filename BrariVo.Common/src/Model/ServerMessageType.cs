/*
 * Kinds of server message numbered 2, 4 and 8; no member is 0, so default(ServerMessageType)
 * matches none of them.
 */
namespace BrariVo.Common.Model
{
    public enum ServerMessageType
    {
        Default = 2,
        Payment = 4,
        Account = 8
    }
}
