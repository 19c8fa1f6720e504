namespace TaxOne.Sefaz
{
    // Cliente da consulta de CNPJ (ReceitaWS) que o LoadServices liga no kernel da SEFAZ; nenhum chamador usa
    // membros dele, então ele não tem nenhum.
    public interface IComunicadorReceitaWS
    {
    }

    public class ComunicadorReceitaWS : IComunicadorReceitaWS
    {
    }
}
