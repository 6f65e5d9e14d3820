/*
 * Posts a list of codes as a JSON array to the server's /customers path with HTTP Basic
 * authentication, through WebClient. The JSON text is built by hand, and each code is quoted with
 * its backslashes and double quotes escaped.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace piu_ClientApi.ExternalApi
{
    /// <summary>
    /// Client de l'API Silicon Salad : les codes des bons repris, envoyés en JSON (POST /customers, authentification Basic)
    /// </summary>
    public class SiliconSaladApi
    {
        private readonly string _Serveur;
        private readonly string _Login;
        private readonly string _MotDePasse;

        public SiliconSaladApi(string serveur, string login, string motDePasse)
        {
            _Serveur = serveur;
            _Login = login;
            _MotDePasse = motDePasse;
        }

        public void Customers(string[] codes)
        {
            using (var client = new WebClient())
            {
                // The Basic credential is login and password joined by a colon, encoded as UTF-8,
                // then as Base64.
                client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_Login + ":" + _MotDePasse));
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // TrimEnd avoids a double slash when the server string ends in one. For example,
                // codes a and b"c give {"codes": ["a", "b\"c"]}. UploadString sends POST by
                // default and throws a WebException on an error status.
                client.UploadString(_Serveur.TrimEnd('/') + "/customers", "{\"codes\": [" + string.Join(", ", codes.Select(c => "\"" + c.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")) + "]}");
            }
        }
    }
}
