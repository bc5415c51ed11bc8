/*
 * Envelope of web API responses: result text, success flag, error.
 */
namespace Miverio.IA.WebApiClient.Model
{
    internal class AppRequestResult
    {
        public string Result { get; set; }

        public bool Success { get; set; }

        public ErrorResult Error { get; set; }
    }
}
