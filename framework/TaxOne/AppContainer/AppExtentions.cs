using Ninject;

namespace Nampula.UI.Inject
{
    // The application's container (one per process): the programs bind the current SAP company, user and
    // connection into it, and resolve services from it. Namespace as the callers import it.
    public static class AppExtentions
    {
        private static readonly IKernel Kernel = new StandardKernel();

        public static IKernel CurrentKernel(this object origem)
        {
            return Kernel;
        }

        public static T Resolve<T>(this object origem)
        {
            return Kernel.Get<T>();
        }
    }
}
