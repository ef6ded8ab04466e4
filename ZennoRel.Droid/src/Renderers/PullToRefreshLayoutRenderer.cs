namespace ZennoRel.Droid.Renderers
{
    /// <summary>
    /// Init is called from MainActivity so the linker keeps this assembly's renderers. The UI's
    /// PullToRefreshLayout refreshes in Forms itself (IsRefreshing runs its RefreshCommand), so it
    /// needs no native view here.
    /// </summary>
    public static class PullToRefreshLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
