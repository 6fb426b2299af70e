/*
 * Modal page showing a web view at the given URL; back, from a button or the hardware key, walks
 * web history and closes the modal once none is left.
 */
using System;
using SolnoRia.Components;
using Xamarin.Forms;

namespace SolnoRia.Views
{
    public partial class WebApp : ContentPage
    {
        public WebApp(string appUrl)
        {
            InitializeComponent();

            _webView.Source = appUrl;


        }

        
        public void voltarWebview(object sender, EventArgs e)
        {
            var ev = new CanGoBackEventArgs();
            _webView.GoBack(ev);
            if (!ev.canBack)
            {
                voltarHome(null, null);
            }
        }

        public void voltarHome(object sender, EventArgs e){            
            this.Navigation.PopModalAsync();

        }
        protected override bool OnBackButtonPressed()
        {
            voltarWebview(null, null);
            // Returning true stops the platform's default back action, so the page closes only
            // through voltarWebview.
            return true;
        }

    }
}
