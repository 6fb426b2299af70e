/*
 * Hosts a hybrid web view that loads the given URL and hands each message the web view sends to
 * HomeModel.TrataEventos. Static fields keep the newest page's web view and back image, so static
 * callers can load URLs or swap the icon. On each appearing the menu animates in and the page asks
 * HomeModel for the app object, with replies arriving as AppObjMessage. Back steps through web
 * history and offers to quit when none is left.
 */
using System;
using System.Net.NetworkInformation;
using SolnoRia.Components;
using SolnoRia.Constants;
using SolnoRia.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SolnoRia.Views
{
    public partial class Home : ContentPage
    {

        private string _url;
        /// <summary>
        /// Set in the constructor; static methods using it or imgVoltar fail before any Home
        /// exists.
        /// </summary>
        private static HybridWebView webView;
        static Image imgVoltar;


        public Home(string url)
        {
            InitializeComponent();

            // Starts hidden and 60 units up, so OnAppearing can fade and slide it into place.
            _menuWebApp.Opacity = 0;
            _menuWebApp.TranslationY = -60;


            _url = url;
            _webView.Source = _url;
            _webView.RegisterAction(s => HomeModel.TrataEventos(s));
            webView = _webView;
            imgVoltar = _imageVoltar;
            if(Device.OS == TargetPlatform.Android)
            {
                // A HISTORY_BACK message runs the same back logic with a null sender, so no
                // animation plays.
                MessagingCenter.Subscribe<VoltarMessage>(this, "HISTORY_BACK", message => {
                    voltarWebview(null,null);
                });
            }



        }

        public static HybridWebView GetWebview()
        {
            return webView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _menuWebApp.FadeTo(1, 2000);
            _menuWebApp.TranslateTo(0, 0, 2000, Easing.BounceOut);

            // Handlers run on the main thread because SetAppObject may touch the UI while the
            // message can arrive from elsewhere. The subscription of an earlier appearing is
            // dropped first, so each message is handled once.
            MessagingCenter.Unsubscribe<AppObjMessage>(this, "AppObjMessage");
            MessagingCenter.Subscribe<AppObjMessage>(this, "AppObjMessage", message => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    HomeModel.SetAppObject(message);

                });
            });
            AtualizaStatusApp();
        }

        public void AtualizaStatusApp()
        {
            // Registers the forwarding action again, then sends the GET_OBJECT request through the
            // same event handler.
            _webView.RegisterAction(s => HomeModel.TrataEventos(s));
            HomeModel.TrataEventos("GET_OBJECT|APP_OBJ");
        }

        public static void AbrirWebAppUrl(string url)
        {            
           webView.LoadUrl(url);
        }

        public static void EstouNaPaginaHome(string resposta)
        {
            // Any casing of "true" shows the exit icon; every other reply shows back, and a null
            // reply throws.
            if (resposta.ToLower() == "true")
            {
                imgVoltar.Source = "exit.png";

            }
            else
            {
                imgVoltar.Source = "back.png";                
            }
        }

        public async void voltarWebview(object sender, EventArgs e)
        {
            var ev = new CanGoBackEventArgs();
            // GoBack sets canBack to tell whether history allowed a step back; only when it did
            // not is the user asked to quit.
            _webView.GoBack(ev);
            if (sender != null)
            {
                animarImagem(_imageVoltar);
            }

            if (!ev.canBack)
            {

                var result = await DisplayAlert("Sair", "Deseja encerrar o Mobi?", "Sim", "Não");
                if (result)
                {

                    // Confirming sends the quit event to HomeModel.
                    HomeModel.TrataEventos("MOBI_SAIR|OK");
                }
            }
        }

        public void voltarHome(object sender, EventArgs e)
        {
            animarImagem(_imageHome);
            webView.LoadUrl(Constants.Constants.URL_HOME);

        }

        async void animarImagem(Image img)
        {

            // Shrinks to 60% over 200 ms, then restores full size.
            await img.ScaleTo(0.6, 200);
            await img.ScaleTo(1.0, 200);
        }

    }
}
