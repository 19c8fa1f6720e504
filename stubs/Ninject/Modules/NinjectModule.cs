// Stand-in for Ninject.Modules (Ninject 3.x, not served here): a module registers its bindings in Load().
using Ninject.Syntax;

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public abstract void Load();

        protected IBindingToSyntax<T> Bind<T>()
        {
            return Kernel.Bind<T>();
        }

        protected IBindingToSyntax<T> Rebind<T>()
        {
            return Kernel.Rebind<T>();
        }
    }
}
