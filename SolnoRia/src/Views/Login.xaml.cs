/*
 * Drives the login screen: it prefills the last saved user, slides the form while an entry has
 * focus, and authenticates on submit. A null or whitespace message from LoginModel.Autentica means
 * success; the user name is then saved and an update check decides whether to send an update event
 * or open Home modally. On failure the button is restored, the shared credentials are cleared and
 * the message is shown.
 */
using System;
using Xamarin.Forms;
using SolnoRia.Models;
using System.Net.Http;
using Plugin.Connectivity;
using SolnoRia.Constants;

namespace SolnoRia.Views
{	
	public partial class Login : ContentPage
	{	

		public Login ()
		{
			InitializeComponent ();
			entryUsuario.Text = App.ultimoUsuario;
			entryUsuario.Keyboard = Keyboard.Create(KeyboardFlags.None);
		}

		async void scrollEntryFocus(object sender, FocusEventArgs e)
		{
			// Slides the box up by half its own height over 300 ms, e.g. a 400-unit box moves to
			// -200; the unfocus handler returns it to 0.
			await loginBox.TranslateTo(0, -loginBox.Height / 2, 300);
		}

		async void scrollEntryUnFocus(object sender, FocusEventArgs e)
		{
			await loginBox.TranslateTo(0, 0, 300);
		}

		async void executaLogin(object sender, EventArgs e)
		{
			// Lower-cased and trimmed, so the name saved as the last user is already normalized.
			string usuario = entryUsuario.Text.ToLower().Trim();
			string senha = entrySenha.Text;

			// Swaps the button for a processing indicator until authentication returns.
			botaoLogin.IsVisible = false;
			botaoProcessando.IsVisible = true;

			string mensagem = await LoginModel.Autentica (usuario, senha);
			if (string.IsNullOrWhiteSpace (mensagem)) {
				//Login OK
				Application.Current.Properties["ultimoUsuario"] = usuario;
				await Application.Current.SavePropertiesAsync();

				// A non-empty URL means a newer version exists; in that case the user does not
				// reach Home.
				string urlAtualizacao = Updater.CheckForUpdates(App.info);
				if (!string.IsNullOrWhiteSpace(urlAtualizacao))
				{
					await DisplayAlert("Aviso", "Nova versão do Mobi disponível. Atualize o aplicativo.", "OK");
					MessagingCenter.Send<EventosMessage>(new EventosMessage() {
						Evento = $"SOLNORIA_ATUALIZAR|{urlAtualizacao}"
					}, "EventosMessage");
				} else {
					App.SucessoAutenticacao = true;
					await Navigation.PushModalAsync (new Views.Home (Constants.Constants.URL_HOME));
				}
			} else {
				botaoLogin.IsVisible = true;
				botaoProcessando.IsVisible = false;
				App.credenciais = null;
				await DisplayAlert("Falha ao Iniciar Sessão", mensagem, "OK");
			}
		}
	}
}
