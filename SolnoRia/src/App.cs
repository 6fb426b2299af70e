/*
 * Builds the root page and reacts to device status reports sent over MessagingCenter. The
 * constructor subscribes to "AppObjMessage", sends two start events and picks Login or Home from
 * the static SucessoAutenticacao flag. The first status message runs CheckConexao, which probes a
 * fixed URL and, only when the request throws, asks the user to install or trust a certificate or
 * to open the VPN. Requests to the host are sent as EventosMessage strings of the form
 * "EVENT|argument". The static fields hold state shared with the views for the life of the
 * process.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using SolnoRia.Constants;
using SolnoRia.Models;
using System.Net;
using System.Net.Http;

namespace SolnoRia
{
	public class App : Application
	{
		public static NetworkCredential credenciais = null;
		public static bool SucessoAutenticacao = false;
		public static string ultimoUsuario = "";
		public static bool JaLimpouWebView = false;
		public static bool FailedWebView = false;
		public static AppInfo info;
		public static bool ConfiaBCNET = true;
		public static bool CertificadoEmitido = false;

		/// <summary>
		/// Unsubscribes first, so only the first status message is handled; a successful response
		/// returns quietly, and the prompts below run only when the request throws.
		/// </summary>
		private async void CheckConexao(AppObjMessage AppObj)
		{
			MessagingCenter.Unsubscribe<AppObjMessage>(this,"AppObjMessage");
			try 
			{ 
				using (var client = new HttpClient())
				{
					var response = await client.GetAsync(Constants.Constants.URL_CONEXAO_WIFI_BC);
					if (response.IsSuccessStatusCode)
						return;
				}
			} catch (Exception) {
				var pageAtual = MainPage;
				if (!ConfiaBCNET)
				{
					// This key is written only on iOS after the user accepts installation, so
					// later failures offer the settings path instead of a fresh install.
					if (Current.Properties.ContainsKey("certBCInstalado"))
					{
						var goToSettings = await pageAtual.DisplayAlert("Certificado não configurado", "Caso já esteja instalado, selecione 'Configurar > Geral > Sobre > Certificados Confiáveis' e marque o certificado 'Autoridade Exemplo' como confiável.","Configurar","Instalar o Certificado");
						var urlRedirect = "App-Prefs:root=General";
						// Declining "Configurar" sends the certificate download URL instead of the
						// settings URL.
						if (!goToSettings)
							urlRedirect = Constants.Constants.URL_CERT_BCNET;
						MessagingCenter.Send<EventosMessage>(new EventosMessage() {
							Evento = $"CERT_BCNET_INSTALAR|{urlRedirect}"
						}, "EventosMessage");
					} else if (await pageAtual.DisplayAlert("Instalar Certificado", "Para o uso do Mobi é necessário instalar o certificado digital do GALDALIA. Deseja instalar?", "Sim", "Não"))
					{
						if (Device.RuntimePlatform == Device.iOS)
						{
						    Application.Current.Properties["certBCInstalado"] = "1";
						    await Application.Current.SavePropertiesAsync();
						}
						MessagingCenter.Send<EventosMessage>(new EventosMessage() {
							Evento = $"CERT_BCNET_INSTALAR|{Constants.Constants.URL_CERT_BCNET}"
						}, "EventosMessage");
					} else
					{
						// Declining calls the method again with the same message, which repeats
						// the probe and the prompt.
						CheckConexao(AppObj);
					}
				} else
				{
					// The VPN offer applies only while the login page is the root and the status
					// reports statusCapsule 1 without a connection.
					if (pageAtual is Views.Login && AppObj != null && AppObj.statusCapsule == 1 && !AppObj.conectadoBC)
					{
						if (await pageAtual.DisplayAlert("Conectar ao GALDALIA", "Deseja conectar ao GALDALIA através da rede VPN?", "Sim", "Não"))
						{
							MessagingCenter.Send<EventosMessage>(new EventosMessage() {
								Evento = "APP_ABRIR|CAPSULE"
							}, "EventosMessage");
						}
					}
				}
			}
		}

		public App()
		{	
			// Alerts must run on the UI thread, so the handler is marshalled there before
			// CheckConexao runs.
			MessagingCenter.Subscribe<AppObjMessage>(this,"AppObjMessage",(message) => {
				Device.BeginInvokeOnMainThread(() => 
				{
					CheckConexao(message);
				});
			});

			EnviaMensagensStart();
			// SucessoAutenticacao starts false in a new process, so Login is shown unless it was
			// set earlier in the same process.
			if (!SucessoAutenticacao)
			{
				if (Current.Properties.ContainsKey("ultimoUsuario")) {
					ultimoUsuario = Convert.ToString(Current.Properties["ultimoUsuario"]);
				} else {
					// Stores an empty name so the key exists for later reads.
					Current.Properties["ultimoUsuario"] = "";
				}
				// The root page of your application
				MainPage = new Views.Login();

			} else {
				MainPage = new Views.Home(Constants.Constants.URL_HOME);
			}
		}

		private void EnviaMensagensStart()
		{
			MessagingCenter.Send<EventosMessage>(new EventosMessage() {
				Evento = "GET_OBJECTEX|APP_OBJ"
			}, "EventosMessage");
			MessagingCenter.Send<EventosMessage>(new EventosMessage() {
				Evento = "LIMPAR_CACHE|APP_OBJ"
			}, "EventosMessage");
		}

		protected override void OnResume ()
		{
			// Home is pushed modally from Login, so it is looked for on top of the modal stack
			// rather than as MainPage.
			var currPage = MainPage.Navigation.ModalStack.LastOrDefault();
			if (currPage is Views.Home home) {
				home.AtualizaStatusApp();
			}
		}
	}

	public class EventosMessage
	{
		public string Evento {get;set;}
	}

	public class VoltarMessage
	{
	}

	public class AppObjMessage
	{
		public int statusCapsule {get;set;}
		public int statusJabber {get;set;}
		public int statusWebex {get;set;}
		public string sistema {get;set;}
		public bool conectadoBC {get;set;}
		public string versao {get;set;}
		public string versaosistema {get;set;}
		public bool certificadoEmitido {get;set;}
		public string deviceModel {get;set;}
	}
}
