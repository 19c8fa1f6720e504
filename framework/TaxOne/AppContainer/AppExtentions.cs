using Ninject;

namespace Nampula.UI.Inject
{
    // O contêiner da aplicação (um por processo): os programas ligam nele a empresa SAP atual, o usuário e
    // a conexão, e resolvem serviços a partir dele. Namespace como quem chama o importa.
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
