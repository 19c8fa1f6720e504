// Small replacement for Nancy 2 (over HttpListener): the bootstrapper finds the modules and handles requests.
namespace Nancy.Bootstrapper
{
    public interface INancyBootstrapper
    {
        void Initialise();

        void Handle(NancyContext context);
    }
}
