/*
 * Holds one static flag, false until set, shared across the whole process.
 */
namespace NorneLin.Helpers
{
    public static class Globals
    {
        public static bool HasLoadedOrganizations { get; set; }
    }
}
