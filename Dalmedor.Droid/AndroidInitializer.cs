/*
 * Supplies Prism's Android platform hook, which registers no extra types.
 */
using Prism.Ioc;
using Prism;

namespace Dalmedor.Droid
{
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
    }
}
