/*
 * Declares ChatItem in MasterTable; the class has no members.
 */
namespace MasterTable
{
    public class ChatItem
    {
    }
}
