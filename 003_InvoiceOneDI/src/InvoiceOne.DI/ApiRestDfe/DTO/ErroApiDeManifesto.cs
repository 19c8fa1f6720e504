/*
 * Defines an exception that carries an HTTP status code alongside its message.
 */
using System;

namespace InvoiceOne.DI.ApiRestDfe
{
    public class ErroDaApiDeManifesto : Exception
    {
        public const int REQUISICAO_INVALIDA = 400;
        public const int NAO_ENCONTRADO = 404;
        public const int CONFLITO = 409;
        public const int NAO_PROCESSADO = 422;

        public int CodigoHttp { get; private set; }

        /// <summary>
        /// The constructor is private, so instances come only from the static factories, each of
        /// which fixes CodigoHttp: RequisicaoInvalida gives 400, NaoEncontrado 404 and Conflito
        /// 409.
        /// </summary>
        private ErroDaApiDeManifesto(int codigoHttp, string mensagem) : base(mensagem)
        {
            CodigoHttp = codigoHttp;
        }

        public static ErroDaApiDeManifesto RequisicaoInvalida(string mensagem)
        {
            return new ErroDaApiDeManifesto(REQUISICAO_INVALIDA, mensagem);
        }

        public static ErroDaApiDeManifesto NaoEncontrado(string mensagem)
        {
            return new ErroDaApiDeManifesto(NAO_ENCONTRADO, mensagem);
        }

        public static ErroDaApiDeManifesto Conflito(string mensagem)
        {
            return new ErroDaApiDeManifesto(CONFLITO, mensagem);
        }
    }

}
