namespace ZennoRel.Droid.Renderers
{
    /// <summary>
    /// Init is called from MainActivity so the linker keeps this assembly's renderers. Pull to
    /// refresh itself is the ListView's own (IsPullToRefreshEnabled), which needs no renderer here.
    /// </summary>
    public static class PullToRefreshLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
