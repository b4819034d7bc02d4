// Stand-in for the BetterStreamingAssets namespace: the scripts import it and call nothing in it.
namespace BetterStreamingAssets
{
    internal static class Placeholder { }
}
