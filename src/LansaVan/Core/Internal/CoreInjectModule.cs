/*
 * Core bindings: ICoppaManager resolves to one shared CoppaManager, built on the first Get.
 */
using LansaVan.Core.External.Tools.Inject;
using LansaVan.Core.Internal.Managers;

namespace LansaVan.Core.Internal
{
    internal class CoreInjectModule : InjectModule
    {
        public override void Load()
        {
            Bind<ICoppaManager>().To(kernel => new CoppaManager()).InSingletonScope();
        }
    }
}
