/*
 * Holds the single Autofac container that the app stores and reads through a static property.
 */
using Autofac;

namespace ZennoRel.Portable.Setup
{
    public static class AppContainer
    {
        public static IContainer Current { get; set; }
    }
}
