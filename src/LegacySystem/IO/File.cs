/*
 * Empty class in the LegacySystem.IO namespace with no members.
 */
namespace LegacySystem.IO
{
    public class File
    {
    }
}
