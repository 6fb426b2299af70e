using SolnoRia.Constants;
using System;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net.Http;
using Xamarin.Forms;
using SolnoRia.Views;
using Newtonsoft.Json;

namespace SolnoRia.Models
{
	class HomeModel
	{
        public HomeModel()
        {
        }

        /// <summary>
        /// Returns true only when the info endpoint answers with a success status using the stored
        /// credentials; any exception yields false.
        /// </summary>
        public static async Task<bool> VerificaConexaoBC()
        {
            try
            {
                using (var handler = new HttpClientHandler { Credentials = App.credenciais })
                using (var client = new HttpClient(handler))
                {
                    // .Result blocks the calling thread until the request completes, so the only
                    // awaited step is reading the body.
                    var response = client.GetAsync(Constants.Constants.URL_AUTENTICA_BCNET).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        await response.Content.ReadAsStringAsync();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            } catch(Exception)
            {
                return false;
            }
        }

        /***** Funções usadas para comunicação da WebView com a aplicação nativa *****/
        /*
         * Eventos são mensagens em um formato específico
         * Essas mensagens tem formatos:
         * - WEBAPP_ABRIR   || TIPO_EVENTO | URL
         * - PAGINA_HOME    || TIPO_EVENTO | HOME or OUTROS
         * Essas funções servem para tratar esses eventos, e redirecionar para a função correta
         */
        public static void TrataEventos(String IDEvento)
        {
            int pos = IDEvento.IndexOf('|');
            String tipo = pos < 0 ? IDEvento : IDEvento.Substring(0, pos);
            String resposta = IDEvento.Substring(pos+1);


            switch (tipo)
            {
                case "WEBAPP_ABRIR":
                    AbrirWebApp(resposta);
                    break;
                case "PAGINA_HOME":
                    VerificarHome(resposta);
                    break;
                default:
                    // Unknown types are forwarded whole, including the payload, to MessagingCenter
                    // subscribers.
                    MessagingCenter.Send<EventosMessage>(new EventosMessage { Evento = IDEvento }, "EventosMessage");
                    break;
            }
        }
        /**
         * Quando acessar a lista de apps, pedir para abrir o app
         */
        public static void AbrirWebApp(string appUrl)
        {
            // Marshalled to the main thread because Home updates UI.
            Device.BeginInvokeOnMainThread(() =>
            {
                Home.AbrirWebAppUrl(appUrl);
            });
        }

        /**
         * Verificar se pagina atual é a home (não mostra roteamento do angular)
         */
        public static void VerificarHome(string resposta)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Home.EstouNaPaginaHome(resposta);
            });
        }

        /**
         * Função que envia a configuração para o cliente
         */ 
        public static async void SetAppObject(AppObjMessage msg)
        {
            string stringMessage = JsonConvert.SerializeObject(msg);

            // Braces are doubled because String.Format treats single braces as placeholders. The
            // serialized JSON is inserted as a JavaScript object literal; if Angular has no body
            // scope the page is sent to URL_HOME instead.
            var fnAtualizaAppObj = String.Format(
                @" if(angular!=null && angular.element(document.body).scope()) {{
                                                var scope = angular.element(document.body).scope();
                                                scope.$apply(function(){{
                                                        scope.APP_OBJ = {0};                
                                                }});
                                            }} else {{
							window.location.href = '{1}'
						}}", stringMessage, Constants.Constants.URL_HOME);
            
            Device.BeginInvokeOnMainThread(() =>
            {
                Home.GetWebview().EvaluateJS(fnAtualizaAppObj);
            });
        }
    }
}
