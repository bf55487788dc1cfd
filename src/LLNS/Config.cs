/*
 * A writable static TCP port that the tests reassign before hosting or joining.
 */
namespace LLNS
{
    public static class Config
    {
        public static int port = 7777;
    }
}
