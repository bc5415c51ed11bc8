/*
 * Error part of the response envelope; the request code throws using its Message, Code or Details.
 */
namespace Miverio.IA.WebApiClient.Model
{
    internal class ErrorResult
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
        public string ValidationErrors { get; set; }
    }
}
