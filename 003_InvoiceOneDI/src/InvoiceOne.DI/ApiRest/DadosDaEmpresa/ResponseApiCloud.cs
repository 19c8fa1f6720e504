/*
 * Carries the detail, instance, stack, status and title fields of a cloud API response.
 */
namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
  public class ResponseApiCloud
  {
    public string detail { get; set; }
    public string instance { get; set; }
    public string stack { get; set; }
    public string status { get; set; }
    public string title { get; set; }
  }
}
