// Stand-in for the ads service (not rebuilt here): it only records that ads were set up.
public static class AdsWrapper
{
    public static bool initialized;

    public static void Initialize()
    {
        initialized = true;
    }
}
