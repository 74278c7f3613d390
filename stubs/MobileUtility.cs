// Stand-in for the mobile utility plugin (global namespace): no social apps are installed here,
// so every check answers false.
public static class MobileUtility
{
    public static bool CheckInstagram() => false;
    public static bool CheckTwitter() => false;
}
