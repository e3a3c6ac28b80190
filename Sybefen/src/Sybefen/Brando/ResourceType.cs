/*
 * Kinds of Brando graphic resource, each pinned to a fixed integer code.
 */
namespace Sybefen.Brando
{
    public enum ResourceType
    {
        Bug = 0,
        Bumper = 1,
        NextUp = 2,
        Switcher = 3,
        SponsoredSnipe = 4,
        Snipe = 5
    }
}
