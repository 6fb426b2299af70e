/*
 * Checks a user name and password against the info endpoint over NTLM. On success it keeps the
 * credential and the parsed response in App so later requests can reuse them.
 */
using SolnoRia.Constants;
using Plugin.Connectivity;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace SolnoRia.Models
{
	class LoginModel
	{
        /// <summary>
        /// Uses the connectivity plugin's current state; no request is sent while it reports false.
        /// </summary>
        private static bool EstaConectado()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// Returns null on success and a message for the user on failure, so callers test for null.
        /// </summary>
        public static async Task<String> Autentica(String usuario, String senha)
        {
            // Connectivity is checked before the fields, so a device that is offline gets the
            // connection message even when both fields are blank.
            if(!EstaConectado())
                return "Não foi possível conectar. Sem conexão de dados";

            else if (String.IsNullOrWhiteSpace(usuario) || String.IsNullOrWhiteSpace(senha))
                return "Preencha o usuário e a senha";

            else
            {
                try
                {
                    var credencial = new NetworkCredential(usuario, senha, "BCNET");
                    var credCache = new CredentialCache();
                    // The credential is offered only for this URI and only when the server asks
                    // for NTLM.
                    credCache.Add(new Uri(Constants.Constants.URL_AUTENTICA_BCNET), "NTLM", credencial);
                    

                    // PreAuthenticate lets the handler send the credential with later requests to
                    // the same URI without waiting for another challenge.
                    var httpClientHandler = new HttpClientHandler
                    {
                        Credentials = credCache,
                        PreAuthenticate = true,
                    };

                    using (var client = new HttpClient(httpClientHandler))
                    {
                        var response = await client.GetAsync(Constants.Constants.URL_AUTENTICA_BCNET);
                    
                    
                        if (response.IsSuccessStatusCode)
                        {
                            // Only a success status stores the credential that
                            // HomeModel.VerificaConexaoBC later reuses.
                            App.credenciais = credencial;
                            App.info = new AppInfo(await response.Content.ReadAsStringAsync());
                            return null;
                        }
                        else
                            return "Não foi possível conectar. Usuário ou senha inválido";
                    }
                }
                catch (Exception)
                {
                    // Any exception ends here, including a failure while AppInfo parses the
                    // response body.
                    return "Não foi possível conectar. Verifique sua conexão à rede do GALDALIA.";
                }
            }
        }
    }
}
